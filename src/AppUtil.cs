/*
 * Reads touch input by finger index from Unity's Input: GetTouch casts the touch's phase to
 * TouchInfo and GetTouchPosition returns its screen point. Each falls back to TouchInfo.None or
 * Vector3.zero when fewer than pointer + 1 touches exist.
 */
using UnityEngine;

public static class AppUtil
{
    private static Vector3 TouchPosition = Vector3.zero;

    /// <summary>
    /// タッチの情報取得
    /// </summary>
    public static TouchInfo GetTouch(int pointer)
    {
        if (Input.touchCount > pointer)
            return (TouchInfo)Input.GetTouch(pointer).phase;

        return TouchInfo.None;
    }
    
        
    /// <summary>
    /// タッチしている座標
    /// </summary>
    public static Vector3 GetTouchPosition(int pointer)
    {
        if (Input.touchCount > pointer)
        {
            Touch Touch = Input.GetTouch(pointer);
            // Only x and y are written, so z in the shared vector stays 0.
            TouchPosition.x = Touch.position.x;
            TouchPosition.y = Touch.position.y;
            return TouchPosition;
        }

        return Vector3.zero;
    }
        
        
}
