/*
 * Caps how many AudioSources may play the same clip at once. Each limited source is registered in
 * a static list keyed by its clip. Awake registers its own source and then plays it. If the cap is
 * already reached, it either disables the enabled source that has played longest before playing,
 * or disables itself. OnDestroy takes the source, and any destroyed entries, out of its clip's
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 618
public class AudioLimiter : MonoBehaviour
{
	public int Max;
	public bool ForceStopLast = true;
	public AudioClip[] Variances;
	AudioSource audioSource;
	AudioClip audioClip;

	public static Dictionary<AudioClip, List<AudioSource>> sounds = new Dictionary<AudioClip,List<AudioSource>>();

	public void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		if (audioSource && audioSource.clip)
		{
			audioClip = audioSource.clip;
		}
		Limit(audioSource, Max, ForceStopLast);
	}

	public static void Limit(AudioSource audioSource, int max, bool force = true)
	{
		if (audioSource && audioSource.clip)
		{
			var audioClip = audioSource.clip;
			// Registration comes before the check, so the list count below includes this source.
			// It is not playing yet, so Players does not count it.
			Add (audioSource, audioClip, max);
			if (CanPlay(audioSource, audioClip, max))
			{
				audioSource.Play();
			}
			else
			{
				if (force)
				{
					StopFirst(audioSource, audioClip);
					audioSource.Play();
				}
				else
				{
					audioSource.enabled = false;
				}
			}
		}
	}

	public static void Add(AudioSource source, AudioClip clip, int max)
	{
		if (!clip || !source)
		{
			DebugEx.LogWarning("Tried to add null audio", source, clip);
			return;
		}
		List<AudioSource> list;
		if (!sounds.TryGetValue(clip, out list))
		{
			// The list starts with room for at least 8 sources, or Max if that is larger.
			list = new List<AudioSource>(max > 8 ? max : 8);
			sounds.Add(clip, list);
		}
		list.Add(source);
	}

	public static void StopFirst(AudioSource source, AudioClip clip)
	{
		List<AudioSource> list;
		if (source && clip && sounds.TryGetValue(clip, out list))
		{
			// Playback time is never negative, so the first enabled source always replaces this
			// start value. The source with the largest time is then disabled rather than stopped.
			float maxTime = -1000;
			AudioSource maxSource = null;
			foreach (var src in list)
			{
				if (src && src.enabled && src.time > maxTime)
				{
					maxTime = src.time;
					maxSource = src;
				}
			}
			if (maxSource != null)
			{
				maxSource.enabled = false;
			}
		}
	}

	public static bool CanPlay(AudioSource audioSource, AudioClip audioClip, int Max)
	{
		if (!audioSource || !audioClip)
		{
			// Ошибка
			return false;
		}
		// This relies on Add having registered the clip; the dictionary indexer throws for an
		// unknown key.
		var list = sounds[audioClip];
		// Zero or negative Max means no cap. With Max 3, this source is third in the list, so
		// Count is 3 and the playing sources are counted. If two are playing, 2 < 3 and this
		// source may play.
		if (Max <= 0 || Max > list.Count)
		{
			return true;
		}
		int countPlayers = Players(list, audioClip);
		return countPlayers < Max;
	}

	public bool CanPlay()
	{
		return CanPlay(audioSource, audioClip, Max);
	}

	public static int Players(List<AudioSource> sources, AudioClip clip)
	{
		if (clip && sources != null && sources.Count > 0)
		{
			int countPlayers = 0;
			foreach (var s in sources)
			{
				if (s && s.enabled && s.isPlaying) countPlayers++;
			}
			// Destroyed sources compare equal to null under Unity's overloaded ==, so they are
			// purged here after counting.
			sources.RemoveAll(audio => audio == null);
			return countPlayers;
		}
		return 0;
	}

	public static int Players(AudioClip clip)
	{
		List<AudioSource> list;
		if (clip && sounds.TryGetValue(clip, out list))
		{
			return Players(list, clip);
		}
		return 0;
	}

	public static void Remove(AudioSource audioSource, AudioClip audioClip)
	{
		if (!audioClip)
		{
			return;
		}
		// Like CanPlay, this needs the clip to be registered already, or the indexer throws.
		var list = sounds[audioClip];
		for (int i = 0; i < list.Count; i++)
		{
			var item = list[i];
			// Destroyed entries are dropped along with this source; i-- re-examines the element
			// that shifted into the removed slot.
			if (!item || item == audioSource)
			{
				list.RemoveAt(i);
				i--;
			}
		}
	}

	public void OnDestroy()
	{
		Remove(audioSource, audioClip);
	}
}
