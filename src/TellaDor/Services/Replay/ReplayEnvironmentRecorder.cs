/*
 * Records environment configurations as they change. WriteDefaultData queues the current
 * configuration, and each OnEnvConfiguration event queues another. HasToRecord is true while the
 * queue is non-empty, and each DoRecord writes the oldest entry. Several changes in one tick
 * therefore go out one per recording tick, in arrival order.
 */
using System.Collections.Generic;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.Replay.DataTypes;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayEnvironmentRecorder : ReplayBaseRecorder
    {
        [Inject] private IEnvironmentService environmentService;
        private Queue<ReplayEnvironmentData> presetsToSave = new Queue<ReplayEnvironmentData>();
        private ReplayEnvironmentData data;

        public override RecorderID ID => RecorderID.ENVIRONMENT;

        protected override void WriteDefaultData()
        {
            // Nothing is written to the header; the starting configuration becomes the first
            // queued record instead.
            data = new ReplayEnvironmentData(environmentService.EnvironmentConfig);
            presetsToSave.Enqueue(data);
        }

        protected override void Init()
        {
            environmentService.OnEnvConfiguration += OnEnvironmentConfiguration;
        }


        protected override void Dispose()
        {
            environmentService.OnEnvConfiguration -= OnEnvironmentConfiguration;
        }

        protected override void DoRecord()
        {
            presetsToSave.Dequeue().Write(Writer);
        }

        protected override bool HasToRecord()
        {
            return presetsToSave.Count > 0;
        }

        public override bool ShouldAddRecorder()
        {
            // Not added when the injected service is a DebugEnvironmentService.
            return ObjectUtil.IsNotNull(GetComponent<ReplayServicesDescriptor>()) &&
                   !(environmentService is DebugEnvironmentService);
        }

        private void OnEnvironmentConfiguration(IEnvironmentConfiguration environmentConfiguration)
        {
            ReplayEnvironmentData replayEnvironmentData = new ReplayEnvironmentData(environmentConfiguration);
            presetsToSave.Enqueue(replayEnvironmentData);
            data = replayEnvironmentData;
        }
    }
}
