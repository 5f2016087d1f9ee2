// Stand-in for NGUI's UILabel and UIFont: text with a font and size; printed size estimated from the text (no glyph data here).
using UnityEngine;

public class UILabel : UIWidget
{
	// Average glyph advance as a share of the font size, used to estimate the printed width.
	const float GlyphWidth = 0.5f;

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (mText != value)
			{
				mText = value;
				mChanged = true;
				if (onChange != null)
				{
					onChange();
				}
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = value;
			mChanged = true;
		}
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set
		{
			mTrueTypeFont = value;
			mChanged = true;
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			mFont = value;
			mChanged = true;
		}
	}

	Vector2 Measure(int size)
	{
		if (mText.Length == 0)
		{
			return Vector2.zero;
		}
		string[] lines = mText.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * size * GlyphWidth, lines.Length * size);
	}

	// The font size after shrinking the text to fit the label's rectangle.
	public int finalFontSize
	{
		get
		{
			Vector2 s = Measure(mFontSize);
			float f = 1f;
			if (s.x > mWidth)
			{
				f = Mathf.Min(f, mWidth / s.x);
			}
			if (s.y > mHeight)
			{
				f = Mathf.Min(f, mHeight / s.y);
			}
			return Mathf.Max(1, Mathf.FloorToInt(mFontSize * f));
		}
	}

	public Vector2 printedSize
	{
		get { return Measure(finalFontSize); }
	}
}

// A bitmap font asset (its glyphs are art, not modelled).
public class UIFont : MonoBehaviour
{
}
