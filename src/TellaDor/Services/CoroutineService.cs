/*
 * Empty MonoBehaviour whose inherited StartCoroutine satisfies ICoroutineService.
 */
using UnityEngine;

namespace TellaDor.Services
{
    public class CoroutineService : MonoBehaviour, ICoroutineService
    {
    }
}
