using UnityEngine;

[RequireComponent(typeof(Destroyable))]
public class SmokeEffect : MonoBehaviour
{
    public Transform smokeParent;
    public ParticleSystem smokePrefab;

	/// <summary>
    /// Smoke particles to play; instantiated from the
    /// prefab if this is not set
    /// </summary>
    public ParticleSystem smoke;

    /// <summary>
    /// If true, smokeeffect will always run its OnHit, not waiting for collisions
    /// </summary>
    public bool runInUpdate = false;

    //HP Percent when smoke starts to appear.
    public float hpPercentSmoke = 0.1f;

    //Size applied on dark cloud
    public float size = 1;

    //Radius appied to particle Transform
    public float radiusMultiplier = 1.0f;

    private Destroyable _dest;

	/// <summary>
	/// Without an assigned smoke, both the parent and the prefab are required. An early return
	/// leaves OnHit unsubscribed.
	/// </summary>
	public void Awake()
	{
		_dest = GetComponent<Destroyable>();
		if(_dest)
		{
			if(!smoke)
            {
                if (!smokeParent)
                {
                        Debug.LogError("Smoke Parent is null");
                    return;
                }
                if (!smokePrefab)
                {
                    Debug.LogError("Smoke Prefab is null");
                    return;
                }

                smoke = (ParticleSystem)Instantiate(smokePrefab);
                smoke.transform.parent = smokeParent;
                smoke.transform.localPosition = Vector3.zero;
                smoke.transform.localRotation = Quaternion.identity;
                // The copy sits at the parent's origin, inactive until HP drops below the
                // threshold.
                smoke.gameObject.SetActive(false);
            }
			
            // Applies to an assigned smoke as well as to an instantiated one.
            smoke.transform.localScale *= radiusMultiplier;
            smoke.startSize = size;
			_dest.HitEvent += OnHit;
		}
		else
		{
			Debug.LogError("Destroyable not found");
		}
	}
	
	public void OnHit(Weapon w, Collision c)
    {
        if (_dest && gameObject)
        {
            if (smoke == null)
			{
                Debug.LogError("Smoke does not exists");
				return;	
			}
			
			// p is the fraction of HP left.
			float p = _dest.HP / _dest.FullHP;
			if (p < hpPercentSmoke)
            {
                // Activates and plays only once, the first time HP is below the threshold.
                if (!smoke.gameObject.activeSelf)
                {
                    smoke.gameObject.SetActive(true);
                    smoke.Play();
				}
			}
			
			// Density rises as HP falls. With hpPercentSmoke 0.1 and p 0.45, alpha is 0.05 + 0.5 *
			// 0.4 = 0.25. It is 0.05 when p is 0.9 or above, and 0.45 when p is 0.
			smoke.startColor = smoke.startColor.WithAlpha(
				0.05f + (1 - Mathf.Clamp01(p / (1 - hpPercentSmoke))) * 0.4f);
		}
	}

    public void Update()
    {
        // OnHit never reads its arguments, so polling with nulls works.
        if(runInUpdate) OnHit(null, null);
    }
}
