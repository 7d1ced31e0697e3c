/*
 * Scriptable asset holding a serialized list of InfractionId values that are named as applicable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace TellaDor.Services.Infraction
{
    public class InfractionFilter : ScriptableObject
    {
        public List<InfractionId> ApplicableInfractions;
    }
}
