/*
 * Inspector references for a dumper's dump axis and telescopic cylinder, which holds an axis, a
 * link and the piston transforms.
 */
using System;
using UnityEngine;

public class DumperDescriptor : MonoBehaviour
{
    [Serializable]
    public class Piston
    {
        public Transform t;
    }

    [Serializable]
    public class TelescopicCylinder
    {
        public Transform axis;
        public Transform link;
        public Piston[] pistons = new Piston[0];
    }

    public Transform dumpAxis;
    public TelescopicCylinder telescopicCylinder = new TelescopicCylinder();
}
