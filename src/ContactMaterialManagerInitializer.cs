/*
 * Adjusts and logs the contact materials of the ContactMaterialManager on the same GameObject.
 * Both steps run half a second after Start. In scenes whose name contains "test_scene", Initialize
 * points every oriented contact material entry at the chassis from the scene's ChasisDescriptor.
 * CheckContactMaterialManager runs in every scene and prints each entry's name, first friction
 * coefficient and first surface viscosity.
 */
using UnityEngine;
using AGXUnity;
using UnityEngine.SceneManagement;

public class ContactMaterialManagerInitializer : MonoBehaviour
{
    private ContactMaterialManager contactMaterialManager;
    private ChasisDescriptor chasisDescriptor;
    
    
    void Start()
    {
        if(SceneManager.GetActiveScene().name.Contains("test_scene"))
        {
            // Invoke calls the method by its string name, so renaming Initialize would silently
            // stop this call.
            Invoke("Initialize", 0.5f);
        }

        Invoke("CheckContactMaterialManager", 0.5f);
    }

    void Initialize()
    {
        chasisDescriptor = FindAnyObjectByType<ChasisDescriptor>();
        contactMaterialManager = GetComponent<ContactMaterialManager>();

        // Nothing changes unless both a chassis descriptor and a manager were found.
        if(chasisDescriptor && contactMaterialManager)
        {
            foreach (var materialEntry in contactMaterialManager.ContactMaterialEntries)
            {
                if (materialEntry.IsOriented)
                {
                    // Oriented entries use this object as their reference, so their friction
                    // follows the chassis orientation.
                    materialEntry.ReferenceObject = chasisDescriptor.chasis.gameObject;
                }
            }
        }
    }

    void CheckContactMaterialManager()
    {
        contactMaterialManager = GetComponent<ContactMaterialManager>();

        foreach (var materialEntry in contactMaterialManager.ContactMaterialEntries)
        {
            print("CheckContactMaterialManager contactmaterialname: " + materialEntry.ContactMaterial.name);
            print("CheckContactMaterialManager friction: " + materialEntry.ContactMaterial.FrictionCoefficients.x.ToString());
            print("CheckContactMaterialManager visco: " + materialEntry.ContactMaterial.SurfaceViscosity.x.ToString());
        }
    }
}
