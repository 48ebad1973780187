/*
 * Logs every vertex position of the MeshFilter's mesh once, at start.
 */
using UnityEngine;

public class ReadMeshValue : MonoBehaviour
{
	void Start ()
    {
		var mesh = GetComponent<MeshFilter>().mesh;
        for (int i = 0; i < mesh.vertices.Length; i ++)
        {
		    Debug.Log(mesh.vertices[i]);
        }
	}
}
