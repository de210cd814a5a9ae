/*
 * Tells the Tp2 SDK that the game went to the background or back to the foreground whenever Unity
 * pauses or resumes the app.
 */
using UnityEngine;

public class GameStateListener : MonoBehaviour
{
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Tp2Sdk.Tp2SetGamestatus(Tp2GameStatus.BACKEND);
        }
        else
        {
            Tp2Sdk.Tp2SetGamestatus(Tp2GameStatus.FRONTEND);
        }
    }
}
