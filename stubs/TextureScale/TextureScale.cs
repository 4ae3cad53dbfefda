// Stand-in for the community TextureScale script (resizes a Texture2D in place); textures here are blank placeholders.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		tex.Resize(newWidth, newHeight);
	}
}
