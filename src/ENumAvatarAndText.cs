/// <summary>
/// Declares enumerations for avatar editor tools and undo kinds, text check categories, and avatar
/// shop list modes.
/// </summary>
public enum EEditorTool
{
    ChangeColor = 1,
    AddCell = 2,
    RemoveCell = 3
}

public enum EAvatarUndo
{
    Pen,
    Eraser
}

public enum ECheckText
{
    Name = 1,
    Message = 2,
    Title = 3,
    Comment = 4,
    Signature = 5,
    Search = 6,
    Other = 7
}

public enum EAvatarShopProductList
{
    Default, //通常時
    Search //検索時
}
