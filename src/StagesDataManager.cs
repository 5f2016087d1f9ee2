/*
 * Loads one manager from the "Stages" resource on first use and serves the data set for the
 * selected game. Fantasy is served only for Game.Fantasy; any other game gets Robots.
 */
using UnityEngine;

public class StagesDataManager : MonoBehaviour {
	
	private static StagesDataManager instance;
	public StagesData Robots;
	public StagesData Fantasy;
	
	public static StagesDataManager Instance{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			instance = (StagesDataManager)Resources.Load("Stages", typeof(StagesDataManager));
			if (instance == null)
			{
				Debug.LogError ("Couldn't load StagesData.");
				return null;
			}
			// Loading a resource does not instantiate it, so Awake is called here to number the
			// stages.
			instance.Robots.Awake ();
			instance.Fantasy.Awake ();
			return instance;
		}
	}

	public StagesData current{
		get{
			if (GameManager.Instance.selectedGame == Game.Fantasy) {
				return Fantasy;
			}
			return Robots;
		}
	}
}
