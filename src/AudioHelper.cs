using UnityEngine;

/// <summary>
/// Named sound cues, played through the scene's gameController; each number is an index into
/// its SE clips, the same one the dungeon plays for that sound.
/// </summary>
public class AudioHelper
{
    public static void BossFightStart() { Play(25); }
    public static void Attack() { Play(16); }
    public static void MstDie() { Play(61); }
    public static void HumDie() { Play(20); }
    public static void BlockHit() { Play(49); }
    public static void CrtiHit() { Play(14); }
    public static void Hit() { Play(18); }
    public static void Click() { Play(70); }
    public static void Switch() { Play(70); }
    public static void CloseWindow() { Play(73); }

    private static void Play(int id)
    {
        GameObject.Find("gameController").GetComponent<gameController>().playSE(id);
    }
}
