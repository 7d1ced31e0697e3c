using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    /// <summary>Scenery settings: where objects that leave the scene are put out of sight.</summary>
    public class BasicScenerySetting
    {
        public Vector3 unusedAssetsPosition;
    }
}
