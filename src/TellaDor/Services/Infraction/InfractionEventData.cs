/*
 * Describes one raised infraction: its id, category, count, locution key, time and points, all set
 * through the full constructor and printed by ToString. Only Points can change after construction;
 * the other values are read-only through their properties.
 */
using System;

namespace TellaDor.Services.Infraction
{
    [Serializable]
    public class InfractionEventData
    {
        private InfractionId id;

        private Category category;

        private int count;

        private string locutionkey;

        private float time;

        private int points;

        /// <summary>
        /// Leaves every numeric field at zero, the enums at their defaults and the locution key
        /// null.
        /// </summary>
        public InfractionEventData()
        {
        }

        public InfractionEventData(InfractionId id, Category category, int count, string locutionKey, float time, int points)
        {
            this.id = id;
            this.category = category;
            this.count = count;
            this.locutionkey = locutionKey;
            this.time = time;
            this.points = points;
        }

        public override string ToString()
        {
            return $"InfractionId: {this.id}, Category: {this.category}, Count: {this.count}, LocutionKey: {this.locutionkey}, Time: {this.time}, InfractionPoints: {this.points}";
        }
        
        public InfractionId Id
        {
            get { return id;}
        }
        
        public Category Category { 
            get { return category; }
        }
        
        public int Count { 
            get { return count; }
        }
        
        public string LocutionKey { 
            get { return locutionkey; }
        }
        
        public float Time { 
            get { return time; }
        }
        
        /// <summary>
        /// The only setter, so points can be changed after the event has been built while the other
        /// values stay fixed.
        /// </summary>
        public int Points {
            get { return points; }
            set { points = value; }
        }
    }
}
