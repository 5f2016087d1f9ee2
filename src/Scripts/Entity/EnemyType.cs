// Kind of enemy reported to the Grader.
public enum EnemyType
{
    Monster,
    Boss
}
