using UnityEngine;
using AGXUnity;
using System.IO;
/// <summary>
/// Each press of M dumps the current AGX simulation to a fixed absolute Windows path.
/// </summary>
public class SceneAGX : ScriptComponent
{
    void Update()
    {
        // Press key "M" to generate debug scene from AGX
        if (Input.GetKeyDown(KeyCode.M))
        {
            //Path to save debug file
            string dstName = @"C:\Simulators\scene.agx";

            //Write *.agx to debug scene Path
            GetSimulation().write(dstName);
        }
    }
}
