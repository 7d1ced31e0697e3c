/*
 * Scenery setting that holds a single Unity position vector, unusedAssetsPosition.
 */
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    public class BasicScenerySetting
    {
        public Vector3 unusedAssetsPosition;
    }
}
