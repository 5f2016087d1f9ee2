using UnityEngine;

// Fields of DifficultyGUI.Difficulty that DifficultyGUI uses but no part declared.
public partial class DifficultyGUI
{
	public partial class Difficulty
	{
		public GameObject starsParent;
		public GameObject[] stars = new GameObject[0];
		public GameObject survivalIcon;
		public GameObject survivalCrown;
		public GameObject survivalParticle;
	}
}
