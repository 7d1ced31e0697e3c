/*
 * Finds or receives the deformable terrain a detector works against, and exposes a mass-variation
 * event that other code raises through CallOnMassVariation. Start searches the scene for a terrain
 * only when none is set. It then calls the virtual Initialize hook, which is empty here so that
 * subclasses can extend it.
 */
using UnityEngine;
using AGXUnity.Model;
using TellaDor.Services;

public class AGXParticlesDetector : MonoBehaviour
{
    public delegate void MassVariation(float value);
    public event MassVariation OnMassVariation;
    public DeformableTerrain terrain;

    private IDeformableTerrainsOperationsService _deformableTerrainsService;

    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Routing through this method lets code outside the class fire the event. The null check skips
    /// the call when nothing has subscribed.
    /// </summary>
    public void CallOnMassVariation(float value)
    {
        if (OnMassVariation != null)
        {
            OnMassVariation(value);
        }
    }

    void Start()
    {
        if (!terrain)
        {
            terrain = FindAnyObjectByType<DeformableTerrain>();
            if (terrain)
            {
                print("AGXParticlesDetector.Start: Terrain found: " + terrain);
            }
            else
            {
                print("AGXParticlesDetector.Start: Terrain not found");
            }
        }
        Initialize();
    }

    public void InitParticlesDetector()
    {
        if (!terrain)
        {
            terrain = FindAnyObjectByType<DeformableTerrain>();
            if (terrain)
            {
                print("AGXParticlesDetector.InitParticlesDetectorFromTM: Terrain found: " + terrain);
            }
            else
            {
                print("AGXParticlesDetector.InitParticlesDetectorFromTM: Terrain not found");
            }
        }
    }

    public void SetDeformableTerrain(DeformableTerrain deformableTerrain)
    {
        terrain = deformableTerrain;
        print(this.gameObject.name + " AGXParticlesDetector Terrain asigned " + terrain);
    }

}
