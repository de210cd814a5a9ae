using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The avatar editor's model: the avatar being edited, its three parts in the scene (the body, the
/// sword arm on the right and the shield arm on the left, the arms only for type 2) and the undo
/// snapshots.
/// </summary>
public class VoxelEditor : MonoBehaviour
{
    public VoxelEditData partBody;
    public VoxelEditData partLeftArm;
    public VoxelEditData partRightArm;

    /// <summary>
    /// Marker shown on each cell of a pen or eraser stroke until the stroke is applied.
    /// </summary>
    public GameObject SelectPanel;

    public avatarDataLocal data;

    bool mirrorState;
    bool previewState;

    // Where the scene placed the arms: they stand there while being edited apart from the body.
    Vector3 leftArmApart;
    Vector3 rightArmApart;

    // Each snapshot is the packed avatar, so undo gives back a separate copy.
    List<byte[]> undoList = new List<byte[]>();

    void Awake()
    {
        leftArmApart = partLeftArm.transform.localPosition;
        rightArmApart = partRightArm.transform.localPosition;
    }

    public void Init()
    {
        undoList.Clear();
        SetMirrorState(false);
        SetPreviewState(false);
    }

    public void SetData(avatarDataLocal avatar)
    {
        data = avatar;
        partBody.SetData(avatar.data, avatar.xsize, avatar.ysize, avatar.zsize);
        if (avatar.avatar_type == AvatarType.BODY)
        {
            partRightArm.SetData(avatar.normal_arm_data, avatarDataLocal.arm_x_size, avatarDataLocal.arm_y_size, avatarDataLocal.arm_z_size);
            partLeftArm.SetData(avatar.shield_arm_data, avatarDataLocal.arm_x_size, avatarDataLocal.arm_y_size, avatarDataLocal.arm_z_size);
        }
        partRightArm.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
        partLeftArm.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
    }

    /// <summary>
    /// Removes every edited cell of the avatar; the base cells stay.
    /// </summary>
    public void ClearData()
    {
        data.data.cell.Clear();
        partBody.vRender.UpdateCollider();
        if (data.avatar_type == AvatarType.BODY)
        {
            data.normal_arm_data.cell.Clear();
            data.shield_arm_data.cell.Clear();
            partLeftArm.vRender.UpdateCollider();
            partRightArm.vRender.UpdateCollider();
        }
    }

    public avatarDataLocal LoadDefaultBodyData()
    {
        avatarDataLocal avatar = LoadDefaultData("VoxelEditor/DefaultBody", AvatarType.BODY);
        avatar.right_arm_offseet = avatarDataLocal.SWORD_ARM_OFFSET;
        avatar.left_arm_offseet = avatarDataLocal.SHIELD_ARM_OFFSET;
        return avatar;
    }

    public avatarDataLocal LoadDefaultSwordData()
    {
        return LoadDefaultData("VoxelEditor/DefaultSword", AvatarType.SWORD);
    }

    public avatarDataLocal LoadDefaultShieldData()
    {
        return LoadDefaultData("VoxelEditor/DefaultShield", AvatarType.SHIELD);
    }

    /// <summary>
    /// A default model is a text file, one cell a line: the part (data, normal_arm_data or
    /// shield_arm_data), x, y, z and the colour; lines starting with # are comments.
    /// </summary>
    avatarDataLocal LoadDefaultData(string path, int type)
    {
        avatarDataLocal avatar = new avatarDataLocal(new avatarCard("", "", type));
        TextAsset text = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        foreach (string line in text.text.Split('\n'))
        {
            string[] v = line.Trim().Split(' ');
            if (v.Length < 5 || v[0].StartsWith("#"))
            {
                continue;
            }
            VoxelData part = v[0] == "normal_arm_data" ? avatar.normal_arm_data : v[0] == "shield_arm_data" ? avatar.shield_arm_data : avatar.data;
            VCell c = new VCell() { position = new Vector3(int.Parse(v[1]), int.Parse(v[2]), int.Parse(v[3])), color = int.Parse(v[4]) };
            c.Init();
            part.cell.Add(c);
        }
        return avatar;
    }

    VoxelEditData PartOf(RaycastHit hit)
    {
        return hit.collider.gameObject.GetComponent<VoxelEditData>();
    }

    public void BrushAtPos(RaycastHit hit, int color)
    {
        VoxelEditData target = PartOf(hit);
        target.AddCell(target.GetCoordUpon(hit), color);
        target.vRender.UpdateCollider();
    }

    public void EraseAtPos(RaycastHit hit)
    {
        VoxelEditData target = PartOf(hit);
        target.RemoveCell(target.GetCoord(hit));
        target.vRender.UpdateCollider();
    }

    public void SetColorAtPos(RaycastHit hit, int color)
    {
        VoxelEditData target = PartOf(hit);
        target.SetColor(target.GetCoord(hit), color);
    }

    public void SaveUndo()
    {
        undoList.Add(new MsgPack.ObjectPacker().Pack(data));
    }

    public bool CanUndo()
    {
        return undoList.Count > 0;
    }

    /// <summary>
    /// Puts the last snapshot back into the editor and returns it as the avatar now edited.
    /// </summary>
    public avatarDataLocal Undo()
    {
        byte[] last = undoList[undoList.Count - 1];
        undoList.RemoveAt(undoList.Count - 1);
        SetData(new MsgPack.ObjectPacker().Unpack<avatarDataLocal>(last));
        return data;
    }

    public bool GetMirroState()
    {
        return mirrorState;
    }

    public void SetMirrorState(bool state)
    {
        mirrorState = state;
        partBody.mirror = state;
        partLeftArm.mirror = state;
        partRightArm.mirror = state;
    }

    public bool GetPreviewState()
    {
        return previewState;
    }

    public void SetPreviewState(bool state)
    {
        previewState = state;
    }

    /// <summary>
    /// Aligned, the arms sit on the body at the avatar's arm offsets (in cells); otherwise they go
    /// back to where the scene placed them for editing.
    /// </summary>
    public void AlignParts(bool align)
    {
        if (align)
        {
            Vector3 cellSize = partBody.transform.localScale;
            partRightArm.transform.localPosition = partBody.transform.localPosition + Vector3.Scale(data.right_arm_offseet, cellSize);
            partLeftArm.transform.localPosition = partBody.transform.localPosition + Vector3.Scale(data.left_arm_offseet, cellSize);
        }
        else
        {
            partRightArm.transform.localPosition = rightArmApart;
            partLeftArm.transform.localPosition = leftArmApart;
        }
    }
}
