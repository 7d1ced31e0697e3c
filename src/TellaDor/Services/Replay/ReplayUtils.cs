using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public static class ReplayUtils
    {
        /// <summary>Whether any of the transforms moved since the last call; every one's change flag is reset.</summary>
        /// <summary>Whether the transform moved since the last call; its change flag is reset.</summary>
        public static bool HasMoved(Transform transform)
        {
            bool moved = transform.hasChanged;
            transform.hasChanged = false;
            return moved;
        }

        /// <summary>Destroys the components, but the transforms and the replay players; returns those it left.</summary>
        public static List<Component> DestroyComponents(List<Component> components)
        {
            List<Component> kept = components.Where(component => component is Transform || component is IReplayPlayer).ToList();
            foreach (Component component in components.Except(kept))
            {
                Object.Destroy(component);
            }
            return kept;
        }

        public static bool AnyHasMoved(List<Transform> transforms)
        {
            bool moved = false;
            foreach (Transform transform in transforms)
            {
                moved |= transform.hasChanged;
                transform.hasChanged = false;
            }
            return moved;
        }
    }
}
