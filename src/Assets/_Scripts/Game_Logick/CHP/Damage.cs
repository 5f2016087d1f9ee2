// Something that deals damage to a Hittable: how much, and for which side.
public interface Damage
{
	float Damage { get; set; }
	Side Side { get; set; }
}
