/*
 * Drives an on-screen joystick from touch drags, or from named input axes when no touch is active,
 * and exposes the knob offset scaled so that maxDistance maps to length 1. A pointer down moves
 * the whole joystick under the finger, and a pointer up restores the positions cached in Start.
 * While dragging, the base follows the finger once the finger pulls past maxDistance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchJoystick : Joystick {

    public RectTransform knob;
    public float maxDistance = 150;

    public string horizontalAxis;
    public string verticalAxis;

    /// <summary>
    /// Cached in Start from maxDistance, so drags can compare squared lengths and position can
    /// multiply instead of divide.
    /// </summary>
    float maxDistanceSqr;
    float invMaxDistance;

    Vector2 initialPosition;
    Vector2 initialKnobPosition;

    Animator animator;

    bool touchActive = false;


    public override Vector2 position
    {
        // With maxDistance 150, a knob at (75, 0) reads as (0.5, 0).
        get { return knob.anchoredPosition * invMaxDistance; }
    }



	void Start () 
    {
        maxDistanceSqr = maxDistance * maxDistance;
        invMaxDistance = 1.0f / maxDistance;
        initialPosition = (transform as RectTransform).anchoredPosition;
        initialKnobPosition = knob.localPosition;

        animator = GetComponentInParent<Animator>();
	}


    void Update()
    {
        // Skipped during a touch so that axis input does not overwrite the dragged knob.
        if ( touchActive == false )
        {
            Vector2 direction = Vector2.zero;
            if ( !string.IsNullOrEmpty(horizontalAxis) )
                direction.x = Input.GetAxis(horizontalAxis);

            if ( !string.IsNullOrEmpty(verticalAxis) )
                direction.y = Input.GetAxis(verticalAxis);

            if ( direction.x != 0 || direction.y != 0 )
            {
                // Clamps diagonals: axes (1, 1) have squared length 2 and become about (0.71,
                // 0.71), which keeps the knob within maxDistance.
                if ( direction.sqrMagnitude > 1 )
                    direction.Normalize();
            }

            knob.localPosition = direction * maxDistance;
            moving = direction != Vector2.zero;
        }
    }


    public void OnPointerDown ( BaseEventData eventData )
    {
        touchActive = true;

        animator.SetBool("enabled", true );

        // set starting location of joystick here!
        transform.position = (eventData as PointerEventData).position;

    }

    public void OnPointerUp( BaseEventData eventData )
    {
        touchActive = false;
        animator.SetBool("enabled",false);

        knob.transform.localPosition = initialKnobPosition;
        (transform as RectTransform).anchoredPosition = initialPosition;
    }


    public void OnBeginDrag ( BaseEventData eventData )
    {
        moving = true;
    }


    public void OnDrag(BaseEventData eventData)
    {
        knob.position = (eventData as PointerEventData).position;

        Vector2 offset = knob.localPosition;
        float distanceSqr = offset.sqrMagnitude;

        if( distanceSqr > maxDistanceSqr )
        {
            float distance = Mathf.Sqrt(distanceSqr);
            // instead of moving the knob we move the base-jst to elimanate the "tap should move player" 
            Vector2 newPosition = (Vector2)transform.position + (Vector2)(knob.position - transform.position) * ( 1.0f - (maxDistance/distance)  );
            newPosition.x = Mathf.Round(newPosition.x);
            newPosition.y = Mathf.Round(newPosition.y);
            transform.position = newPosition;
            // Placed under the pointer again after the base has moved.
            knob.position = (eventData as PointerEventData).position;
        }
    }

    public void OnEndDrag(BaseEventData eventData)
    {
        moving = false;
    }

}
