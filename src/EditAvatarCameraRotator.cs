/*
 * Orbits the avatar edit camera around a target by touch drag and raycasts screen points against
 * the AvatarEditCell layer. A helper object holds the orbit direction. When a touch begins, the
 * helper's angles and the camera distance are recorded; each move adds the drag offset to those
 * angles, and SetCamera places the camera along the helper's forward axis at that distance. Update
 * does nothing while GM.windowLock is set or until SetRotatePermition enables rotation.
 */
using UnityEngine;

public class EditAvatarCameraRotator : MonoBehaviour
{
    [SerializeField]
    GameObject CameraHelper;
    public GameObject mapCameraTarget;
    public Camera mapCamera;

    public float RotateRate = 1.0f;//視点移動の強さ
    public Vector3 MovableMax, MovableMin;

    bool rotate_permition = true;

    LayerMask editLayer;

    /// <summary>
    /// Set from the camera's local distance when a drag begins and from defaultDistance on Reset;
    /// SetCamera keeps the camera this far from the target.
    /// </summary>
    float startDistance;//視点移動開始時の各カメラの距離

    Vector3 tapStartPoint;//視点移動開始時のタップ位置
    Vector3 helperRotation0;//視点移動開始時のUFOの角度
    
    bool CanRotate = false;
    int pointer = 0;//タップ識別番号
    [SerializeField]
    Vector3 defaultCameraPos;
    [SerializeField]
    float defaultDistance;
    // Start is called before the first frame update
    void Start()
    {
        editLayer = LayerMask.GetMask("AvatarEditCell");
        Reset();

    }

    // Update is called once per frame
    void Update()
    {
        if (GM.windowLock)
        {
            return;
        }
        if (CanRotate)
        {
            if (AppUtil.GetTouch(pointer) != TouchInfo.None)
            {

                switch (AppUtil.GetTouch(pointer))
                {
                    case TouchInfo.Began:
                        RotateCameraStart();
                        break;
                    case TouchInfo.Moved:

                        // Moves in the top 15 percent of the viewport are ignored, so dragging
                        // there does not rotate.
                        if (mapCamera.ScreenToViewportPoint(AppUtil.GetTouchPosition(pointer)).y > 0.85f) break;
                            RotateHelper();
                        break;
                }
            }
        }
    }

    public void Reset()
    {
        mapCamera.transform.localPosition = defaultCameraPos;
        // Pointing the helper from itself toward the camera makes its forward axis the current
        // viewing direction, which SetCamera then keeps at the default distance.
        CameraHelper.transform.LookAt(mapCamera.transform);
        startDistance = defaultDistance;
        SetCamera();
    }

    public void SetRotatePermition(bool _permition)
    {
        CanRotate = _permition;
    }
    #region カメラ回転
    void RotateCameraStart()
    {
        tapStartPoint = AppUtil.GetTouchPosition(pointer);
        helperRotation0 = CameraHelper.transform.rotation.eulerAngles;
        startDistance = mapCamera.transform.localPosition.magnitude;
    }

    void RotateHelper()
    {

        Vector3 diff = AppUtil.GetTouchPosition(pointer) - tapStartPoint;
        Debug.DrawLine(CameraHelper.transform.position, CameraHelper.transform.position + diff);
        Debug.DrawLine(CameraHelper.transform.position, CameraHelper.transform.position + CameraHelper.transform.forward, Color.red);
        // Vertical drag pitches around x and horizontal drag yaws around y, in degrees per pixel
        // times RotateRate. For example, a 100 pixel drag to the right at rate 1 adds 100 degrees
        // of yaw to the angle held at touch start.
        Vector3 rotationangle = helperRotation0 + new Vector3(diff.y, diff.x) * RotateRate;//角度

        CameraHelper.transform.rotation = Quaternion.Euler(rotationangle);
        SetCamera();
    }

    public void SetCamera()
    {
        mapCamera.transform.position = mapCameraTarget.transform.position + CameraHelper.transform.forward * startDistance;
        mapCamera.transform.LookAt(mapCameraTarget.transform.localPosition, CameraHelper.transform.up);
    }

    public RaycastHit LineTrace(Vector3 screenpos)
    {
        RaycastHit tracedComponent;
        // On a miss the returned hit keeps its default value, with a null collider, so callers
        // need to check it.
        Physics.Raycast(mapCamera.ScreenPointToRay(screenpos), out tracedComponent, Mathf.Infinity, editLayer); ;
        return tracedComponent;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube((MovableMax + MovableMin) / 2, MovableMax - MovableMin);
    }

    [ContextMenu("ReadEditInspectDataToSerializeField")]
    void AutoSetDefault()
    {
        defaultCameraPos = mapCamera.transform.localPosition;
        defaultDistance = mapCamera.transform.localPosition.magnitude;
    }
    #endregion

}
