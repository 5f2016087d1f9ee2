using UnityEngine;

// Fields of ChapterButtonGUI that its code uses but no part declared.
public partial class ChapterButtonGUI
{
	public GameObject starsParent;
	public GameObject open;
	public GameObject close;
	public GameObject star1Particle;
	public GameObject star2Particle;
	public GameObject star3Particle;
	public GameObject crownParticle;
}
