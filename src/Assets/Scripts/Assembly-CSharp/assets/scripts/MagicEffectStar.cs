/*
 * Gives the local caster the Laser weapon and schedules a restore after time seconds. It then
 * starts looping music through the given mixer snapshot. The music keeps playing while the Laser
 * is the first weapon; then its volume fades to zero over 0.5 seconds and its object is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MagicEffectStar : MagicEffect
{
	public KAudioClip musicFest;

	public AudioMixerSnapshot snap;

	public float time = 5f;

	public static IEnumerator musicChanger(KAudioClip clip, AudioMixerSnapshot snap)
	{
		AudioSource audio = clip.PlayNew();
		audio.gameObject.AddComponent<SetAudioSnap>().snap = snap;
		audio.loop = true;
		while (Player.Instance.firstConfig.ID == WeaponID.Laser)
		{
			yield return null;
		}
		iTween.AudioTo(audio.gameObject, 0f, audio.pitch, 0.5f);
		Object.Destroy(audio.gameObject, 0.5f);
	}

	public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		ShowEvent(user, null, Target.None);
		if (user == Player.Instance)
		{
			user.RestoreWeapon(time);
			user.EquipWeapon(WeaponID.Laser, true);
			Player.Instance.StartCoroutine(musicChanger(musicFest, snap));
		}
	}
}
