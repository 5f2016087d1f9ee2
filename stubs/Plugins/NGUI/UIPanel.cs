// Stand-in for NGUI's UIPanel, UIRoot and UICamera: panel alpha/depth/clip region that draws its widgets, the UI root scale, the UI cameras.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector2 mClipOffset;
	// Clip rectangle: centre x, y and size z, w; a zero size means no clipping (the panel covers the screen).
	[SerializeField] Vector4 mClipRange;

	public int startingRenderQueue = 3000;

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Hook()
	{
		EngineHost.WorldReset += () =>
		{
			list.Clear();
			UIRoot.list.Clear();
			UICamera.list.Clear();
			UIToggle.all.Clear();
			UICamera.ClearStatics();
		};
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public float width
	{
		get { return mClipRange.z > 0f ? mClipRange.z : Screen.width * PixelSize(); }
	}

	public float height
	{
		get { return mClipRange.w > 0f ? mClipRange.w : Screen.height * PixelSize(); }
	}

	float PixelSize()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		return root != null ? root.GetPixelSizeAdjustment(Screen.height) : 1f;
	}

	public override Vector3[] localCorners
	{
		get
		{
			float cx = mClipRange.x + mClipOffset.x, cy = mClipRange.y + mClipOffset.y;
			float hw = width * 0.5f, hh = height * 0.5f;
			return new[] { new Vector3(cx - hw, cy - hh), new Vector3(cx - hw, cy + hh), new Vector3(cx + hw, cy + hh), new Vector3(cx + hw, cy - hh) };
		}
	}

	// Refills every widget's geometry now.
	public void RebuildAllDrawCalls()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			w.mChanged = true;
		}
		Draw();
	}

	// Draws the panel's own widgets in depth order, one render queue step each.
	void Draw()
	{
		List<UIWidget> widgets = new List<UIWidget>();
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (w.enabled && w.panel == this)
			{
				widgets.Add(w);
			}
		}
		widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
		for (int i = 0; i < widgets.Count; i++)
		{
			widgets[i].Draw(startingRenderQueue + i);
		}
	}

	private protected override void OnRectEnable()
	{
		list.Add(this);
	}

	private protected override void OnRectDisable()
	{
		list.Remove(this);
	}

	private protected override void OnRectLateUpdate()
	{
		Draw();
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	// Height of the UI in virtual pixels, whatever the screen's height.
	public int manualHeight = 720;

	public float GetPixelSizeAdjustment(int height)
	{
		return height > 0 ? (float)manualHeight / height : 1f;
	}

	void OnEnable()
	{
		list.Add(this);
		ApplyScale();
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		ApplyScale();
	}

	// The root is scaled so that the whole UI height spans two world units (an orthographic camera of size 1).
	void ApplyScale()
	{
		float s = manualHeight > 0 ? 2f / manualHeight : 1f;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	static GameObject mHover;
	static GameObject mSelected;

	public bool useController;

	internal static void ClearStatics()
	{
		mHover = null;
		mSelected = null;
	}

	// The camera of the first enabled UI camera.
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in list)
			{
				Camera cam = c.GetComponent<Camera>();
				if (cam != null)
				{
					return cam;
				}
			}
			return null;
		}
	}

	// Changing it tells the old object OnHover(false) and the new one OnHover(true).
	public static GameObject hoveredObject
	{
		get { return mHover; }
		set
		{
			if (mHover == value)
			{
				return;
			}
			if (mHover != null)
			{
				mHover.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
			}
			mHover = value;
			if (mHover != null)
			{
				mHover.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Changing it tells the old object OnSelect(false) and the new one OnSelect(true).
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			mSelected = value;
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
