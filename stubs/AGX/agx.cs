// Stand-in for AGX Dynamics' native namespaces agx, agxSDK and agxPowerLine: the types the project uses, keeping their state.
using System.Collections.Generic;

namespace agx
{
    public class RealVector : List<double>
    {
    }

    public class Vec3
    {
        public Vec3(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public static Vec3 Z_AXIS() { return new Vec3(0, 0, 1); }
    }

    /// <summary>The rotation that turns one direction into another.</summary>
    public class Quat
    {
        public Quat(Vec3 from, Vec3 to) { From = from; To = to; }

        public Vec3 From { get; private set; }
        public Vec3 To { get; private set; }
    }

    public class Frame
    {
        public Quat LocalRotate { get; private set; }

        public void setLocalRotate(Quat rotation) { LocalRotate = rotation; }
    }

    public class RigidBody
    {
    }

    public class RangeReal
    {
        public RangeReal(double lower, double upper) { Lower = lower; Upper = upper; }

        public double Lower { get; private set; }
        public double Upper { get; private set; }
    }

    public class Motor1D
    {
        private bool _enable;
        private double _speed;
        private RangeReal _forceRange = new RangeReal(double.NegativeInfinity, double.PositiveInfinity);

        public void setEnable(bool enable) { _enable = enable; }
        public bool getEnable() { return _enable; }
        public void setSpeed(double speed) { _speed = speed; }
        public double getSpeed() { return _speed; }
        public void setForceRange(RangeReal range) { _forceRange = range; }
        public RangeReal getForceRange() { return _forceRange; }
    }
}

namespace agxSDK
{
    public class Assembly
    {
    }

    public class Simulation
    {
        private double _timeStep = UnityEngine.Time.fixedDeltaTime;

        /// <summary>What has been added to the simulation and not removed, in order.</summary>
        public List<object> Contents { get; } = new List<object>();

        public double getTimeStep() { return _timeStep; }
        public void setTimeStep(double timeStep) { _timeStep = timeStep; }
        public void add(agx.Constraint constraint) { Contents.Add(constraint); }
        public void add(Assembly assembly) { Contents.Add(assembly); }
        public void remove(Assembly assembly) { Contents.Remove(assembly); }
    }
}

namespace agxPowerLine
{
    /// <summary>A piece of a power line; connections are kept both ways.</summary>
    public class Unit
    {
        private readonly List<Unit> _connections = new List<Unit>();

        public IReadOnlyList<Unit> Connections { get { return _connections; } }

        public bool connect(Unit other)
        {
            _connections.Add(other);
            other._connections.Add(this);
            return true;
        }

        public bool disconnect(Unit other)
        {
            other._connections.Remove(this);
            return _connections.Remove(other);
        }

        public void disconnectAll()
        {
            foreach (var other in _connections.ToArray()) disconnect(other);
        }
    }

    public class RotationalDimension
    {
        private readonly agx.RigidBody _body = new agx.RigidBody();

        public agx.RigidBody getOrReserveBody() { return _body; }
        public agx.Vec3 getWorldDirection() { return agx.Vec3.Z_AXIS(); }
    }

    public class Shaft : Unit
    {
        private readonly RotationalDimension _dimension = new RotationalDimension();

        public RotationalDimension getRotationalDimension() { return _dimension; }
    }

    /// <summary>Drives a hinge from the power line.</summary>
    public class RotationalActuator : Unit
    {
        public RotationalActuator(agx.Hinge hinge) { Hinge = hinge; }

        public agx.Hinge Hinge { get; private set; }
    }

    public class PowerLine : agxSDK.Assembly
    {
        public List<Unit> Units { get; } = new List<Unit>();

        public bool add(Unit unit) { Units.Add(unit); return true; }
        public bool remove(Unit unit) { return Units.Remove(unit); }
    }
}

namespace agxModel
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}

namespace agxPowerLine.Motors
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}
