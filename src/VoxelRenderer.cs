/*
 * Draws a voxel model every frame by issuing one cube draw per cell, base cells first. Each cube
 * is tinted through a shared MaterialPropertyBlock with a colour picked from colorSet. SetData
 * must run before anything is drawn. It also subscribes to the data's base-colour change event
 * and, when colliders are enabled, builds a combined collider mesh from all cells.
 */
using UnityEngine;

public class VoxelRenderer : MonoBehaviour {
    public Mesh cubeMesh;

    public Material mat;

    public bool enableCollider = false;

    VoxelData data;

    private VCell[] baseCell;

    public Color[] colorSet = {
        new Color(0f,1f,1f,1f),Color.red,Color.green,Color.blue
    };


    private MaterialPropertyBlock mpb;

    private Matrix4x4 matrix;

    private Vector3 scale;

    private Quaternion rotation;

    int colorIndex;

    #region 二进制数据加载
    /// <summary>
    /// parts_id 0 loads the body, 1 the normal arm, and any other value the shield arm.
    /// </summary>
    public void LoadDataByName(string filename, int parts_id = 0) {
        avatarDataLocal avatar = avatarDataLocal.LoadDataByName(filename);
        if (parts_id == 0) {
            SetData(avatar.data);
        } else {
            if (parts_id == 1) {
                SetData(avatar.normal_arm_data);
            } else {
                SetData(avatar.shield_arm_data);
            }
        }
    }
    /// <summary>
    /// 从外部直接设置数据类
    /// </summary>
    /// <param name="data"></param>
    public void SetData(VoxelData data) {
        // Unhooks the previous data's colour callback so it no longer updates this renderer's base
        // cells.
        if (this.data != null) {
            this.data.OnBaseColorChanged = null;
        }
        this.data = data;
        this.mpb = new MaterialPropertyBlock();


        baseCell = data.GetBaseCell();

        // 初始化每一个被编辑的方块顶点队列
        data.cell.ForEach((x) => { x.Init(); });
        colorIndex = Shader.PropertyToID("_Color");
        UpdateCollider();


        data.OnBaseColorChanged = UpdateBaseColor;
    }

    public void UpdateCollider() {
        if (enableCollider) {
            SetColliderMesh();
        }
    }

    public UltimateVertexMesh UltiVMesh = new UltimateVertexMesh();

    void UpdateBaseColor() {
        // Expects data.baseColor to have at least as many entries as baseCell, matched by index.
        for (int i = 0; i < baseCell.Length; i++) {
            baseCell[i].color = data.baseColor[i];
        }
    }

    void SetColliderMesh() {
        SetMeshData();
        UltiVMesh.SyncCollider(gameObject);
    }

    void SetMeshData() {
        UltiVMesh.DestroyMesh();
        // Edited cells fill the first slots and base cells follow. For example, 10 cells and 4
        // base cells give 14 instances, with base cells at 10 to 13. Each one is the same cubeMesh
        // translated to its cell position.
        CombineInstance[] combine = new CombineInstance[data.cell.Count + baseCell.Length];
        for (int i = 0; i < data.cell.Count; i++) {
            combine[i] = new CombineInstance() { mesh = cubeMesh, transform = Matrix4x4.Translate(data.cell[i].position) };
        }

        for (int i = 0; i < baseCell.Length; i++) {
            combine[data.cell.Count + i] = new CombineInstance() { mesh = cubeMesh, transform = Matrix4x4.Translate(baseCell[i].position) };
        }
        UltiVMesh.MakeMesh(combine);
    }

    void DrawCube(VCell cell) {
        // The cell position is taken into world space, and the cube is drawn with the object's
        // world rotation and lossy scale. cell.color is used as an index into colorSet, so it must
        // be below that array's length.
        Vector3 pos = matrix.MultiplyPoint3x4(cell.position);
        mpb.SetColor(colorIndex, colorSet[(int)cell.color]);
        Graphics.DrawMesh(cubeMesh, Matrix4x4.TRS(pos, rotation, scale), mat, 0, null, 0, mpb);
    }

    void SetBaseTransform() {
        matrix = transform.localToWorldMatrix;
        rotation = transform.rotation;
        scale = matrix.lossyScale;
    }
    #endregion 二进制数据加载
    void Update() {
        // Nothing is drawn until SetData has provided data.
        if (data == null)
            return;

        SetBaseTransform();

        for (int i = 0; i < baseCell.Length; i++) {
            DrawCube(baseCell[i]);
        }
        for (int i = 0; i < data.cell.Count; i++) {
            DrawCube(data.cell[i]);
        }
    }

    void OnDestroy() {
        UltiVMesh.DestroyMesh();
    }

    [ContextMenu("GenerateColor")]
    void GenerateColor() {
        // Spaces hues 1/24 apart starting from red. With the default four entries this gives hues
        // 0, 1/24, 2/24 and 3/24.
        float f = 1.0f / 24f;
        for (int i = 0; i < colorSet.Length; i++) {
            colorSet[i] = Color.HSVToRGB(i * f, 1f, 1f);
        }
    }
}
