/*
 * Serializable pair of current security and efficiency point totals, filled by the constructor and
 * printed by ToString.
 */
using System;

namespace TellaDor.Services.Infraction
{
    [Serializable]
    public class InfractionPointsData
    {
        private int currentSecurityPoints;

        private int currentEfficiencyPoints;

        /// <summary>
        /// Leaves both totals at 0.
        /// </summary>
        public InfractionPointsData()
        {
        }

        public InfractionPointsData(int currentSecurityPoints, int currentEfficiencyPoints)
        {
            this.currentSecurityPoints = currentSecurityPoints;
            this.currentEfficiencyPoints = currentEfficiencyPoints;
        }

        public override string ToString()
        {
            return $"currentSecurityPoints: {currentSecurityPoints}, CurrentEfficiencyPoints: {currentEfficiencyPoints}";
        }

        public int CurrentSecurityPoints { 
            get { return currentSecurityPoints; }
        }
        
        /// <summary>
        /// Efficiency points can be reassigned after construction, while security points stay fixed
        /// once the object is built.
        /// </summary>
        public int CurrentEfficiencyPoints { 
            get { return currentEfficiencyPoints; }
            set { currentEfficiencyPoints = value; }
        }
    }
}
