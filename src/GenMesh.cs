/*
 * Builds a flat square mesh in the XZ plane during Awake and assigns it to the MeshFilter, leaving
 * the renderer disabled. The half-width is size scaled by screen width over 800 pixels: size 1 on
 * a 1600-pixel-wide screen becomes 2, so the corners sit at ±2.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class GenMesh : MonoBehaviour
{
    public float size;

    private Mesh mesh;
    private Vector3[] vertices;
    private int[] triangles;
    private int numbersOfPoints = 4;

    void Awake()
    {
        size *= Screen.width / 800f;

        renderer.enabled = false;

        // Set up game object with mesh;
        mesh = new Mesh();
        mesh.name = "Indicator Mesh";

        GetComponent<MeshFilter>().mesh = mesh;

        vertices = new Vector3[numbersOfPoints];
        triangles = new int[6];

        // build two triangles using 4 points
        /*   
        * 3-2
        * |/|
        * 0-1
        */
        vertices[0] = new Vector3(-size, 0.0f, -size);
        vertices[1] = new Vector3(-size, 0.0f, size);
        vertices[2] = new Vector3(size, 0.0f, size);
        vertices[3] = new Vector3(size, 0.0f, -size);

        // Seen from above (+Y), 0→1→2 and 2→3→0 both run clockwise, which Unity treats as
        // front-facing, so the quad is visible from above.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 2;
        triangles[4] = 3;
        triangles[5] = 0;

        mesh.vertices = vertices;
        mesh.triangles = triangles;

        // u follows x and v follows z: vertex 0 at (−size, −size) gets (0,0), and vertex 2 at
        // (+size, +size) gets (1,1).
        mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
    }
}
