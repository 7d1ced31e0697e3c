using System;
using System.Collections.Generic;
using AGXUnity;

namespace VehicleDynamics.AGX
{
    /// <summary>An AGX vehicle's wheels by axle: each wheel's steering and rotation joints.</summary>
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
