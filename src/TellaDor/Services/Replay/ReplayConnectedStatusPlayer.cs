/*
 * Shows or hides this object from a recorded int. The first value played is remembered, and the
 * object is active only while the current frame's value differs from it.
 */
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayConnectedStatusPlayer : ReplayBasePlayer<ReplayIntData>
    {
        public override void InitPlayer()
        {
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
        }

        private bool _first = true;
        private int _firstValue = 0;
        public override void Play(int index)
        {
            var connectedStatus = RecordData.Get(index);

            // Never reset, so after a rewind the reference is still the first value this player
            // ever saw, not necessarily that of frame 0.
            if (_first)
            {
                _firstValue = connectedStatus.Value;
                _first = false;
            }
                

            gameObject.SetActive(connectedStatus.Value != _firstValue);
        }
    }
}
