/*
 * A context-menu action that writes the stored verts back onto this object's mesh.
 */
using UnityEngine;

public class MeshVerts : MonoBehaviour {
	
	public Vector3[] verts;
	public float zScale;
	
	[ContextMenu ("restore")]
	public void Restore() {
		MeshFilter mF = this.GetComponent<MeshFilter>();
		Mesh mesh = mF.mesh;
		mesh.vertices = verts;
	}
}
