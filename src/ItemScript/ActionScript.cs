// An action the player can trigger from the GUI (paid support calls: PaidActionScript and the
// Call* scripts). Nothing is called through it.
public interface ActionScript
{
}
