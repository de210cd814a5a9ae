// Stand-in for the TextureScale helper script (texture resizing) that the project used and does not hold:
// Point resizes a texture's pixels in place, nearest point.
using UnityEngine;

public class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] src = tex.GetPixels();
        int w = tex.width, h = tex.height;
        var dst = new Color[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
            for (int x = 0; x < newWidth; x++)
                dst[y * newWidth + x] = src[(y * h / newHeight) * w + x * w / newWidth];
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
