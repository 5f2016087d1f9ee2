/*
 * Added by the pool to each pooled instance. On reuse it resets particles, rigidbody motion and
 * trail renderers across the whole child hierarchy. On recycle it hands the instance back to its
 * node, or destroys it when the node is temporary. The first reset records each trail's original
 * time. Every reset hides trails by setting a negative time, and a coroutine restores the recorded
 * times three frames later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public partial class PoolComponent : MonoBehaviour {
	public PoolNode node;
	/// <summary>
	/// Original TrailRenderer.time for each trail, filled on the first reset; stays null when the
	/// hierarchy has no trail.
	/// </summary>
	Dictionary<TrailRenderer,float> trails;

	public void OnPoolCreate(){
		ParticleReset(transform);
		RigidBodyReset(transform);
		// A null trails marks the first reset. It is checked again afterwards, so a hierarchy with
		// trails also gets the restore coroutine on its first reset.
		TrailRendererReset(transform,trails==null);
		if(trails!=null)
			StartCoroutine("TrailsReset");
	}
	/// <summary>
	/// Waits three frames, then restores each recorded trail time, skipping renderers that no
	/// longer exist.
	/// </summary>
	public IEnumerator TrailsReset(){
		yield return 0;
		yield return 0;
		yield return 0;
		foreach(TrailRenderer render in trails.Keys){
			if(render)
				render.time = trails[render];
		}
	}

	public void TrailRendererReset(Transform trans,bool firstTime){
		if(trans.GetComponent<Renderer>()!=null){
			// Matches only when this object's Renderer is itself a TrailRenderer.
			TrailRenderer render = trans.GetComponent<Renderer>() as TrailRenderer;
			if(render){
				if(trails==null)
					trails = new Dictionary<TrailRenderer, float>();
				if(firstTime)
					trails.Add(render,render.time);
				render.time = -100;
			}
		}
		
		foreach(Transform t in trans){
			TrailRendererReset(t,firstTime);
		}
	}

	public void RigidBodyReset(Transform trans){
		if(trans.GetComponent<Rigidbody>()!=null && trans.GetComponent<Rigidbody>().isKinematic==false){
			trans.GetComponent<Rigidbody>().velocity = Vector3.zero;
			trans.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}
		foreach(Transform t in trans){
			RigidBodyReset(t);
		}
	}

	public void ParticleReset(Transform trans){
		if(trans.GetComponent<ParticleSystem>()!=null){
			trans.GetComponent<ParticleSystem>().Clear();
			trans.GetComponent<ParticleSystem>().Stop();
			if(trans.GetComponent<ParticleSystem>().playOnAwake){
				trans.GetComponent<ParticleSystem>().Play();
			}
		}
		if(trans.GetComponent<ParticleEmitter>()!=null){
			trans.GetComponent<ParticleEmitter>().ClearParticles();
			if(trans.GetComponent<ParticleEmitter>().emit)
				trans.GetComponent<ParticleEmitter>().Emit();
		}
		foreach(Transform t in trans){
			ParticleReset(t);
		}
	}

	/// <summary>
	/// Temporary nodes are not reused: the node is removed from the manager and the instance is
	/// destroyed.
	/// </summary>
	public void Recycle(){
		if(node.Temporary){
			PoolManager.instance.Nodes.Remove(node);
			Destroy(poolObject);
			return;
		}
		node.Recycle(poolObject);
	}
}
