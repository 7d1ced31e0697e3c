using System.Collections;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>Runs coroutines for code that is not a MonoBehaviour.</summary>
    public interface ICoroutineService
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
