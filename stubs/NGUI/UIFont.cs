// Stand-in for NGUI's UIFont (NGUI is not rebuilt here): a bitmap font; the glyph art is not loaded, so it measures text as a fixed-advance font.
using UnityEngine;

/// <summary>A font that measures printed text in font-size units (every glyph half an em wide, one unit a line).</summary>
public class UIFont : MonoBehaviour
{
	/// <summary>How the [rrggbb] color codes in a text are treated.</summary>
	public enum SymbolStyle
	{
		None,
		Colored,
	}

	const float GlyphAdvance = 0.5f;

	/// <summary>Size of the printed text relative to the font size: x the widest line, y the number of lines.
	/// With encoding on, [rrggbb] and [-] color codes take no room.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new Vector2(0f, 0f);
		}
		int lines = 1;
		int count = 0;
		int widest = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\n')
			{
				lines++;
				count = 0;
				continue;
			}
			if (encoding && c == '[')
			{
				int skip = ColorCodeLength(text, i);
				if (skip > 0)
				{
					i += skip - 1;
					continue;
				}
			}
			count++;
			if (count > widest)
			{
				widest = count;
			}
		}
		return new Vector2(widest * GlyphAdvance, lines);
	}

	static int ColorCodeLength(string text, int start)
	{
		if (start + 2 < text.Length && text[start + 1] == '-' && text[start + 2] == ']')
		{
			return 3;
		}
		if (start + 7 < text.Length && text[start + 7] == ']')
		{
			for (int i = start + 1; i < start + 7; i++)
			{
				if (!System.Uri.IsHexDigit(text[i]))
				{
					return 0;
				}
			}
			return 8;
		}
		return 0;
	}
}
