/*
 * Calls in a timed barrage: it takes the horizontal heading from the board toward the player,
 * turns it 45 to 90 degrees to a random side, then launches waves of weapon copies that step along
 * that heading, slices copies per wave. Stage listeners get ArtilleryStarted at once and
 * ArtilleryEnded after the last wave plus 2.5 seconds.
 */
using System;
using UnityEngine;

public class Artillery : AttackScript
{
    public int Bombers;
    public float delay = 0.25f, startDelay = 0f;
    public int slices = 2;

    public KAudioClip CallSound;

    public override void Do(Transform transformTarget, Vector3 target)
    {
        var targets = Chapter.Current.Enemies.FindAll(e => e && !e.dead);
        Extender.Shuffle(targets);

        Vector3 dir = Player.Instance.transform.position - Board.Current.transform.position;
        dir.y = 0;
        dir = Board.Current.transform.InverseTransformVector(dir);
        dir.Normalize();

        Vector3 direction = Quaternion.Euler(0f, UnityEngine.Random.Range(45f, 90f) * Extender.RandomSign(), 0f) * dir;

        Vector3 vertDir = direction;

        vertDir.x = -direction.z;
        vertDir.z = direction.x;

        Vector3 offset = 2 * -direction;

        Vector3 startPos = direction * -2;

        lastShoot = Time.time;

        CallSound.Play();

        Stage.Current.BroadcastMessage("ArtilleryStarted", SendMessageOptions.DontRequireReceiver);

        // With Bombers 6, slices 2, delay 0.25 and startDelay 0 there are 3 waves, at 0, 0.25 and
        // 0.5 s, and the end message comes at 3.0 s.
        Stage.Current.DelayAction(delay * (Bombers / slices - 1) + 2.5f + startDelay, () =>
        {
            Stage.Current.BroadcastMessage("ArtilleryEnded", SendMessageOptions.DontRequireReceiver);
        });

        float bos = Bombers / slices;

        for (int i = 0; i < Bombers / slices; i++)
        {
            // i goes in as an argument so each callback keeps its own wave index, because a
            // captured for-loop variable is shared by all iterations.
            this.DelayAction(delay * i + startDelay, (index) =>
            {
                for (int l = 0; l < slices; l++)
                {
                    int j = index;
                    Vector3 pos = startPos + (j + 1) / bos * 4f * direction;

                    pos += vertDir * (l * 2 - 1) * UnityEngine.Random.Range(0.1f, 0.2f);

                    pos = Board.Current.transform.TransformPoint(pos);

                    Vector3 v = pos;
                    v.y = Player.Instance.transform.position.y;
                    v += offset;

                    Weapon g = Instantiate(weapon, v, Quaternion.LookRotation(pos - v));
                    g.GetComponent<Rigidbody>().velocity = g.transform.forward * 12;
                }
            }, i);
        }
    }
}
