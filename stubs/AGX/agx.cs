// Stand-in for AGX Dynamics' native namespaces agx, agxSDK and agxPowerLine: the types the project uses, keeping their state.
using System.Collections.Generic;
using System.Linq;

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
        public double x { get { return X; } }
        public double y { get { return Y; } }
        public double z { get { return Z; } }

        public static Vec3 Z_AXIS() { return new Vec3(0, 0, 1); }
    }

    /// <summary>A vertex of a terrain's height grid.</summary>
    public struct Vec2i
    {
        public Vec2i(long x, long y) { this.x = x; this.y = y; }

        public long x { get; }
        public long y { get; }
    }

    /// <summary>An element of a terrain's voxel grid.</summary>
    public struct Vec3i
    {
        public Vec3i(long x, long y, long z) { this.x = x; this.y = y; this.z = z; }

        public long x { get; }
        public long y { get; }
        public long z { get; }
    }

    public class Vec3iVector : List<Vec3i> { }

    public class Quat
    {
        public Quat(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }

        /// <summary>The shortest rotation that turns one direction into another.</summary>
        public Quat(Vec3 from, Vec3 to)
        {
            double w = 1 + from.X * to.X + from.Y * to.Y + from.Z * to.Z;
            double x = from.Y * to.Z - from.Z * to.Y, y = from.Z * to.X - from.X * to.Z, z = from.X * to.Y - from.Y * to.X;
            double n = System.Math.Sqrt(x * x + y * y + z * z + w * w);
            X = x / n; Y = y / n; Z = z / n; W = w / n;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public double W { get; private set; }
    }

    /// <summary>A rotation and a translation.</summary>
    public class AffineMatrix4x4
    {
        public AffineMatrix4x4(Quat rotate, Vec3 translate) { Rotate = rotate; Translate = translate; }

        public Quat Rotate { get; private set; }
        public Vec3 Translate { get; private set; }
    }

    public class Frame
    {
        public Quat LocalRotate { get; private set; }

        public void setLocalRotate(Quat rotation) { LocalRotate = rotation; }
    }

    /// <summary>A body: it keeps what is set on it; moveTo records the kinematic target it is given.</summary>
    public class RigidBody
    {
        public enum MotionControl { STATIC = 1, KINEMATICS = 2, DYNAMICS = 3 }

        private MotionControl _motionControl = MotionControl.DYNAMICS;
        private readonly Frame _cmFrame = new Frame();

        public Vec3 Position { get; private set; } = new Vec3(0, 0, 0);
        public Quat Rotation { get; private set; } = new Quat(0, 0, 0, 1);
        public Vec3 CmPosition { get; private set; }
        public double Mass { get; set; }
        public uint MassPropertiesUpdates { get; private set; }
        public (Vec3 position, Quat rotation, double time) MoveTarget { get; private set; }

        public void setPosition(Vec3 position) { Position = position; }
        public void setRotation(Quat rotation) { Rotation = rotation; }
        /// <summary>
        /// Only records the target, and Position is left unchanged. AGX's moveTo instead sets the
        /// body's velocities so that it reaches the pose in the given time.
        /// </summary>
        public void moveTo(Vec3 position, Quat rotation, double time) { MoveTarget = (position, rotation, time); }
        public void setMotionControl(MotionControl motionControl) { _motionControl = motionControl; }
        public MotionControl getMotionControl() { return _motionControl; }
        public Frame getCmFrame() { return _cmFrame; }
        public void setCmPosition(Vec3 position) { CmPosition = position; }
        /// <summary>
        /// Only records the mask, whereas AGX recomputes the mass properties the mask names.
        /// </summary>
        public void updateMassProperties(uint mask) { MassPropertiesUpdates = mask; }
    }

    /// <summary>A unique id.</summary>
    public class Uuid
    {
        private readonly System.Guid _id = System.Guid.NewGuid();

        public bool EqualWith(Uuid other) { return other != null && other._id == _id; }
        public string str() { return _id.ToString(); }
    }

    public class ParticlePtr
    {
        public ParticlePtr(uint id) { Id = id; }

        public uint Id { get; private set; }
        public Vec3 Position { get; private set; }

        public void setPosition(Vec3 position) { Position = position; }
    }

    /// <summary>Particles by id, numbered from 0 as they are created.</summary>
    public class ParticleSystem
    {
        private uint _nextId;
        private readonly Dictionary<uint, ParticlePtr> _alive = new Dictionary<uint, ParticlePtr>();

        public List<ParticlePtr> Removed { get; } = new List<ParticlePtr>();

        internal ParticlePtr Create()
        {
            var particle = new ParticlePtr(_nextId++);
            _alive[particle.Id] = particle;
            return particle;
        }

        public bool IsAlive(ParticlePtr particle) { return _alive.ContainsKey(particle.Id); }
        internal IEnumerable<ParticlePtr> Alive { get { return _alive.Values.ToList(); } }
        public ParticlePtr getParticle(uint id) { ParticlePtr particle; return _alive.TryGetValue(id, out particle) ? particle : null; }

        public bool removeParticle(ParticlePtr particle)
        {
            if (particle == null || !_alive.Remove(particle.Id)) return false;
            Removed.Add(particle);
            return true;
        }
    }

    public class GranularBodySystem : ParticleSystem
    {
    }

    /// <summary>A particle touching a geometry; the id it reports can be rewritten by whoever reads it.</summary>
    public class ParticleGeometryContactPtr
    {
        private readonly uint _geometry;
        private readonly Vec3 _point;
        private uint _particleId;

        public ParticleGeometryContactPtr(uint geometry, ParticlePtr particle, Vec3 point)
        {
            _geometry = geometry;
            Particle = particle;
            _particleId = particle.Id;
            _point = point;
        }

        public ParticlePtr Particle { get; private set; }

        public uint getGeometry() { return _geometry; }
        public uint getParticleId() { return _particleId; }
        public void setParticleId(uint id) { _particleId = id; }
        public Vec3 point() { return _point; }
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
        private readonly agxCollide.Space _space = new agxCollide.Space();

        public agxCollide.Space getSpace() { return _space; }

        /// <summary>What has been added to the simulation and not removed, in order.</summary>
        public List<object> Contents { get; } = new List<object>();

        public double getTimeStep() { return _timeStep; }
        public void setTimeStep(double timeStep) { _timeStep = timeStep; }
        public void add(agx.Constraint constraint) { Contents.Add(constraint); }
        public bool remove(agx.Constraint constraint) { return Contents.Remove(constraint); }
        public void add(Assembly assembly) { Contents.Add(assembly); }
        public void add(agxCollide.Geometry geometry) { Contents.Add(geometry); }
        public void remove(Assembly assembly) { Contents.Remove(assembly); }
        public bool remove(agxCollide.Geometry geometry) { return Contents.Remove(geometry); }

        /// <summary>Writes what the simulation holds, one line a part, to the path it is given; false if it cannot.</summary>
        public bool write(string path)
        {
            try
            {
                // Writes only the type names of added objects, one per line, whereas AGX
                // serializes the whole simulation to a file that can be read back.
                System.IO.File.WriteAllLines(path, Contents.ConvertAll(c => c.GetType().FullName));
                return true;
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    /// <summary>Receives the contacts of the geometries it listens to; what it returns decides whether a contact is kept.</summary>
    public class ContactEventListener
    {
        /// <summary>KEEP_CONTACT keeps it; REMOVE_CONTACT removes it.</summary>
        public enum KeepContactPolicy { KEEP_CONTACT, REMOVE_CONTACT, REMOVE_CONTACT_IMMEDIATELY }

        public virtual KeepContactPolicy impact(double time, agxCollide.GeometryContact contact) { return KeepContactPolicy.KEEP_CONTACT; }
        public virtual KeepContactPolicy contact(double time, agxCollide.GeometryContact contact) { return KeepContactPolicy.KEEP_CONTACT; }
        public virtual void separation(double time, agxCollide.GeometryPair pair) { }
    }
}

namespace agxCollide
{
    public class Geometry
    {
        private static uint _nextId;
        private readonly agx.Uuid _uuid = new agx.Uuid();

        public uint Id { get; } = _nextId++;
        public string Name { get; set; } = "";
        public agx.AffineMatrix4x4 LocalTransform { get; private set; }

        public agx.Uuid getUuid() { return _uuid; }
        public string getName() { return Name; }

        public void setLocalTransform(agx.AffineMatrix4x4 transform) { LocalTransform = transform; }
        // The solver's positions are not computed here
        public agx.Vec3 getPosition() { return new agx.Vec3(0, 0, 0); }
        /// <summary>
        /// Also the origin, even after setLocalTransform, whereas AGX returns the local transform's
        /// translation.
        /// </summary>
        public agx.Vec3 getLocalPosition() { return new agx.Vec3(0, 0, 0); }
    }

    /// <summary>A contact between two geometries, with the bodies they belong to (null for a static one).</summary>
    public class GeometryContact
    {
        private readonly agx.RigidBody[] _bodies;

        public GeometryContact(agx.RigidBody bodyA, agx.RigidBody bodyB) { _bodies = new[] { bodyA, bodyB }; }

        public agx.RigidBody rigidBody(uint index) { return _bodies[index]; }
    }

    public class GeometryPair
    {
    }

    public class ParticleGeometryContactVector : List<agx.ParticleGeometryContactPtr>
    {
    }

    /// <summary>The collision space: the host sets which particles touch which geometries; a removed particle's contacts end at the next step.</summary>
    public class Space
    {
        private readonly Dictionary<uint, Geometry> _geometries = new Dictionary<uint, Geometry>();
        private readonly ParticleGeometryContactVector _contacts = new ParticleGeometryContactVector();

        public agx.ParticleGeometryContactPtr AddContact(Geometry geometry, agx.ParticlePtr particle, agx.Vec3 point)
        {
            _geometries[geometry.Id] = geometry;
            var contact = new agx.ParticleGeometryContactPtr(geometry.Id, particle, point);
            _contacts.Add(contact);
            return contact;
        }

        internal void Step(agx.ParticleSystem particles)
        {
            _contacts.RemoveAll(contact => particles != null && !particles.IsAlive(contact.Particle));
        }

        public ParticleGeometryContactVector getParticleGeometryContacts() { return _contacts; }
        public Geometry getGeometry(uint id) { Geometry geometry; return _geometries.TryGetValue(id, out geometry) ? geometry : null; }
    }
}

namespace agxTerrain
{
    public class SoilSimulationInterface
    {
        private readonly agx.GranularBodySystem _granular = new agx.GranularBodySystem();

        public List<uint> CollisionGroups { get; } = new List<uint>();

        public void addCollisionGroup(uint group) { CollisionGroups.Add(group); }
        public agx.GranularBodySystem getGranularBodySystem() { return _granular; }
        public agx.ParticlePtr createSoilParticle() { return _granular.Create(); }
    }

    public class Shovel
    {
    }

    /// <summary>The soil a shovel holds; the host sets its particles.</summary>
    public class SoilParticleAggregate
    {
        public List<agx.ParticlePtr> InnerBodyParticles { get; } = new List<agx.ParticlePtr>();

        public List<agx.ParticlePtr> getInnerBodyParticles() { return InnerBodyParticles; }
    }

    public class TerrainToolCollection
    {
        private readonly SoilParticleAggregate _aggregate = new SoilParticleAggregate();

        public SoilParticleAggregate getSoilParticleAggregate() { return _aggregate; }
    }

    public class ModifiedVerticesVector : List<agx.Vec2i> { }

    public class TerrainProperties
    {
        public double SoilParticleSizeScaling { get; private set; } = 1;
        public bool CreateParticles { get; private set; } = true;

        public void setSoilParticleSizeScaling(double scaling) { SoilParticleSizeScaling = scaling; }
        public void setCreateParticles(bool enable) { CreateParticles = enable; }
    }

    public class TerrainBulkProperties
    {
        public double DeltaReposeAngle { get; private set; }
        public double Density { get; set; } = 2000;

        public void setDeltaReposeAngle(double angle) { DeltaReposeAngle = angle; }
    }

    public class TerrainMaterial
    {
        private readonly TerrainBulkProperties _bulk = new TerrainBulkProperties();

        public TerrainBulkProperties getBulkProperties() { return _bulk; }
    }

    /// <summary>The terrain's voxel grid: how full each element is (the host sets it) and its compaction.</summary>
    public class TerrainGridControl
    {
        private readonly Terrain _terrain;

        internal TerrainGridControl(Terrain terrain) { _terrain = terrain; }

        public Dictionary<agx.Vec3i, double> Occupancy { get; } = new Dictionary<agx.Vec3i, double>();

        public double getOccupancy(agx.Vec3i element) { double occupancy; return Occupancy.TryGetValue(element, out occupancy) ? occupancy : 0; }
        /// <summary>
        /// Returns the terrain-wide value for every element, whereas AGX keeps compaction per
        /// voxel, changing as tools compact the soil.
        /// </summary>
        public double getCompaction(agx.Vec3i element) { return _terrain.Compaction; }
        public double convertOccupancyToMassKg(double occupancy) { return occupancy * _terrain.getVoxelVolume() * _terrain.getTerrainMaterial().getBulkProperties().Density; }
    }

    public class Terrain
    {
        public enum MassType { SOLID }

        private readonly SoilSimulationInterface _soil = new SoilSimulationInterface();
        private readonly Dictionary<Shovel, TerrainToolCollection> _tools = new Dictionary<Shovel, TerrainToolCollection>();
        private readonly Dictionary<(long, long), double> _heights = new Dictionary<(long, long), double>();
        private readonly Dictionary<(agxCollide.Geometry, MassType), List<agx.Vec3i>> _intersections = new Dictionary<(agxCollide.Geometry, MassType), List<agx.Vec3i>>();
        private readonly TerrainMaterial _material = new TerrainMaterial();
        private ModifiedVerticesVector _pending = new ModifiedVerticesVector();
        private ModifiedVerticesVector _modified = new ModifiedVerticesVector();

        public Terrain() { GridControl = new TerrainGridControl(this); }

        public TerrainGridControl GridControl { get; }
        public double Compaction { get; private set; } = 1;
        /// <summary>The side of a voxel (m).</summary>
        public double ElementSize { get; set; } = 0.5;

        public SoilSimulationInterface getSoilSimulationInterface() { return _soil; }
        public TerrainMaterial getTerrainMaterial() { return _material; }
        public TerrainGridControl getTerrainGridControl() { return GridControl; }
        public void setCompaction(double compaction) { Compaction = compaction; }
        public double getVoxelVolume() { return ElementSize * ElementSize * ElementSize; }

        /// <summary>The host: the solver moved a vertex of the height grid (m); it shows as modified in the next step.</summary>
        public void SetHeight(int i, int j, double height)
        {
            _heights[(i, j)] = height;
            _pending.Add(new agx.Vec2i(i, j));
        }

        public double getHeight(agx.Vec2i vertex) { double height; return _heights.TryGetValue((vertex.x, vertex.y), out height) ? height : 0; }
        /// <summary>The vertices modified in the last step.</summary>
        public ModifiedVerticesVector getModifiedVertices() { return _modified; }

        /// <summary>The step: the vertices the host moved become this step's modified ones.</summary>
        public void Step()
        {
            _modified = _pending;
            _pending = new ModifiedVerticesVector();
        }

        public void ClearHeights() { _heights.Clear(); }

        /// <summary>The host: the grid elements a geometry overlaps, with their mass kind.</summary>
        public void SetIntersectingElements(agxCollide.Geometry geometry, MassType type, params agx.Vec3i[] elements) { _intersections[(geometry, type)] = elements.ToList(); }

        public void getIntersectingActiveGridElements(agxCollide.Geometry geometry, agx.Vec3iVector elements, MassType type)
        {
            List<agx.Vec3i> intersecting;
            if (_intersections.TryGetValue((geometry, type), out intersecting)) elements.AddRange(intersecting.Where(e => GridControl.getOccupancy(e) > 0));
        }

        public void getIntersectingGridElements(agxCollide.Geometry geometry, agx.Vec3iVector elements)
        {
            elements.AddRange(_intersections.Where(pair => pair.Key.Item1 == geometry).SelectMany(pair => pair.Value));
        }

        public void clearAllSoilParticles()
        {
            var granular = _soil.getGranularBodySystem();
            foreach (var particle in granular.Alive) granular.removeParticle(particle);
        }

        public TerrainToolCollection getToolCollection(Shovel shovel)
        {
            TerrainToolCollection tools;
            if (!_tools.TryGetValue(shovel, out tools)) _tools[shovel] = tools = new TerrainToolCollection();
            return tools;
        }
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
        /// <summary>
        /// Always the Z axis, whereas AGX gives the shaft's direction in world coordinates.
        /// </summary>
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

namespace agxUtil
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}

namespace agxData
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}

namespace agxCSharpExtensions
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}

namespace agxPowerLine.Motors
{
    // The project imports this namespace; none of its types are used.
    internal static class NamespaceMarker { }
}
