/*
 * Context-menu helper that renames the game object of each listed MeshFilter whose shared mesh is
 * the given mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseMesh : MonoBehaviour {
    public Mesh from;

    public string name;

    public List<MeshFilter> meshes;

    [ContextMenu("Choose")]
    void choose()
    {
        foreach (var m in meshes)
        {
            if (m.sharedMesh == from)
            {
                m.gameObject.name = name;
            }
        }
    }
}
