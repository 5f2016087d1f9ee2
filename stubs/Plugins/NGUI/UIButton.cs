// Stand-in for NGUI's controls: UIButtonColor, UIButton, UIButtonMessage, UIToggle, UICheckbox, UIInput, UIKeyNavigation, EventDelegate.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A callback: either a delegate or a method of a behaviour named as in the inspector.
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	readonly Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return;
		}
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(target, null);
				return;
			}
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate d in list.ToArray())
			{
				d.Execute();
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call)
	{
		EventDelegate d = new EventDelegate(call);
		list.Add(d);
		return d;
	}
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected State mState = State.Normal;
	protected Color mDefaultColor = Color.white;

	void Awake()
	{
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null)
		{
			mDefaultColor = w.color;
		}
	}

	// Enabled means clickable: the component on and its collider (if any) on.
	public virtual bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
			{
				c.enabled = value;
			}
			else
			{
				enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// Colours the target widget for the state, over `duration` or at once.
	public virtual void SetState(State state, bool instant)
	{
		mState = state;
		if (tweenTarget == null)
		{
			return;
		}
		Color c = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, duration, c);
		if (instant)
		{
			tc.value = c;
			tc.enabled = false;
		}
	}

	void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			SetState(isOver ? State.Hover : State.Normal, false);
		}
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;

	// The sprite shown in the normal state (set on the target's UISprite).
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
			if (sp != null && mState == State.Normal)
			{
				sp.spriteName = value;
			}
		}
	}

	// Does what a click does: OnClick to every component of the button's object.
	public void SimulateClick()
	{
		gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick()
	{
		Fire(Trigger.OnClick);
	}

	void OnDoubleClick()
	{
		Fire(Trigger.OnDoubleClick);
	}

	void OnHover(bool isOver)
	{
		Fire(isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut);
	}

	void OnPress(bool isPressed)
	{
		Fire(isPressed ? Trigger.OnPress : Trigger.OnRelease);
	}

	// Sends functionName (with this object as argument) to the target, or to this object when no target is set.
	void Fire(Trigger t)
	{
		if (!enabled || t != trigger || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject go = target != null ? target : gameObject;
		if (includeChildren)
		{
			go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIToggle : UIWidgetContainer
{
	internal static readonly List<UIToggle> all = new List<UIToggle>();

	// Toggles sharing a non-zero group are radio buttons: one on at a time.
	public int group;
	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mIsActive;

	public bool value
	{
		get { return mIsActive; }
		set
		{
			if (mIsActive == value)
			{
				return;
			}
			if (value && group != 0)
			{
				foreach (UIToggle t in all.ToArray())
				{
					if (t != this && t.group == group)
					{
						t.value = false;
					}
				}
			}
			mIsActive = value;
			if (activeSprite != null)
			{
				activeSprite.alpha = value ? 1f : 0f;
			}
			EventDelegate.Execute(onChange);
		}
	}

	void OnEnable()
	{
		all.Add(this);
	}

	void OnDisable()
	{
		all.Remove(this);
	}

	void OnClick()
	{
		if (enabled && !(group != 0 && mIsActive))
		{
			value = !mIsActive;
		}
	}
}

// NGUI 2's checkbox; checkboxes under the same radioButtonRoot are radio buttons.
public class UICheckbox : MonoBehaviour
{
	public Transform radioButtonRoot;
	[SerializeField] bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>())
				{
					if (cb != this)
					{
						cb.mChecked = false;
					}
				}
			}
			mChecked = value;
		}
	}

	void OnClick()
	{
		if (enabled && !(radioButtonRoot != null && mChecked))
		{
			isChecked = !mChecked;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public Color activeTextColor = Color.white;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;
	[System.NonSerialized] bool mDefaultKnown;

	void Awake()
	{
		UpdateLabel();
	}

	// The typed text; the label shows it, or the default text while it is empty.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			UpdateLabel();
		}
	}

	// Unless set, the text the label first showed.
	public string defaultText
	{
		get
		{
			if (!mDefaultKnown && string.IsNullOrEmpty(mDefaultText) && label != null)
			{
				mDefaultKnown = true;
				mDefaultText = label.text;
			}
			return mDefaultText ?? "";
		}
		set
		{
			mDefaultKnown = true;
			mDefaultText = value;
			UpdateLabel();
		}
	}

	void UpdateLabel()
	{
		if (label != null)
		{
			string d = defaultText;
			label.text = mValue.Length > 0 ? mValue : d;
		}
	}
}

// Moves the UI selection with the controller's axes; "Submit" clicks onClick.
public class UIKeyNavigation : MonoBehaviour
{
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;
	public GameObject onClick;

	float mLastX;
	float mLastY;

	void Update()
	{
		if (UICamera.selectedObject != gameObject)
		{
			return;
		}
		float x = Input.GetAxis("Horizontal"), y = Input.GetAxis("Vertical");
		GameObject next = null;
		if (Mathf.Abs(mLastX) < 0.5f && Mathf.Abs(x) >= 0.5f)
		{
			next = x > 0f ? onRight : onLeft;
		}
		else if (Mathf.Abs(mLastY) < 0.5f && Mathf.Abs(y) >= 0.5f)
		{
			next = y > 0f ? onUp : onDown;
		}
		mLastX = x;
		mLastY = y;
		if (next != null)
		{
			UICamera.selectedObject = next;
		}
		else if (onClick != null && Input.GetButtonDown("Submit"))
		{
			onClick.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
