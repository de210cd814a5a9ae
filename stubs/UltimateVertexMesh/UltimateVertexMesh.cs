// Stand-in for the vertex mesh helper (UltimateVertexMesh) that merges a voxel part's cubes into one mesh and hands it to
// the part's collider: the mesh is merged as data; there is no physics world, so no collider takes it.
using UnityEngine;

public class UltimateVertexMesh
{
    Mesh mesh;

    public void MakeMesh(CombineInstance[] combine)
    {
        mesh = new Mesh();
        mesh.CombineMeshes(combine);
    }

    public void SyncCollider(GameObject target) { }

    public void DestroyMesh()
    {
        mesh = null;
    }
}
