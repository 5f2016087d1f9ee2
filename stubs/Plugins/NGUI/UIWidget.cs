// Stand-in for NGUI's UIWidget, UIWidgetContainer and UIDrawCall: a rectangle with size, pivot, colour, depth and filled geometry.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public delegate void OnDimensionsChanged();

	public delegate void OnRenderCallback(Material mat);

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMaterial;

	public bool hideIfOffScreen;
	public OnDimensionsChanged onChange;
	public OnRenderCallback onRender;
	public UIDrawCall drawCall;
	[System.NonSerialized] public bool mChanged = true;

	internal readonly BetterList<Vector3> verts = new BetterList<Vector3>();
	internal readonly BetterList<Vector2> uvs = new BetterList<Vector2>();
	internal readonly BetterList<Color32> cols = new BetterList<Color32>();

	public Color color
	{
		get { return mColor; }
		set
		{
			mColor = value;
			mChanged = true;
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public int width
	{
		get { return mWidth; }
		set { SetSize(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetSize(mWidth, value); }
	}

	void SetSize(int w, int h)
	{
		if (w != mWidth || h != mHeight)
		{
			mWidth = w;
			mHeight = h;
			mChanged = true;
			if (onChange != null)
			{
				onChange();
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			mDepth = value;
			mChanged = true;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			mPivot = value;
			mChanged = true;
		}
	}

	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f);
		}
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set
		{
			mMaterial = value;
			mChanged = true;
		}
	}

	public virtual Texture mainTexture
	{
		get
		{
			Material m = material;
			return m != null ? m.mainTexture : null;
		}
		set
		{
			Material m = material;
			if (m != null)
			{
				m.mainTexture = value;
				mChanged = true;
			}
		}
	}

	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	// x, y: bottom-left; z, w: top-right, in the widget's own space.
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth, y0 = -o.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}

	private protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 s = transform.localScale;
		Vector2 o = pivotOffset;
		SetSize(Mathf.RoundToInt((right - left) / (s.x != 0f ? s.x : 1f)), Mathf.RoundToInt((top - bottom) / (s.y != 0f ? s.y : 1f)));
		transform.localPosition = new Vector3(left + o.x * (right - left), bottom + o.y * (top - bottom), transform.localPosition.z);
	}

	// Called by the panel each frame for a widget with a material: refills the geometry when something changed,
	// then reports the material drawn with.
	internal void Draw(int renderQueue)
	{
		Material m = material;
		if (m == null)
		{
			return;
		}
		if (mChanged)
		{
			verts.Clear();
			uvs.Clear();
			cols.Clear();
			OnFill(verts, uvs, cols);
			mChanged = false;
		}
		if (drawCall == null || drawCall.baseMaterial != m)
		{
			drawCall = new UIDrawCall { baseMaterial = m, dynamicMaterial = new Material(m) };
		}
		drawCall.depthEnd = mDepth;
		drawCall.dynamicMaterial.renderQueue = renderQueue;
		if (onRender != null)
		{
			onRender(drawCall.dynamicMaterial);
		}
	}
}

public class UIWidgetContainer : MonoBehaviour
{
}

// What a widget was last drawn with: the copy of its material and its depth.
public class UIDrawCall
{
	public int depthEnd;
	internal Material baseMaterial;
	internal Material dynamicMaterial;
}
