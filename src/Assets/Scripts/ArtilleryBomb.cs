// A bomb of an Artillery strike. It is a plain shot of the player's side; its blast comes from the
// AreaOfDamage on its prefab. Golems that are down take damage only from these (GolemEnemy).
public class ArtilleryBomb : Weapon
{
}
