/// <summary>
/// Sound effects named for gameController.PlaySE; the value is the index into its SE clips
/// (1 is the open/OK sound, 73 the sound of sliding a panel back).
/// </summary>
public enum SEType
{
    Enter = 1,
    Back = 73,
}
