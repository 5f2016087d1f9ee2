/*
 * On revival, after 0.2 s every current stage object gets a reversed grid effect and is destroyed
 * 0.5 s later, and the stage list is cleared. At 0.5 s a fresh Barrels copy is spawned at the
 * template's local position and scale.
 */
using UnityEngine;

#pragma warning disable 649 // Неинициализированное поле

public class BarrelsReset : MonoBehaviour
{
	public StageObject Barrels;

	public void OnRevival()
	{
		this.GlobalDelayAction(0.2f, () => {
			foreach (var so in Stage.Current.StageObjects)
			{
				var gie = so.gameObject.AddComponent<GridEffectNew>();
				gie.GridInTime = 0.5f;
				gie.Reverse = true;
				so.DelayAction(0.5f, Destroy, so.gameObject);
			}
			Stage.Current.StageObjects.Clear();
		});
		this.GlobalDelayAction(0.5f, () => {
			var so = Instantiate(Barrels);
			so.prefab = Barrels.gameObject;
			so.transform.localPosition = Barrels.transform.localPosition;
			so.transform.localScale = Barrels.transform.localScale;
		});

	}
}
