/*
 * Countdown display. Begin shows the starting Value. Each OnTweenFinished decrements it, restarts
 * the alpha and scale tweens and shows the new number, until reaching zero hides the object.
 */
using UnityEngine;

public class Counter : MonoBehaviour
{
	public float changeTime;
	public int Value = 10;
	public Texture[] NumberTextures;

	public void ChangeNumber(int num)
	{
        UILabel label = GetComponent<UILabel>();
        if (label != null)
            label.text = num.ToString();
        
		UITexture tex = GetComponent<UITexture>();
		if (tex != null)
			tex.mainTexture = NumberTextures[num - 1];
	}
	
	public void Begin()
	{
		gameObject.SetActive(true);
		ChangeNumber(Value);
	}
	
	public void OnTweenFinished()
	{
		Value--;
		if(Value == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		
		TweenAlpha alpha = GetComponent<TweenAlpha>();
		TweenScale scale = GetComponent<TweenScale>();
		
		alpha.ResetToBeginning();
		scale.ResetToBeginning();
		
		alpha.Play(true);
		scale.Play(true);
		
		ChangeNumber(Value);
	}
}
