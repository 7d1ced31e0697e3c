/*
 * Sets the user-level environment variable UserAuthorization to "True", then quits the application
 * and finishes the state.
 */
using DynamicTerrain.Components;
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    /// <summary>
    /// Launch update if exist
    /// </summary>
    [ActionCategory("JALTALOR Update")]
    public class LaunchUpdateAction : FsmStateAction
    {
        public override void OnEnter()
        {
            try
            {
                // EnvironmentVariableTarget.User writes a persistent per-user variable on Windows
                // rather than one limited to this process.
                System.Environment.SetEnvironmentVariable("UserAuthorization", bool.TrueString, System.EnvironmentVariableTarget.User);

            }
            catch
            {
                // A failure is only logged; the quit below runs either way.
                Debug.Log("Error: Environment.SetEnvironmentVariable(UserAuthorization, bool.TrueString, EnvironmentVariableTarget.User);");
            }

            Application.Quit();
            Finish();
        }
    }
}
