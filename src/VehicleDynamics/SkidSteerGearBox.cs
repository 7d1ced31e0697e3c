/*
 * Eases an AGX Gear toward a target ratio chosen from rabbit or turtle mode and the isTurning
 * flag. Initialize creates the gear, finds the rabbit/turtle component and sets init, so Update
 * does nothing until it has run. Each frame then moves the ratio one step closer to the target.
 */
using agxDriveTrain;
using UnityEngine;
using VehicleDynamics.Common.Interfaces;
using VehicleDynamics.ComponentBasedModel;


namespace VehicleDynamics {
    public class SkidSteerGearBox : BaseVehicleComponent {
        [HideInInspector]
        public Gear AGXgear;

        public bool isTurning;
        [SerializeField] float hareGearRatio;
        [SerializeField] float hareTurnGearRatio;

        [SerializeField] float turtleGearRatio;
        [SerializeField] float turtleTurnGearRatio;
        /// <summary>
        /// These serialized values are replaced every frame, so they do not act as settings.
        /// </summary>
        [SerializeField] float desiredGearRatio;
        [SerializeField] float currentGearRatio;
        [SerializeField] float currentTurnGearRatio;

        [SerializeField] float gearChangeSpeed;
        IRabbitTurtleComponent _rabbitTurtleComponent;
        bool init;
        public virtual void Initialize() {
            AGXgear = new Gear();
            _rabbitTurtleComponent = GetComponent<IRabbitTurtleComponent>();
            SetGearRatio();
            init = true;
        }

        void Update() {
            if (!init) {
                return;
            }
            SetGearRatio();
        }

        float GetDesiredGearRatio() {
            float tmpDesiredGearRatio = 0;
            if (!_rabbitTurtleComponent.IsRabbitModeActive) {
                tmpDesiredGearRatio = turtleGearRatio;
                // As a side effect, this also stores the turn ratio for the active mode.
                currentTurnGearRatio = turtleTurnGearRatio;
            } else {
                tmpDesiredGearRatio = hareGearRatio;
                currentTurnGearRatio = hareTurnGearRatio;
            }
            if (isTurning) {
                return currentTurnGearRatio;
            } else {
                return tmpDesiredGearRatio;
            }
        }

        void SetGearRatio() {
            desiredGearRatio = GetDesiredGearRatio();
            currentGearRatio = (float)AGXgear.getGearRatio();
            if (currentGearRatio == desiredGearRatio) {
                return;
            }
            // Gaps above 0.01 are eased, e.g. 4 moving toward 8 with deltaTime 0.02 and
            // gearChangeSpeed 5 gives 4.4; smaller gaps snap to the target.
            float newGearRatio = Mathf.Abs(currentGearRatio - desiredGearRatio) > 0.01f ? Mathf.Lerp(currentGearRatio, desiredGearRatio, Time.deltaTime * gearChangeSpeed) : desiredGearRatio;
            AGXgear.setGearRatio(newGearRatio);
        }
    }
}
