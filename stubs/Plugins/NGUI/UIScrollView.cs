// Stand-in for NGUI's UIScrollView, UICenterOnChild and UIGrid: content moved under a fixed clip region, centring on a child, grid layout.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical
	}

	public Movement movement = Movement.Horizontal;
	// Share of the panel's extent that one unit of Scroll moves.
	public float scrollWheelFactor = 0.25f;
	public float dampenStrength = 9f;
	// Distance still to travel (in the parent's space), spent over the next frames.
	public Vector3 currentMomentum;

	Vector3 mStartPosition;
	Vector2 mStartOffset;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public UICenterOnChild centerOnChild
	{
		get { return GetComponentInChildren<UICenterOnChild>(); }
	}

	void Awake()
	{
		mStartPosition = transform.localPosition;
		UIPanel p = panel;
		mStartOffset = p != null ? p.clipOffset : Vector2.zero;
	}

	// Moves the content; the clip offset moves back by as much, so the visible region stays in place.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			p.clipOffset -= new Vector2(relative.x, relative.y);
		}
	}

	// A positive delta brings later content (right, or below) into view.
	public void Scroll(float delta)
	{
		if (!enabled)
		{
			return;
		}
		UIPanel p = panel;
		if (movement == Movement.Horizontal)
		{
			currentMomentum.x -= delta * scrollWheelFactor * (p != null ? p.width : 1f);
		}
		else
		{
			currentMomentum.y += delta * scrollWheelFactor * (p != null ? p.height : 1f);
		}
	}

	// Back to where the content started.
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		transform.localPosition = mStartPosition;
		UIPanel p = panel;
		if (p != null)
		{
			p.clipOffset = mStartOffset;
		}
	}

	// No scroll bars are modelled, so there is nothing to move with the content.
	public void UpdatePosition()
	{
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
	}

	void LateUpdate()
	{
		if (currentMomentum.sqrMagnitude < 0.0001f)
		{
			currentMomentum = Vector3.zero;
			return;
		}
		Vector3 step = currentMomentum * (1f - Mathf.Exp(-dampenStrength * Time.unscaledDeltaTime));
		if ((currentMomentum - step).sqrMagnitude < 0.25f)
		{
			step = currentMomentum;
		}
		currentMomentum -= step;
		MoveRelative(step);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public delegate void OnFinished();

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public OnFinished onFinished;

	Vector3 mRemaining;
	bool mMoving;

	public GameObject centeredObject { get; private set; }

	// Starts moving the scroll view so that the target comes to the centre of the panel; onFinished when it is there.
	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || target == null)
		{
			return;
		}
		Vector3[] c = sv.panel.worldCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		Transform p = sv.transform.parent;
		Vector3 offset = p != null ? p.InverseTransformPoint(target.position) - p.InverseTransformPoint(center) : target.position - center;
		if (sv.movement == UIScrollView.Movement.Horizontal)
		{
			offset.y = 0f;
		}
		else
		{
			offset.x = 0f;
		}
		offset.z = 0f;
		sv.currentMomentum = Vector3.zero;
		mRemaining = -offset;
		mMoving = true;
		centeredObject = target.gameObject;
		if (onCenter != null)
		{
			onCenter(centeredObject);
		}
	}

	void Update()
	{
		if (!mMoving)
		{
			return;
		}
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null)
		{
			mMoving = false;
			return;
		}
		Vector3 step = mRemaining * (1f - Mathf.Exp(-springStrength * Time.unscaledDeltaTime));
		if ((mRemaining - step).sqrMagnitude < 0.25f)
		{
			step = mRemaining;
			mMoving = false;
		}
		mRemaining -= step;
		sv.MoveRelative(step);
		if (!mMoving && onFinished != null)
		{
			onFinished();
		}
	}
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	// Cells per row (horizontal) or column (vertical); 0 puts every child on one line.
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Places the children, in order, into cells going right then down (horizontal) or down then right (vertical).
	public void Reposition()
	{
		int x = 0, y = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (hideInactive && !t.gameObject.activeSelf)
			{
				continue;
			}
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
