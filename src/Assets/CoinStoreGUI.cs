/*
 * Store window with buy handlers for grenades, time and life.
 */
using UnityEngine;

public class CoinStoreGUI : WindowGUI 
{
	public void BuyGrenades()
	{
	}
	
	public void BuyTime()
	{
	}
	
	public void BuyLife()
	{
	}
}
