using UnityEngine;
using System.Collections.Generic;

public partial class WaveCrazy
{
	public List<GameObject> Objects;
}
