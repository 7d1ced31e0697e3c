/*
 * Defines the calls a replay player receives: setup, loading its recorded block, then playback
 * control by frame index.
 */
using System.IO;

namespace TellaDor.Services.Replay
{
    public interface IReplayPlayer
    {
        void InitPlayer();
        void LoadData(BinaryReader reader, int lastIndex);
        void Play(int index);
        void RewindTo(int index);
        void Pause();
        void Unpause();
        void FinishInitialization();
    }
}
