/*
 * Stores replay samples by frame index and turns them into a dense per-frame timeline. Add records
 * samples, FinishTimeline fills every index from zero to the end, and Get reads that timeline. Get
 * therefore needs FinishTimeline to have run with at least one sample; on an empty timeline it
 * indexes -1 and throws. TryGet and GetNextValid look only at the recorded samples.
 */
using System.Collections.Generic;
using System.Linq;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDataCollection<T> where T : ReplayBaseData, new()
    {
        private readonly SortedDictionary<int, T> _recorded = new SortedDictionary<int, T>();
        private T[] _timeline = new T[0];

        public void Add(int index, T data)
        {
            // A repeated index replaces the earlier sample.
            _recorded[index] = data;
        }

        public void FinishTimeline(int lastIndex)
        {
            if (_recorded.Count == 0)
            {
                return;
            }
            KeyValuePair<int, T>[] entries = _recorded.ToArray();
            // Example: samples at 2 and 6 with lastIndex 8 give nine slots. Slots 0 and 1 copy the
            // sample at 2, and slots 2 and 6 take their own samples. Slots 3 to 5 interpolate with
            // time 0.25, 0.5 and 0.75 and distance 4. Slots 7 and 8 copy the sample at 6.
            _timeline = new T[System.Math.Max(lastIndex, entries[entries.Length - 1].Key) + 1];
            for (int i = 0; i < _timeline.Length; i++)
            {
                int next = System.Array.FindIndex(entries, entry => entry.Key > i);
                int previous = next < 0 ? entries.Length - 1 : next - 1;
                if (previous < 0)
                {
                    _timeline[i] = entries[0].Value;
                }
                else if (next < 0 || entries[previous].Key == i)
                {
                    _timeline[i] = entries[previous].Value;
                }
                else
                {
                    int distance = entries[next].Key - entries[previous].Key;
                    float time = (i - entries[previous].Key) / (float)distance;
                    _timeline[i] = (T)entries[previous].Value.Interpolate(entries[previous].Value, entries[next].Value, time, distance);
                }
            }
        }

        public bool TryGet(int index, out T data)
        {
            return _recorded.TryGetValue(index, out data);
        }

        /// <summary>
        /// Walks keys in ascending order and returns the first one strictly after index; with none,
        /// nextIndex is -1 and the result is null.
        /// </summary>
        public T GetNextValid(int index, out int nextIndex)
        {
            foreach (KeyValuePair<int, T> recorded in _recorded)
            {
                if (recorded.Key > index)
                {
                    nextIndex = recorded.Key;
                    return recorded.Value;
                }
            }
            nextIndex = -1;
            return null;
        }

        public T Get(int index)
        {
            return _timeline[System.Math.Min(System.Math.Max(index, 0), _timeline.Length - 1)];
        }

        public void Destroy()
        {
            _recorded.Clear();
            _timeline = new T[0];
        }
    }
}
