/*
 * Pairs one VoxelEditData with a Vector3 position, as a single entry of avatar edit data.
 */
using UnityEngine;

public class AvatarEditBuffer{
	public VoxelEditData edit_unit;
	public Vector3 pos;
}
