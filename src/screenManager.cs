/*
 * Component that references the main, game and map-editor controllers and a Text. It also holds
 * static screen size, resolution, fullscreen and last-window values that all instances share.
 */
using UnityEngine;
using UnityEngine.UI;

public class screenManager : MonoBehaviour {
    public Text dbtx;
    public main mainController;
    public gameController GC;
    public editMapController editMapController;
    //スクリーンサイズの登録
    public static int screenWidth; //実際の設定用
    public static int screenHeight; //実際の設定用
    public static int resolutionWidth; //実際の設定用
    public static int resolutionHeight; //実際の設定用
    private static bool fullSreen = false; //ウインドウやフルスクリーンを選べる
    private static int lastWindowWidth;
    private static int lastWindowHeight;
    private static int fullScreenResoWidth;
    private static int fullScreenResoHeight;

    /// <summary>
    /// Static, so the selected resolution index is shared by all instances.
    /// </summary>
    public static int resolutionID;

}
