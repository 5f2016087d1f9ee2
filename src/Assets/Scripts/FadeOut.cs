/*
 * Fades a UIWidget's alpha linearly down from fromValue and starts over each time it is
 * re-enabled, optionally returning the object to the pool once alpha reaches zero.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class FadeOut : MonoBehaviour
{
	private void Start()
	{
		m_widget = base.GetComponent<UIWidget>();
		m_widget.alpha = fromValue;
	}

	private void OnEnable()
	{
		// OnEnable runs before Start on the first enable, so m_widget is still null then, and
		// Start sets the starting alpha instead.
		if (m_widget != null)
		{
			m_widget.alpha = fromValue;
		}
	}

	private void Update()
	{
		// With fromValue 1 and fadeTime 2, alpha reaches zero after two seconds.
		float num = Time.deltaTime / fadeTime;
		m_widget.alpha -= num;
		if (m_widget.alpha <= 0f && destoryOnEnd)
		{
			PoolManager.Recycle(base.gameObject, true);
		}
	}

	private UIWidget m_widget;

	public float fadeTime;

	public bool destoryOnEnd;

	public float fromValue = 1f;
}
