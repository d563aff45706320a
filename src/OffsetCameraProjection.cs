using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Shifts the camera's projection so the view centres in the part of the screen (viewport
/// fractions left..right, bottom..top) that the host's UI leaves free.
/// </summary>
[RequireComponent(typeof(Camera))]
public class OffsetCameraProjection : MonoBehaviour
{
    public event UnityAction<Matrix4x4> onProjectionMatrixSet;
    public event UnityAction onProjectionMatrixReset;

    public float left = 0f;
    public float right = 1f;
    public float top = 1f;
    public float bottom = 0f;

    private Camera cam;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        // Starts from the projection of the camera's current lens, then moves the centre from
        // normalized device coordinate 0 to the free part's centre: clip x += dx * clip w.
        cam.ResetProjectionMatrix();
        Matrix4x4 matrix = cam.projectionMatrix;
        float dx = left + right - 1f;
        float dy = top + bottom - 1f;
        for (int i = 0; i < 4; i++)
        {
            matrix[0, i] += dx * matrix[3, i];
            matrix[1, i] += dy * matrix[3, i];
        }

        cam.projectionMatrix = matrix;
        if (onProjectionMatrixSet != null)
            onProjectionMatrixSet(matrix);
    }

    public void Deactivate()
    {
        enabled = false;
        cam.ResetProjectionMatrix();
        if (onProjectionMatrixReset != null)
            onProjectionMatrixReset();
    }
}
