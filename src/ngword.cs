using UnityEngine;

/// <summary>
/// Banned-word check of a name, comment, message or search. result is false when the text holds
/// any word of the list in Resources/ngword (one word a line), in any letter case or with spaces
/// between its letters.
/// </summary>
public class ngword {

    private static string[] words;

    public bool result;

    public ngword(string text) {
        if (words == null) {
            words = (Resources.Load("ngword") as TextAsset).text.Replace("\r", "").Split('\n');
        }
        string plain = text.Replace(" ", "").Replace("\u3000", "").ToLowerInvariant();
        result = true;
        foreach (string word in words) {
            if (word.Length > 0 && plain.Contains(word.ToLowerInvariant())) {
                result = false;
                break;
            }
        }
    }
}
