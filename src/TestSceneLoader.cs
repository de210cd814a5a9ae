/*
 * Sets up the avatar editor in a test scene one frame after start. It gives the editor its game
 * controller, default body data and the avatar placed in the static field beforehand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestSceneLoader : MonoBehaviour {

    public static avatarDataLocal avatar;



    public editAvatarController UI;

    public gameController GC;

    public VoxelEditor editor;

    IEnumerator Start() {
        yield return null;
        UI.gameObject.SetActive(true);
        UI.GC = GC;
        editor.LoadDefaultBodyData();
        UI.avatar = avatar;
        Debug.Log("手动强制初始化编辑器界面");
    }



    // Update is called once per frame
    void Update() {

    }
}
