using UnityEngine;

namespace Tellador.DynamicObject.Services
{
    /// <summary>Part of the TellaDor dynamic-objects framework that SimuMineProductInstaller binds on its own GameObject; its work is not part of this program.</summary>
    public class AGXDynamicObjectsManager : MonoBehaviour
    {
    }
}
