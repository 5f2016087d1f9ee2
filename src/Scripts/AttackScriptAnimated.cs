/// <summary>
/// used as a starting point for muzzle flash to run on own
/// </summary>
public class AttackScriptAnimated : AttackScript
{
    /// <summary>
    /// true while the object is firing, must be false when Total animation time has occured
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool trigger;
    /// <summary>
    /// index of animation to play in gun animation script
    /// </summary>
    public int AnimationIndex = 1;
    /// <summary>
    /// Total animation time for the animation to run, 
    /// used to determin how long the fire will occur/stay true.
    /// </summary>
    public float Time = 0.5f;
}
