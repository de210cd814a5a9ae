/// <summary>
/// A clipboard that UniClipboard writes to and reads from.
/// </summary>
internal interface IBoard
{
    void SetText(string str);
    string GetText();
}
