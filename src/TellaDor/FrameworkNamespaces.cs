// Namespaces that SimuMineProductInstaller, LaunchUpdateAction, the terrain services, AGXWheelSync, BucketBase and
// ExcavatorDriveTrainWheels import and whose types are not part of this program: each holds one empty marker so that the imports resolve.
namespace TellaDor.Analysis { internal static class NamespaceMarker { } }
namespace TellaDor.Penalties { internal static class NamespaceMarker { } }
namespace TellaDor.Tasks.CustomEvents { internal static class NamespaceMarker { } }
namespace TellaDor.Tasks.Scoring { internal static class NamespaceMarker { } }
namespace TellaDor.DynamicObjects { internal static class NamespaceMarker { } }
namespace TellaDor.Services.Deformation.Operations { internal static class NamespaceMarker { } }
namespace TellaDor.Services.Orchestrator.Plugins.ObjectsCreationPlugin { internal static class NamespaceMarker { } }
namespace NetworkingServer.Network { internal static class NamespaceMarker { } }
namespace TellaDor.GUI.Messages { internal static class NamespaceMarker { } }
namespace TellaDor.Services.Telemetry.ExerciseDatabase { internal static class NamespaceMarker { } }
namespace TellaDor.Exercises { internal static class NamespaceMarker { } }
namespace TellaDor.Utils { internal static class NamespaceMarker { } }
namespace TellaDor.Common { internal static class NamespaceMarker { } }
namespace TellaDor.Customizations.ApiMessages._2016_1 { internal static class NamespaceMarker { } }
namespace VehicleDynamics.Input { internal static class NamespaceMarker { } }
namespace Assets.Tractor.Scripts { internal static class NamespaceMarker { } }
namespace Tracked_Excavator.Utilities { internal static class NamespaceMarker { } }
