/*
 * Keeps all cover points in a shared static list, each marked taken or free; OnDestroy frees the
 * point and removes it from the list.
 */
using System.Collections.Generic;
using UnityEngine;


public class Cover : MonoBehaviour {
    public static List<Cover> Covers = new List<Cover>();
    public float Radius;
    public bool Taken;

    public void Awake()
    {
        Covers.Add(this);
        Taken = false;
    }

    public void Take()
    {
        this.Taken = true;
    }

    public void Leave()
    {
        this.Taken = false;
    }

    public void OnDestroy()
    {
        this.Leave();
        Covers.Remove(this);
    }
}
