/// <summary>
/// Window that picks the server language. langlist holds the names it offers, in the form
/// Application.systemLanguage gives them; config turns any other language into "Other".
/// </summary>
public class languageWin : _WINbase
{
    public static string[] langlist = new string[] { "Japanese", "English", "ChineseSimplified", "ChineseTraditional", "Korean", "Russian", "French", "German", "Spanish" };
}
