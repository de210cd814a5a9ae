/// <summary>
/// result_type of a play result sent to the server.
/// </summary>
public enum SendResultType
{
    CLEAR = 1,
    GIVEUP = 2,
    BACK = 3,
    RETRY = 4,
}
