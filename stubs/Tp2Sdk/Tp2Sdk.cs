// Stand-in for the Tp2 anti-cheat SDK (Tp2Sdk, Tp2GameStatus): every call is accepted and nothing is done.
public enum Tp2GameStatus { FRONTEND, BACKEND }

public static class Tp2Sdk
{
    public static void Tp2SdkInitEx(int gameId, string appKey) { }

    public static void Tp2SetGamestatus(Tp2GameStatus status) { }

    public static void Tp2UserLogin(int accountType, int worldId, string openId, string roleId) { }
}
