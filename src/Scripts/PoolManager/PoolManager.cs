/*
 * Keeps the list of PoolNodes, one per prefab, and sets a static instance in Awake. Create looks
 * up the node for a prefab and pops a reused instance from it. It falls back to Instantiate when
 * no node exists or the manager is disabled. Recycle returns instances through their PoolComponent
 * or destroys them. Start preallocates every node listed at that time.
 */
using UnityEngine;
using System.Collections.Generic;
public class PoolManager : MonoBehaviour {
	public static PoolManager instance;
	public List<PoolNode> Nodes = new List<PoolNode>();
	/// <summary>
	/// Maps a MonoBehaviour to its GameObject; any other Object type that is not a GameObject
	/// yields null.
	/// </summary>
	public static GameObject GetGameObject(Object obj){
		if(obj is MonoBehaviour)
			return (obj as MonoBehaviour).gameObject;
		if(obj is GameObject)
			return obj as GameObject;
		return null;
	}

	public void Awake () {
		instance = this;
	}
	
	public void Start () {
		foreach(PoolNode node in Nodes){
			node.PreAlloc();
		}
	}

	/// <summary>
	/// Linear search by prefab GameObject; returns null when no node is registered for it.
	/// </summary>
	public PoolNode Get(Object prefab){
		GameObject obj = GetGameObject(prefab);
		foreach(PoolNode node in Nodes){
			if(node.Prefab == obj)
				return node;
		}
		return null;
	}
	public void DestroyTemporary(){
		for(int i=0;i<Nodes.Count;i++){
			PoolNode node = Nodes[i];
			if(node.Temporary){
				node.Destory();
				Nodes.RemoveAt(i);
				// Steps back after RemoveAt so the item that shifted into slot i is not skipped.
				i--;
			}
		}
	}

	public void DestroyOverallocated(){
		foreach(PoolNode node in Nodes){
			// Trims each node to its Preallocate count, destroying from the end of its Objects
			// list.
			if(node.Objects.Count>node.OptimalObjects()){
				node.Destory(node.Objects.Count-node.OptimalObjects());
			}
		}
	}
	Object instansiate(Object prefab,Vector3 position,Quaternion rotation){
		PoolNode node = Get(prefab);
		if(node ==null)
			return Instantiate(prefab,position,rotation);
		// Pop yields null when the node is full and cannot grow; the prefab's local scale is
		// applied to the instance.
		GameObject obj = node.Pop(position,node.Prefab.transform.localScale,rotation);
		if(obj == null)
			return null;
		// For a component prefab, returns the component of the same type on the pooled instance,
		// matching what Instantiate returns.
		if(prefab is Component){
			Component c = obj.GetComponent(prefab.GetType());
			if(c==null){
				Debug.LogError("PoolManager: Cannot find requested object " +(prefab.GetType()).ToString());
			}else{
				return c;
			}
		}else  if(!(prefab is GameObject)){
			Debug.LogError("PoolManager: Unkown object type " +(prefab.GetType()).ToString());
		}


		return obj;
	}

	public static Object Create(Object prefab,Vector3 position,Quaternion rotation){
		if(instance.enabled == false)
			return Instantiate(prefab,position, rotation);
		return instance.instansiate(prefab,position,rotation);
	}
	public static void Recycle(GameObject gb,bool destroyIfCant=true){
		if(instance.enabled == false){
			Destroy(gb);
			return;
		}
		PoolComponent pool = gb.GetComponent<PoolComponent>();
		if(pool!=null){
			pool.Recycle();
			return;
		}
			
		// Objects without a PoolComponent are destroyed, unless destroyIfCant is false, in which
		// case they are left as they are.
		if(destroyIfCant)
			Destroy(gb);
	}
	/// <summary>
	/// Uses the prefab's own position and rotation, or the origin when the prefab is neither a
	/// GameObject nor a MonoBehaviour.
	/// </summary>
	public static Object Create(Object prefab){
		if(instance.enabled == false){
			return Instantiate(prefab);
		}
		GameObject gb = GetGameObject(prefab);
		if(gb){
			return instance.instansiate(prefab,gb.transform.position,gb.transform.rotation);
		}
		return instance.instansiate(prefab,Vector3.zero,Quaternion.identity);
	}
}
