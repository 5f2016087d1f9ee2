/*
 * Plays a clip once on Start after a percentage chance roll, where 100 skips the roll. When
 * MaxParallel is nonzero, plays are capped at that many at once.
 */
using UnityEngine;

public class AwakeSound : MonoBehaviour
{
	public AudioClip Sound;
	public int MaxParallel;
	[Range (0, 1)] public float Volume = 1;
	[Range (-1, 1)] public float Pitch = 1;
	public float Delay;
	[Range (0, 100)] public float Chance = 100;
	
	public void Start ()
	{
		if (Chance < 100 && !Randomer.Chance (Chance))
		{
			return;
		}
		if (MaxParallel == 0)
		{
			Extender.Play (Sound, Volume, Delay, Pitch);
		}
		else
		{
			Extender.PlayMax (Sound, MaxParallel, Volume, Delay, Pitch);
		}
	}
}
