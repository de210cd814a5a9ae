// Stand-in for the vertex mesh helper (UltimateVertexMesh) that merges a voxel part's cubes into one mesh and hands it to
// the part's collider: there is no physics world, so nothing is merged or handed on.
using UnityEngine;

public class UltimateVertexMesh
{
    public void MakeMesh(CombineInstance[] combine) { }

    public void SyncCollider(GameObject target) { }

    public void DestroyMesh() { }
}
