/*
 * Holds one body's stats, attachment offsets and framing values. makeImage spawns the body under a
 * camera rig's "hero" node and renders a portrait texture with capture. Unless equip is true, it
 * then destroys the spawned body.
 */
using UnityEngine;
using UnityEngine.UI;

public class bodyData : MonoBehaviour {

    public int ID;

    public int nameId;

    public int price;

    public int hp;
    public int critical;
    public int attack;
    public int deffence;
    public int blood;
    public Vector3 offsetRightArm;
    public Vector3 offsetLeftArm;
    public Vector3 offsetWeapon;
    public Vector3 offsetWeaponScalse = new Vector3(1, 1, 1);
    public Vector3 offsetShield;
    public Vector3 offsetShieldScalse = new Vector3(1, 1, 1);
    public float captureYoffset;
    public float captureSize = 1;
    public float iventoryYoffset;
    public float iventorySize = 1;

    public bool visible;
 
    public Texture2D makeImage(GameObject heroCam,gameController GC,bool equip=false){
 
        // Any earlier "hero/player" object is destroyed first so it does not appear in the new
        // capture.
        if(heroCam.transform.Find("hero/player")){DestroyImmediate(heroCam.transform.Find("hero/player").gameObject);}
        Transform parent = heroCam.transform.Find("hero").transform;
        parent.localRotation = Quaternion.Euler(0,0,0);

        GameObject body = GC.playerScript.initChara(ID,equip);
        if(body != null)
        {
            body.transform.SetParent(parent);
            body.transform.localPosition = new Vector3(0, captureYoffset, 0);
            body.transform.localScale = new Vector3(captureSize, captureSize, captureSize);
            // The body is raised by captureYoffset, scaled evenly by captureSize and turned -160°
            // around Y.
            body.transform.localRotation = Quaternion.Euler(0, -160, 0);
        }
        Texture2D capImg = capture(heroCam.transform.Find("Camera").GetComponent<Camera>());
        // With equip true, the spawned body stays in the rig.
        if(!equip && body){DestroyImmediate(body);}
        return capImg;

    }

    /// <summary>
    /// The camera must have a targetTexture. The method renders one frame into it, makes it the
    /// active render texture and copies its pixels into a new ARGB32 texture without mipmaps;
    /// RenderTexture.active is left pointing at it.
    /// </summary>
    public Texture2D capture(Camera cam) {
        RenderTexture rt = cam.targetTexture;
        Texture2D capImg = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        cam.Render();
        RenderTexture.active = cam.targetTexture;
        capImg.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        capImg.Apply();
        return capImg;
    }

    /// <summary>
    /// For example, 5 gives "+5", 0 gives a grey rich-text "---", and -3 gives "-3".
    /// </summary>
    public string getParamTX(int param){

        if(param > 0){
            return "+"+param;
        }else if(param == 0){
            return "<color=#999>---</color>";
        }else{
            return ""+param;
        }

    }

}
