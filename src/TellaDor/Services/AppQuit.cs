/*
 * Restarts the application by launching a new player process and quitting the current one. It runs
 * as a coroutine on the given coroutine service and waits for the end of the frame first.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TellaDor.Services
{
    public static class AppQuit
    {
        public static void RestartApp(ICoroutineService coroutineService)
        {
            coroutineService.StartCoroutine(Restart());
        }

        private static IEnumerator Restart()
        {
            yield return new WaitForEndOfFrame();
            string dataPath = Application.dataPath.TrimEnd('/', '\\');
            // A data path such as Game/Sim_Data gives Game/Sim; Sim.exe is used if it exists,
            // otherwise Sim.x86_64 is tried. A path that does not end in _Data gives null.
            string player = dataPath.EndsWith("_Data") ? dataPath.Substring(0, dataPath.Length - "_Data".Length) : null;
            string executable = player == null ? null : File.Exists(player + ".exe") ? player + ".exe" : player + ".x86_64";
            if (executable != null && File.Exists(executable))
            {
                Process.Start(new ProcessStartInfo(executable) { UseShellExecute = false });
            }
            else
            {
                Debug.LogError("AppQuit: no player executable beside " + Application.dataPath + ", quitting without a restart");
            }
            // Quit runs on both paths, so a failed lookup still closes the application.
            Application.Quit();
        }
    }
}
