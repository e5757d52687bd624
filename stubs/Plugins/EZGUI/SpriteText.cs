// Working replacement of EZ GUI's SpriteText, SpriteRoot and PackedSprite, written from the game's calls.
using System;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public float width, height;
	public Color Color = Color.white;
}

public class PackedSprite : SpriteRoot { }

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public TextAsset font = new TextAsset();
	public float characterSize = 1, maxWidth;
	public Color Color = Color.white;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public void SetColor(Color c) { Color = c; }
	/// <summary>
	/// The material is ignored here, unlike EZ GUI, which applies it.
	/// </summary>
	public void SetFont(TextAsset f, Material m) { font = f; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void SetCamera(Camera c) { }

	// Lines by '\n', each wrapped at maxWidth with a glyph half as wide as characterSize.
	public int GetDisplayLineCount()
	{
		int lines = 0;
		foreach (string line in text.Split('\n'))
			lines += maxWidth > 0 && characterSize > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * characterSize * 0.5f / maxWidth)) : 1;
		return lines;
	}
}
