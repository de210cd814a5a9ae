using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One editable avatar part (body, sword arm or shield arm), on the same object as its
/// VoxelRenderer and collider. Cells live in the renderer's local space, one unit per cell, inside a
/// box of size cells centred on the base: an axis of size 16 runs from -8 to 7.
/// </summary>
public class VoxelEditData : MonoBehaviour
{
    public VoxelRenderer vRender;

    /// <summary>
    /// With mirror on, every edit is repeated on the cell mirrored across the base's centre in x.
    /// </summary>
    public bool mirror;

    VoxelData data;
    Vector3 size;

    public void SetData(VoxelData data, int xsize, int ysize, int zsize)
    {
        this.data = data;
        size = new Vector3(xsize, ysize, zsize);
        vRender.SetData(data);
    }

    /// <summary>
    /// The cell that was hit: the hit point moved half a cell back through the hit face.
    /// </summary>
    public Vector3 GetCoord(RaycastHit hit)
    {
        return ToCell(hit.point - hit.normal * HalfCell());
    }

    /// <summary>
    /// The empty cell in front of the hit face, where the pen puts a new cube.
    /// </summary>
    public Vector3 GetCoordUpon(RaycastHit hit)
    {
        return ToCell(hit.point + hit.normal * HalfCell());
    }

    /// <summary>
    /// Cells outside the box, on the base or already filled are left as they are.
    /// </summary>
    public void AddCell(Vector3 pos, int color)
    {
        foreach (Vector3 p in Targets(pos))
        {
            if (IsInside(p) && FindCell(p) == null && FindBase(p) < 0)
            {
                VCell c = new VCell() { position = p, color = color };
                c.Init();
                data.cell.Add(c);
            }
        }
    }

    public void RemoveCell(Vector3 pos)
    {
        foreach (Vector3 p in Targets(pos))
        {
            data.cell.Remove(FindCell(p));
        }
    }

    /// <summary>
    /// Recolours an edited cell, or a base cell through baseColor, which tells the renderer.
    /// </summary>
    public void SetColor(Vector3 pos, int color)
    {
        foreach (Vector3 p in Targets(pos))
        {
            VCell c = FindCell(p);
            int b = FindBase(p);
            if (c != null)
            {
                c.color = color;
            }
            else if (b >= 0)
            {
                data.baseColor[b] = color;
                if (data.OnBaseColorChanged != null)
                {
                    data.OnBaseColorChanged();
                }
            }
        }
    }

    float HalfCell()
    {
        return 0.5f * vRender.transform.lossyScale.x;
    }

    Vector3 ToCell(Vector3 world)
    {
        Vector3 local = vRender.transform.InverseTransformPoint(world);
        return new Vector3(Mathf.Round(local.x), Mathf.Round(local.y), Mathf.Round(local.z));
    }

    List<Vector3> Targets(Vector3 pos)
    {
        List<Vector3> list = new List<Vector3>() { pos };
        if (mirror)
        {
            // Mirrored across the centre of the base cells: x becomes 2 * centre - x.
            float centre = 0;
            VCell[] baseCell = data.GetBaseCell();
            foreach (VCell c in baseCell)
            {
                centre += c.position.x / baseCell.Length;
            }
            Vector3 m = new Vector3(2 * centre - pos.x, pos.y, pos.z);
            if (m != pos)
            {
                list.Add(m);
            }
        }
        return list;
    }

    bool IsInside(Vector3 p)
    {
        return InAxis(p.x, (int)size.x) && InAxis(p.y, (int)size.y) && InAxis(p.z, (int)size.z);
    }

    bool InAxis(float v, int n)
    {
        return v >= -(n / 2) && v < n - n / 2;
    }

    VCell FindCell(Vector3 p)
    {
        return data.cell.Find((VCell c) => c.position == p);
    }

    int FindBase(Vector3 p)
    {
        return System.Array.FindIndex(data.GetBaseCell(), (VCell c) => c.position == p);
    }
}
