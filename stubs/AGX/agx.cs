// Stand-in for AGX Dynamics' native namespaces agx, agxSDK and agxPowerLine: the types the project uses, keeping their state.
using System.Collections.Generic;

namespace agx
{
    public class RealVector : List<double>
    {
    }
}

namespace agxSDK
{
    public class Simulation
    {
        private double _timeStep = UnityEngine.Time.fixedDeltaTime;

        public double getTimeStep() { return _timeStep; }
        public void setTimeStep(double timeStep) { _timeStep = timeStep; }
    }
}

namespace agxPowerLine
{
    public class PowerLine
    {
    }
}

namespace agxPowerLine.Motors
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}
