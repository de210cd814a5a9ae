/*
 * Waits one frame after start, then loads the dungeon scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class StartSceneDirector : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return null;
        SceneManager.LoadScene("dungeon");
    }
}
