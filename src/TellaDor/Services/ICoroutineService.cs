/*
 * Lets code that is not a MonoBehaviour start coroutines; CoroutineService implements it.
 */
using System.Collections;
using UnityEngine;

namespace TellaDor.Services
{
    public interface ICoroutineService
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
