/*
 * Pools AudioSource components on one object for fire-and-forget playback and for capped playback.
 * Awake publishes this object as the static instance and fills two sets of disabled sources. Play
 * sends a clip through the first reusable one-shot source, or queues the clip when it has a delay;
 * Update then plays queued entries once they are due. PlayMax uses a separate set of sources so it
 * can count the copies of a clip that are already playing and restart the one furthest into
 * playback instead of going over the cap.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioPool : MonoBehaviour {
	public static AudioPool instance;

	public int maxSounds = 15;

	/// <summary>
	/// Maps each one-shot source to the Time.time until which it counts as busy; 0 means free from
	/// the start.
	/// </summary>
	Dictionary<AudioSource,float> players = new Dictionary<AudioSource, float>();
	List<AudioSource> controllablePlayers = new List<AudioSource>();
	public Dictionary<AudioClip,float> Controller = new Dictionary<AudioClip, float>();
	public List<AudioClip> Clips = new List<AudioClip>();

	public List<AudioShot> delayedList = new List<AudioShot>();
	public struct AudioShot{
		public AudioClip clip;
		public float volume;
		public float time;
		public float pitch;

		public override string ToString(){
			string name = "null";
			if(clip!=null)
				name = clip.name;
			return string.Format("[AudioShot]{0} vol:{1} time:{2} pitch:{3}",
			                     name,volume,time,pitch);
		}
	}
	public void Awake(){
		instance = this;
		for(int i=0;i<maxSounds;i++){
			AudioSource audio = gameObject.AddComponent<AudioSource>();
			audio.Stop();
			audio.enabled = false;
			players.Add(audio,0);			
		}
		for(int i=0;i<16;i++){
			AudioSource audio = gameObject.AddComponent<AudioSource>();
			audio.Stop();
			audio.enabled = false;
			controllablePlayers.Add(audio);			
		}
	}

	private void AddDelayed(AudioClip clip,float volume,float delay,float pitch){
		delayedList.Add(new AudioShot{clip=clip,volume=volume,time=Time.time+delay, pitch=pitch});
		// Kept in ascending time order so the entries due now always form a prefix, which playNext
		// relies on when it removes them.
		delayedList.Sort(delegate(AudioShot p1,AudioShot p2){return (p1.time.CompareTo(p2.time));});
	}

	public void Update(){
		playNext();
	}

	private void playNext(){
		if(delayedList.Count<=0)
			return;
		int index = 0;
		for(int i=0;i<delayedList.Count;i++){
			AudioShot delayed = delayedList[i];
			if(Time.time>=delayed.time){
				Play(delayed.clip,delayed.volume,0,delayed.pitch,false);
				index++;
			}
		}
		// Because of the sort, the due entries are the first index items, so removing that range
		// drops exactly the ones just played.
		if(index>0)
			delayedList.RemoveRange(0,index);
	}


	/// <summary>
	/// Returns the started source. Returns null when delay is positive, when an existing copy was
	/// restarted, or when no controllable source is free. Example: max 2 with two copies at
	/// playback times 0.3 and 1.1 restarts the 1.1 one.
	/// </summary>
	public AudioSource PlayMax(AudioClip clip,int max,float volume=1,float delay=0,float pitch=1,bool force=false){
		float multiplier = GetMultiplier(clip);
		if(delay>0){
			Debug.LogError("Delayed max is not supported.");
			return null;
		}
		int count = 0;
		AudioSource last = null;
		foreach(AudioSource pl in controllablePlayers){
			if(pl.isPlaying && pl.clip==clip){
				count++;
				if(last==null || pl.time>last.time)
					last = pl;
			}
		}

		if(count>=max){
			last.Stop();
			last.Play();
		}else{
			foreach(AudioSource pl in controllablePlayers){
				// A source counts as free when it is stopped, disabled or muted, and the first
				// such source in list order is reused.
				if(!pl.isPlaying || pl.enabled==false || pl.mute==true){
					pl.pitch = pitch;
					pl.enabled = true;
					pl.clip = clip;
					pl.volume = volume*multiplier;
					pl.loop = false;
					pl.Play();
					return pl;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Always 1, so callers' volumes pass through unchanged.
	/// </summary>
	public static float GetMultiplier(AudioClip clip){

		return 1.0f;
	}

	public float getMultiplier(AudioClip clip){
		return 1.0f;
	}

	public AudioSource Play(AudioClip clip,float volume=1,float delay=0,float pitch=1,bool force=false){
		float multiplier = GetMultiplier(clip);
		if(delay>0){
			AddDelayed(clip,volume,delay,pitch);
			return null;
		}

		foreach(KeyValuePair<AudioSource,float> pl in players){
			AudioSource audio = pl.Key;
			float time = pl.Value;

			// A source is reused when its pitch already matches, its busy-until time has passed or
			// it is disabled. PlayOneShot lets a source with matching pitch layer several clips at
			// once.
			if(pitch ==audio.pitch || Time.time>=time || audio.enabled == false){
				audio.pitch = pitch;
				audio.enabled = true;
				audio.PlayOneShot(clip,volume*multiplier);



				// Busy-until is the end of this clip at the given pitch: a 2 s clip at pitch 2
				// frees the source 1 s from now. The stored time only ever moves later.
				float nexttime = Time.time + clip.length /pitch;
				if(nexttime>time)
					players[audio]= nexttime;
				return audio;
			}
		}
		return null;
	}

}
