using UnityEngine;
using Zenderia;

public class MovementPlanePositioning : MonoBehaviour {

    public GameObject HeadObject;
    public float DistanceFromHead = 0.4f;

	// Use this for initialization
	void Start () {
        if (HeadObject == null) {
            Debug.LogError("MovementPlanePositioning:Start: There is no HeadObject GameObject set!");
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (HeadObject != null) {
            Vector3 forward = HeadObject.transform.forward;
            // Flattening the forward vector keeps the plane horizontal. When looking straight
            // down, the vector normalises to zero and the plane sits at the head position.
            forward.y = 0;
            forward.Normalize();

            // position it in front of the head
            Vector3 newPosition = HeadObject.transform.position + forward * DistanceFromHead;
            // The height is pinned at 0.05 whatever the head height is.
            newPosition.y = 0.05f; // y movment is essentially forbidden
            transform.position = newPosition;

            // rotate it to look like the head
            Quaternion rotation = Quaternion.FromToRotation(transform.forward, forward);
            transform.rotation = rotation * transform.rotation;
        }
    }
}
