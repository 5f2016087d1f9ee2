// Stand-in for NGUI's sprites: UIBasicSprite, UISprite (atlas sprite), UIFilledSprite, UITexture, UIAtlas, UISpriteData.
using System.Collections.Generic;
using UnityEngine;

public class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert;

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			mFillAmount = Mathf.Clamp01(value);
			mChanged = true;
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set
		{
			mInvert = value;
			mChanged = true;
		}
	}

	public virtual bool premultipliedAlpha
	{
		get { return false; }
	}

	protected virtual Rect outerUV
	{
		get { return new Rect(0f, 0f, 1f, 1f); }
	}

	// One quad over the drawing dimensions, cut horizontally to the fill amount (from the right when inverted).
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Vector4 d = drawingDimensions;
		Rect uv = outerUV;
		float f = mFillAmount;
		float x0 = mInvert ? d.z - (d.z - d.x) * f : d.x, x1 = mInvert ? d.z : d.x + (d.z - d.x) * f;
		float u0 = mInvert ? uv.xMax - uv.width * f : uv.xMin, u1 = mInvert ? uv.xMax : uv.xMin + uv.width * f;
		verts.Add(new Vector3(x0, d.y));
		verts.Add(new Vector3(x0, d.w));
		verts.Add(new Vector3(x1, d.w));
		verts.Add(new Vector3(x1, d.y));
		uvs.Add(new Vector2(u0, uv.yMin));
		uvs.Add(new Vector2(u0, uv.yMax));
		uvs.Add(new Vector2(u1, uv.yMax));
		uvs.Add(new Vector2(u1, uv.yMin));
		Color c = color;
		c.a = finalAlpha;
		Color32 c32 = premultipliedAlpha ? NGUITools.ApplyPMA(c) : c;
		for (int i = 0; i < 4; i++)
		{
			cols.Add(c32);
		}
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			mAtlas = value;
			mChanged = true;
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			mSpriteName = value;
			mChanged = true;
		}
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
	}

	public override bool premultipliedAlpha
	{
		get { return mAtlas != null && mAtlas.premultipliedAlpha; }
	}

	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	protected override Rect outerUV
	{
		get
		{
			UISpriteData sp = GetAtlasSprite();
			Texture tex = mainTexture;
			return sp != null && tex != null ? NGUIMath.ConvertToTexCoords(new Rect(sp.x, sp.y, sp.width, sp.height), tex.width, tex.height) : base.outerUV;
		}
	}

	public override void MakePixelPerfect()
	{
		UISpriteData sp = GetAtlasSprite();
		if (sp != null)
		{
			width = sp.width;
			height = sp.height;
		}
		base.MakePixelPerfect();
	}

	float aspect
	{
		get
		{
			UISpriteData sp = GetAtlasSprite();
			return sp != null && sp.height > 0 ? (float)sp.width / sp.height : (mHeight > 0 ? (float)mWidth / mHeight : 1f);
		}
	}

	public void SetWidthKeepAspect(int w)
	{
		float a = aspect;
		width = w;
		height = Mathf.RoundToInt(w / a);
	}

	public void SetHeightKeepAspect(int h)
	{
		float a = aspect;
		height = h;
		width = Mathf.RoundToInt(h * a);
	}
}

// NGUI 2's filled sprite; filling is part of every sprite here.
public class UIFilledSprite : UISprite
{
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	Material mDynamic;

	// Without a material of its own, a textured widget draws with an unlit material showing its texture.
	public override Material material
	{
		get
		{
			if (mMaterial != null || mTexture == null)
			{
				return mMaterial;
			}
			if (mDynamic == null)
			{
				mDynamic = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
			mDynamic.mainTexture = mTexture;
			return mDynamic;
		}
	}

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set
		{
			mTexture = value;
			mChanged = true;
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			mRect = value;
			mChanged = true;
		}
	}

	public override bool premultipliedAlpha
	{
		get { return NGUITools.IsPremultiplied(material); }
	}

	protected override Rect outerUV
	{
		get { return mRect; }
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			width = tex.width;
			height = tex.height;
		}
		base.MakePixelPerfect();
	}
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public bool premultipliedAlpha
	{
		get { return NGUITools.IsPremultiplied(spriteMaterial); }
	}

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}
}

// A sprite's rectangle inside its atlas texture, in pixels, with its borders.
[System.Serializable]
public class UISpriteData
{
	public string name;
	public int x;
	public int y;
	public int width;
	public int height;
	public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;
}
