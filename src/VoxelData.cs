using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fixed core a voxel part is built on: Cube_One is a single cell at the origin (swords,
/// shields and arms), Cube_Two a 2x2x2 block around the origin (bodies).
/// </summary>
public enum VBaseType
{
    Cube_One,
    Cube_Two
}

/// <summary>
/// One edited cube: its cell position and its colour, an index into VoxelRenderer.colorSet.
/// </summary>
public class VCell
{
    public Vector3 position;
    public int color;

    /// <summary>
    /// Puts the cell on whole cell coordinates, so a cell read back from a file is found again at
    /// the position the editor asks for.
    /// </summary>
    public void Init()
    {
        position = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), Mathf.Round(position.z));
    }
}

/// <summary>
/// The voxel model of one avatar part as avatar.bin holds it: the edited cells plus the colours
/// of the base cells. OnBaseColorChanged is not saved.
/// </summary>
public class VoxelData
{
    public VBaseType baseType;
    public List<VCell> cell = new List<VCell>();
    public int[] baseColor;

    public System.Action OnBaseColorChanged;

    public VoxelData(VBaseType type)
    {
        baseType = type;
        baseColor = new int[type == VBaseType.Cube_Two ? 8 : 1];
    }

    /// <summary>
    /// New cells for the base, coloured from baseColor; the base itself is never edited.
    /// </summary>
    public VCell[] GetBaseCell()
    {
        List<VCell> list = new List<VCell>();
        if (baseType == VBaseType.Cube_Two)
        {
            for (int x = -1; x <= 0; x++)
                for (int y = -1; y <= 0; y++)
                    for (int z = -1; z <= 0; z++)
                        list.Add(new VCell() { position = new Vector3(x, y, z) });
        }
        else
        {
            list.Add(new VCell() { position = Vector3.zero });
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].color = baseColor[i];
        }
        return list.ToArray();
    }

    /// <summary>
    /// The position of the cell lying farthest in the given direction, base cells included; for
    /// Vector3.down that is the lowest cell.
    /// </summary>
    public Vector3 FindFrontier(Vector3 direction)
    {
        List<VCell> all = new List<VCell>(GetBaseCell());
        all.AddRange(cell);
        Vector3 frontier = all[0].position;
        foreach (VCell c in all)
        {
            if (Vector3.Dot(c.position, direction) > Vector3.Dot(frontier, direction))
            {
                frontier = c.position;
            }
        }
        return frontier;
    }
}
