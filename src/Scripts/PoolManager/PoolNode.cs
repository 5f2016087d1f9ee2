/*
 * Holds the instances of one prefab in Objects, split so that indices below Active are in use and
 * the rest are idle. Pop hands out the first idle instance and grows the list when every instance
 * is in use. Recycle swaps a returned instance to the end of the in-use range and lowers Active.
 * Max caps the list size unless the node is Temporary.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public partial class PoolNode {
	public int Max;
	public int Preallocate;
	
	public int Active=0 ;
	public bool ReplaceIfFull = false;
	public bool Temporary = false;


	/// <summary>
	/// Defaults to at most 10 instances, with 5 preallocated.
	/// </summary>
	public PoolNode(GameObject prefab):this(prefab,10,5){
	}
	public PoolNode(Object prefab):this(PoolManager.GetGameObject(prefab),10,5){
	}
	public PoolNode(GameObject prefab,int max,int preallocate){
		Max = max;
		Prefab = prefab;
		Preallocate = preallocate;
		Objects = new List<GameObject>(Max);
		PreAlloc();
	}
	public int OptimalObjects(){
		return Preallocate;
	}

	/// <summary>
	/// Removes from the end, so idle instances go first; Active is lowered only once the list
	/// becomes shorter than it.
	/// </summary>
	public void Destory(int count){
		for(int i=0;i<count && Objects.Count>0;i++){
			GameObject gb = Objects[Objects.Count-1];
			Objects.RemoveAt(Objects.Count-1);
			if(gb){
				gb.SetActive(false);
				GameObject.Destroy(gb);
			}
			if(Active>Objects.Count)
				Active--;
		}
	}
	public void Destory(){
		foreach(GameObject gb in Objects){
			if(gb){
				gb.SetActive(false);
				GameObject.Destroy(gb);
			}
		}
		Objects.Clear();
		Active=0;
	}
	public void PreAlloc(){

		allocate(Preallocate);	
	}

	void allocate(int times){
		// Instantiates only in play mode.
		if(!Application.isPlaying)
			return;
		for(int i=0;i<times;i++){
			if(Objects.Count>=Max && !Temporary)
				break;
			GameObject gb = GameObject.Instantiate(Prefab) as GameObject;
			// Each instance gets a PoolComponent pointing back to this node, is parented under the
			// manager and starts inactive.
			PoolComponent component = gb.AddComponent<PoolComponent>();
			component.node = this;
			component.poolObject = gb;
			gb.transform.parent = PoolManager.instance.transform;
			gb.SetActive(false);
			Objects.Add(gb);
		}
	}
	public GameObject Pop(){
		return Pop(Prefab.transform.position,Prefab.transform.localScale,Prefab.transform.rotation);
	}
	public GameObject Pop(Vector3 position,Vector3 scale, Quaternion rotation){
		if(Objects.Count==0){
			allocate(1);
		}
		// When every instance is in use, a full non-temporary node returns null. Otherwise the
		// node grows by 5, capped at Max, or by 1 when temporary. Example: Max 10 with 8
		// instances, all active, adds 2.
		if(Active==Objects.Count){
			if((Objects.Count>=Max && !Temporary ))
				return null;
			if(!Temporary)
				allocate(5);
			else
				allocate(1);
		}
		Active++;
		GameObject gb = Objects[Active-1];
		if(gb){
			gb.transform.position = position;
			gb.transform.rotation =  rotation;
			gb.transform.localScale =  scale;
			// Activation follows the prefab's own activeSelf. OnPoolCreate and Awake are then sent
			// so components reinitialise. Start is passed to GlobalDelayAction with zero delay
			// only when the object ended up active.
			gb.SetActive(Prefab.activeSelf);
			gb.SendMessage("OnPoolCreate",SendMessageOptions.DontRequireReceiver);
			gb.SendMessage("Awake",SendMessageOptions.DontRequireReceiver);
			if(gb.activeInHierarchy)
				gb.GlobalDelayAction(0,delegate() {
					gb.SendMessage("Start",SendMessageOptions.DontRequireReceiver);
				});
		}
		return gb;
	}
	public bool Recycle(GameObject obj){
		for(int i=0;i<Objects.Count;i++){
			if(Objects[i] == obj){
				// Swaps the instance into the last in-use slot so the in-use range stays
				// contiguous. Example: Active 3, recycling index 0 moves index 2 there and sets
				// Active to 2.
				if(i<Active){
					Objects[i] = Objects[Active-1];
					Objects[Active-1] = obj;
					Active--;
					obj.SendMessage("OnDestroy",SendMessageOptions.DontRequireReceiver);
					obj.SendMessage("OnPoolDestroy",SendMessageOptions.DontRequireReceiver);
					obj.SetActive(false);
					obj.transform.parent = PoolManager.instance.transform;
					return true;
				}
				// The instance is already idle: nothing is done, but it is still reported as
				// recycled.
				return true;
			}
		}
		Debug.LogWarning("Could not recycle " + obj.name);
		return false;
	}
	public void SetMax(int max){
		this.Max = max;
	}
	public void SetPreallocate(int val){
		this.Preallocate = val;
	}
}
