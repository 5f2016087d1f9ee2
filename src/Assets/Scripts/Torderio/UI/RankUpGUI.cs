/*
 * Rank-up window that hides its three reward textures before opening. Once active, it spawns a
 * particle under the rank display and times that particle and a sound off InTime().
 */
using System;
using UnityEngine;

public class RankUpGUI : InOutWindowGUI
{
	public GameObject ParticleDooDoo;
	public RankGUI Rank;
	public AudioClip RankUpSound;

	public UITexture Reward1Texture;
	public UITexture Reward2Texture;
	public UITexture Reward3Texture;

	public UILabel Reward1Label;
	public UILabel Reward2Label;
	public UILabel Reward3Label;

	public UISprite Window;

	public int NonRewardHeight;

	public override void Open(WindowGUI origin, bool returnToOrigin = true)
	{
		Reward1Texture.gameObject.SetActive (false);
		Reward2Texture.gameObject.SetActive (false);
		Reward3Texture.gameObject.SetActive (false);

		base.Open (origin, returnToOrigin);
	}

	public override void OnActive ()
	{
		base.OnActive ();

		// The copy stays inactive until InTime() plus 0.2 seconds, e.g. 0.5 + 0.2 = 0.7 s.
		var particle = this.InstantiateChild (ParticleDooDoo, Rank.transform, false);
		particle.transform.localPosition = ParticleDooDoo.transform.localPosition;
		particle.SetActive (false);

		Extender.Play (RankUpSound, 1f, InTime () + 0.4f, 1f);
		this.DelayAction (InTime () + 0.2f, delegate {
			particle.SetActive (true);
		});
	}

	public string FirstLetterToUpper(string str)
	{
		// Null returns null. Two or more characters get only the first uppercased, e.g. "gold"
		// becomes "Gold". A single character goes through ToUpper, so "a" becomes "A".
		if (str == null)
			return null;

		if (str.Length > 1)
			return Char.ToUpper(str[0]) + str.Substring(1);

		return str.ToUpper();
	}
}
