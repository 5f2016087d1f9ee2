// Stand-in for NGUI's UIRect: the base of widgets and panels (alpha chain, corners, anchors to other rects or 3D points).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public abstract float alpha { get; set; }

	// Corners in the rect's own space: bottom-left, top-left, top-right, bottom-right.
	public abstract Vector3[] localCorners { get; }

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; i++)
			{
				c[i] = transform.TransformPoint(c[i]);
			}
			return c;
		}
	}

	internal UIRect parentRect
	{
		get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; }
	}

	public float finalAlpha
	{
		get
		{
			UIRect p = parentRect;
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}

	bool isAnchored
	{
		get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
	}

	// Anchors every side to the object: a rect target is filled; a point target keeps this rect's size around the point.
	public void SetAnchor(GameObject go)
	{
		if (go != null && go.GetComponent<UIRect>() == null)
		{
			Vector3[] c = localCorners;
			Vector3 s = transform.localScale;
			SetAnchor(go, Mathf.RoundToInt(c[0].x * s.x), Mathf.RoundToInt(c[0].y * s.y), Mathf.RoundToInt(c[2].x * s.x), Mathf.RoundToInt(c[2].y * s.y));
		}
		else
		{
			SetAnchor(go, 0, 0, 0, 0);
		}
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.relative = bottomAnchor.relative = 0f;
		rightAnchor.relative = topAnchor.relative = 1f;
		leftAnchor.absolute = left;
		bottomAnchor.absolute = bottom;
		rightAnchor.absolute = right;
		topAnchor.absolute = top;
		UpdateAnchors();
	}

	// Nothing is cached between updates here, so resetting is updating.
	public void ResetAndUpdateAnchors()
	{
		UpdateAnchors();
	}

	// Sides are worked out in the parent's space; sides without a target keep their current place.
	public void UpdateAnchors()
	{
		if (!isAnchored)
		{
			return;
		}
		Transform p = transform.parent;
		Vector3[] c = localCorners;
		Vector3 lp = transform.localPosition, s = transform.localScale;
		float l = lp.x + c[0].x * s.x, b = lp.y + c[0].y * s.y, r = lp.x + c[2].x * s.x, t = lp.y + c[2].y * s.y;
		if (leftAnchor.target)
		{
			l = Side(leftAnchor, p, true);
		}
		if (rightAnchor.target)
		{
			r = Side(rightAnchor, p, true);
		}
		if (bottomAnchor.target)
		{
			b = Side(bottomAnchor, p, false);
		}
		if (topAnchor.target)
		{
			t = Side(topAnchor, p, false);
		}
		OnAnchor(l, b, r, t);
	}

	static float Side(AnchorPoint a, Transform p, bool horizontal)
	{
		UIRect rect = a.target.GetComponent<UIRect>();
		float min, max;
		if (rect != null)
		{
			Vector3[] wc = rect.worldCorners;
			Vector3 c0 = p != null ? p.InverseTransformPoint(wc[0]) : wc[0];
			Vector3 c2 = p != null ? p.InverseTransformPoint(wc[2]) : wc[2];
			min = horizontal ? c0.x : c0.y;
			max = horizontal ? c2.x : c2.y;
		}
		else
		{
			Vector3 pos = a.target.position;
			Camera worldCam = Camera.main, uiCam = UICamera.mainCamera;
			if (NGUITools.FindInParents<UIRoot>(a.target.gameObject) == null && worldCam != null && uiCam != null && worldCam != uiCam)
			{
				pos = uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(pos));
			}
			if (p != null)
			{
				pos = p.InverseTransformPoint(pos);
			}
			min = max = horizontal ? pos.x : pos.y;
		}
		return min + (max - min) * a.relative + a.absolute;
	}

	private protected virtual void OnAnchor(float left, float bottom, float right, float top)
	{
	}

	private protected virtual void OnRectEnable()
	{
	}

	private protected virtual void OnRectDisable()
	{
	}

	private protected virtual void OnRectLateUpdate()
	{
	}

	void OnEnable()
	{
		OnRectEnable();
		if (updateAnchors == AnchorUpdate.OnEnable)
		{
			UpdateAnchors();
		}
	}

	void OnDisable()
	{
		OnRectDisable();
	}

	void Start()
	{
		if (updateAnchors == AnchorUpdate.OnStart)
		{
			UpdateAnchors();
		}
	}

	void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate)
		{
			UpdateAnchors();
		}
	}

	void LateUpdate()
	{
		OnRectLateUpdate();
	}
}
