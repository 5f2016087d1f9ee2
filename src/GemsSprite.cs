/*
 * Stores a gem amount behind the Amount property.
 */
using UnityEngine;

public class GemsSprite : MonoBehaviour
{
	/// <summary>
	/// The property reads and writes the stored value as is, with no range check, so negative
	/// amounts are kept.
	/// </summary>
	public int Amount
	{
		get
		{
			return this.amount;
		}
		set
		{
			this.amount = value;
		}
	}

	private void OnChange()
	{
		UISprite uisprite = base.gameObject.GetComponent<UISprite>();
		if (this.amount >= 2000)
		{
			if (this.amount < 4000)
			{
				return;
			}
			if (this.amount < 10000)
			{
				return;
			}
			if (this.amount < 25000)
			{
				return;
			}
			if (this.amount < 75000)
			{
				return;
			}
		}
	}

	private int amount;
}
