// A creature the gravity gun (WeaponGravity) can pick up and throw.
public interface IThrowable
{
    void GotPickedUp();
    void GotThrown();
    float GetForceForThrow();
}
