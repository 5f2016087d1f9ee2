using System;
using UnityEngine;

public partial class NetworkInterpolatedTransform
{
    private State[] m_BufferedState;
    private Vector3 lastPosition;
    private Quaternion lastRotation;

    // A received transform sample; sorting puts the newest first.
    public struct State : IComparable<State>
    {
        public double timestamp;
        public Vector3 pos;
        public Quaternion rot;

        public int CompareTo(State other)
        {
            return other.timestamp.CompareTo(timestamp);
        }
    }
}
