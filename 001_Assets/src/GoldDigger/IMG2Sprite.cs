using System.IO;
using UnityEngine;

// Loads an image file (save-slot screenshot) into a sprite.
public static class IMG2Sprite
{
	public static Sprite LoadNewSprite(string path, float pixelsPerUnit, SpriteMeshType spriteType)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(File.ReadAllBytes(path)))
		{
			return null;
		}
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero, pixelsPerUnit, 0u, spriteType);
	}
}
