/*
 * Places covers before the waves start. One cover goes at each entry of coversPositions, half a
 * second apart, facing the board, and then Chapter1's waves begin.
 */
using System.Collections;
using UnityEngine;

public class CoverChapter : Chapter1
{
	public int switcher;

	public override IEnumerator Begin()
	{
		covers = new GameObject[coversPositions.Length];

		for (int i = 0; i < coversPositions.Length; i++)
		{
			GameObject coverPrefab;

			// With fewer prefabs than positions, the extra positions reuse the first prefab.
			if (i >= coversPrefab.Length)
			{
				coverPrefab = coversPrefab[0];
			}
			else
			{
				coverPrefab = coversPrefab[i];
			}

			GameObject coverInstance = Instantiate(coverPrefab);

			coverInstance.transform.parent = transform;
			coverInstance.transform.localScale = coverPrefab.transform.localScale;
			coverInstance.transform.localPosition = coversPositions[i];

			coverInstance.transform.LookAt(Board.Current.transform);

			covers[i] = coverInstance;

			yield return new WaitForSeconds(0.5f);
		}

		// base.Begin only starts MainLogic and ends at once, so the waves go on running on their
		// own.
		yield return StartCoroutine(StartWaves());
	}

	IEnumerator StartWaves()
	{
		 return base.Begin();
	}
}
