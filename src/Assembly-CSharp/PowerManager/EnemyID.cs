// Enemy kinds keyed in PowerManager's "Powers" table (column "type", parsed by name). No name is used in the code;
// the balance data is not part of the scripts, so the names it holds are not known.
public enum EnemyID
{
}
