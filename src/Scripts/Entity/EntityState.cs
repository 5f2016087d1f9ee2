// Life cycle of an enemy, support unit or vehicle (Enemy.State maps onto its AI's state).
public enum EntityState
{
    Null,
    Starting,
    Idle,
    Dying,
    Dead
}
