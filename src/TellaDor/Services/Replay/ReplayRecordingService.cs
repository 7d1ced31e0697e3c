/*
 * Records every object registered for replay during fixed updates and writes them into one replay
 * file when the scene finalizes. InitializeInScene attaches the recorders each object qualifies
 * for, and FixedUpdate lets each recorder capture the current step at its rate. FinalizeInScene
 * destroys the recorders so they flush, then writes a header, each object's GUID, instance number
 * and recorder streams, and an end marker. ReplayPlayerController reads the per-object part back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TellaDor.Services.Registry;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace TellaDor.Services.Replay
{
    /// <summary>Records the session in the simulation seat and writes the replay file that ReplaySceneService plays.</summary>
    public class ReplayRecordingService : MonoBehaviour, ISceneService
    {
        // Each recorder that has a player (the excavator loader's has none: a file holding its block could not be read)
        private static readonly Type[] RecorderTypes =
        {
            typeof(ReplayMultipleTransformsRecorder), typeof(ReplayDolliesRecorder), typeof(ReplayDumperRecorder), typeof(ReplayCameraPivotRecorder), typeof(ReplayDumperBucketRotationRecorder), typeof(ReplayDumperLoadRecorder), typeof(ReplayMultiplePlatesRecorder), typeof(ReplayMultipleWheelsPivotRecorder), typeof(ReplayOptionalCargoRecorder), typeof(ReplayOffsetTextureRecorder), typeof(ReplayCircuitLineRecorder), typeof(ReplayEnvironmentRecorder), typeof(ReplayCyclistAnimationRecorder), typeof(ReplayUserVehicleRotaryLightsRecorder), typeof(ReplayParticleShapeSystemRecorder), typeof(ReplayNetSpawnedParticlesRecorder), typeof(ReplayConnectedStatusRecorder), typeof(ReplayDeformableTerrainRecorder), typeof(ReplayDeformableTerrainAGXRecorder), typeof(ReplayDeformableTerrainParticlesnRecorder)
        };
        /// <summary>
        /// Reflection finds the static generic AddRecorder that takes three parameters, so one loop
        /// can call it for every recorder type.
        /// </summary>
        private static readonly MethodInfo AddRecorder = typeof(ReplayBaseRecorder).GetMethods()
            .First(method => method.Name == "AddRecorder" && method.GetParameters().Length == 3);

        [Inject] private DiContainer _container;
        [Inject] private ReplayFileManager _replayFile;

        /// <summary>
        /// A list of pairs keeps objects in discovery order, which is also the order they are
        /// written.
        /// </summary>
        private readonly List<KeyValuePair<RegistrableIdentity, List<ReplayBaseRecorder>>> _recorded =
            new List<KeyValuePair<RegistrableIdentity, List<ReplayBaseRecorder>>>();
        private bool _recording;
        /// <summary>
        /// Counts fixed steps since recording began and serves as the frame index passed to
        /// recorders.
        /// </summary>
        private int _index;

        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            if (!_replayFile.HasFile)
            {
                return;
            }
            foreach (RegistrableIdentity identity in FindObjectsOfType<RegistrableIdentity>().Where(i => i.IsRegistredOnType(RegistryType.Replay)))
            {
                List<ReplayBaseRecorder> recorders = new List<ReplayBaseRecorder>();
                foreach (Type recorderType in RecorderTypes)
                {
                    // The third slot receives the out parameter and is read back from the array
                    // after Invoke.
                    object[] arguments = { identity.gameObject, _container, null };
                    if ((bool)AddRecorder.MakeGenericMethod(recorderType).Invoke(null, arguments))
                    {
                        recorders.Add((ReplayBaseRecorder)arguments[2]);
                    }
                }
                // Objects with no recorder are left out of the file.
                if (recorders.Count > 0)
                {
                    _recorded.Add(new KeyValuePair<RegistrableIdentity, List<ReplayBaseRecorder>>(identity, recorders));
                }
            }
            _recording = true;
        }

        private void FixedUpdate()
        {
            if (!_recording)
            {
                return;
            }
            foreach (ReplayBaseRecorder recorder in _recorded.SelectMany(entry => entry.Value))
            {
                // Rate must be at least 1 because it is a divisor; with Rate 5 a recorder captures
                // steps 0, 5, 10 and so on. The null check skips recorders Unity has destroyed.
                if (recorder != null && _index % recorder.Rate == 0)
                {
                    recorder.Record(_index);
                }
            }
            _index++;
        }

        public void OnExerciseEndInScene()
        {
        }

        public void FinalizeInScene()
        {
            if (!_recording)
            {
                return;
            }
            _recording = false;
            using (BinaryWriter writer = _replayFile.CreateFile(ReplayVersion.v0, new SessionInfo { RecordedAt = DateTime.Now }))
            {
                writer.Write(Time.fixedDeltaTime);
                // Writes the last step index: after 100 fixed steps the file gets 99, and with
                // none it gets 0.
                writer.Write(Math.Max(_index - 1, 0));
                foreach (KeyValuePair<RegistrableIdentity, List<ReplayBaseRecorder>> entry in _recorded)
                {
                    writer.Write(entry.Key.Guid);
                    writer.Write(entry.Key.InstanceID);
                    writer.Write(entry.Value.Count);
                    foreach (ReplayBaseRecorder recorder in entry.Value)
                    {
                        Object.DestroyImmediate(recorder); // it writes its last frame and closes its stream
                        // The bytes go out with no length prefix, and the Int32 -1 after them
                        // closes the block.
                        writer.Write(recorder.RecordStream.ToArray());
                        writer.Write(-1);
                    }
                }
                // BinaryWriter writes the string with a length prefix.
                writer.Write("@EF");
            }
            _recorded.Clear();
        }
    }
}
