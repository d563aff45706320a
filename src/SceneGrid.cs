/*
 * Draws a square line grid on the XZ plane with immediate-mode GL after the attached camera has
 * rendered. Lines are faint white, except the two through the origin: red for the one along Z and
 * green for the one along X.
 */
using UnityEngine;

public class SceneGrid : MonoBehaviour {

    public float distance = 1;
    public int count = 20;

    static Material lineMaterial;

    // Will be called after all regular rendering is done
    private void OnPostRender()
    {
        if (!lineMaterial)
        {
            // The material is static, so it is loaded once and shared by every grid instance.
            lineMaterial = Resources.Load<Material>("Materials/SceneGridLines");
        }

        // Apply the line material
        lineMaterial.SetPass(0);

        GL.Begin(GL.LINES);

        // Default color
        GL.Color(new Color(1.0f, 1.0f, 1.0f, 0.2f));

        // Draw grid
        float extent = (count / 2) * distance;
        // Integer division: count 20 gives i from -10 to 10, so 21 lines each way, and extent is
        // 10 * distance; count 21 gives the same range.
        for (int i = -count / 2; i <= count / 2; i++)
        {
            if(i == 0)
            {
                GL.Color(new Color(1.0f, 0, 0, 0.5f));
            }else
            {
                // The reset is needed because the i == 0 pass leaves the colour green.
                GL.Color(new Color(1.0f, 1.0f, 1.0f, 0.2f));
            }
            
            GL.Vertex(new Vector3(i * distance, 0, -extent));
            GL.Vertex(new Vector3(i * distance, 0, +extent));

            if (i == 0)
            {
                GL.Color(new Color(0.0f, 1.0f, 0, 0.5f));
            }
            GL.Vertex(new Vector3(-extent, 0, i * distance));
            GL.Vertex(new Vector3(+extent, 0, i * distance));
        }

        GL.End();
    }
}
