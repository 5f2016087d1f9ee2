// Stand-in for UnityEngine's legacy Animation component (remembers the clip it was told to play).
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		internal string playing;

		public bool Play(string animation = "")
		{
			playing = animation;
			return true;
		}
	}
}
