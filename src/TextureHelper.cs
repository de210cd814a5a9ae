/*
 * Replaces every pixel that exactly equals the given color with fully transparent black, then
 * uploads the change. The texture must be readable. WindBlue is a shared color constant.
 */
using UnityEngine;

public class TextureHelper : MonoBehaviour
{
    public static Color WindBlue = new Color32(22, 154, 206, 255);

	public static void MakeColorTransparent(Texture2D texture, Color stand_color)
	{
		var pixels = texture.GetPixels();
		for (int i = 0; i < pixels.Length; i++) {
			if (pixels[i] == stand_color) {
				pixels[i] = new Color(0, 0, 0, 0);
			}
		}
		texture.SetPixels(pixels);
		texture.Apply();
	}
}
