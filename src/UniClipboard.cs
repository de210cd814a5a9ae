using UnityEngine;
public class UniClipboard
{
    private static IBoard _board;
    /// <summary>
    /// Created on first use: an AndroidBoard on Android, else an EditorBoard.
    /// </summary>
    private static IBoard board
    {
        get
        {
            if (_board == null)
            {
                _board = Application.platform == RuntimePlatform.Android ? (IBoard)new AndroidBoard() : new EditorBoard();
            }
            return _board;
        }
    }
    public static void SetText(string str)
    {
            Debug.Log("SetText");
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}
