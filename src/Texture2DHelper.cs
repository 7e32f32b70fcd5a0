/*
 * Static helpers for small textures: a 1x1 texture of one color, a shared black one that is
 * created on first request, and a copy of one texture's top mip level into another.
 */
using UnityEngine;

public class Texture2DHelper : MonoBehaviour {

    public static Texture2D blackImage = null;
	
    public static Texture2D Make1PixelImage(Color theColor)
    {
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, theColor);
        tex.Apply();
        return tex;
    }

    public static Texture2D GetBlackImage()
    {
        if (blackImage == null)
        {
            blackImage = Make1PixelImage(Color.black);
        }
        return blackImage;
    }
    public static void CopyImageToImage(Texture2D sourceImage, Texture2D destinationImage)
    {
        // Only mip level 0 is copied, so the destination must be the same size.
        Color[] mipLevel = sourceImage.GetPixels(0);
        destinationImage.SetPixels(mipLevel, 0);
        destinationImage.Apply();
    }
}
