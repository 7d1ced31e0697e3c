/*
 * Contract for playing back a recorded scene: start at a normalized position, pause, stop or
 * rewind. Replay time is exposed in seconds and as a normalized value, and separately as real
 * simulation time through the Real properties. It also tracks the graphic vehicles in the replay
 * and looks up replay objects by integer id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services
{
    public interface ISceneReplayService : IService, ISceneService
    {
        event ReplayProgress OnReplayProgress;
        bool IsPlaying { get; }
        void StartReplay(float normalizedTime);
        void PauseReplay();
        void StopReplay();
        void RewindToIndex(float timeNormalized);
        float CurrentReplayTime { get; }
        float LastReplayTime { get; }
        float CurrentReplayNormalized { get; }
        float CurrentRealReplayTime { get; }
        float TotalSimuRealTime { get; }
        float CurrentRealReplayNormalized { get; }
        float GetRealTimeCurrentPositionSlider(float timeNormalized);
        List<GameObject> GraphicVehicles { get; set; }
        event System.Action OnGraphicVehicleReplay;
        GameObject GetReplayObjectById(int id);
    }
}
