/*
 * Serializable wheel layout edited in the Unity inspector: a list of axles, each axle listing its
 * wheels, and each wheel naming its steering constraint and its angular constraint.
 */
using System;
using System.Collections.Generic;
using AGXUnity;

namespace VehicleDynamics.AGX
{
    [Serializable]
    public class WheelsAGX
    {
        [Serializable]
        public class WheelAGXComponents
        {
            public Constraint SteerConstraint;
            public Constraint AngularConstraint;
        }

        [Serializable]
        public class Axle
        {
            public List<WheelAGXComponents> Wheels = new List<WheelAGXComponents>();
        }

        public List<Axle> Axles = new List<Axle>();
    }
}
