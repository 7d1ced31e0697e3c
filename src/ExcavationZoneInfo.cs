/*
 * Shows a parent ditch's initial mass and volume every frame, and its moved mass and volume only
 * on frames where P is pressed, each with two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExcavationZoneInfo : MonoBehaviour
{
    [SerializeField] Text initialMassText;
    [SerializeField] Text initialVolumeText;
    [SerializeField] Text movedMassText;
    [SerializeField] Text movedVolumeText;

    private DitchController ditchController;

    void Start()
    {
        ditchController = GetComponentInParent<DitchController>();
    }

    private void Update()
    {
        if (ditchController)
        {
            UpdateValues();
        }
    }

    private void UpdateValues()
    {
        initialMassText.text = "Initial M " + ditchController.initialSubmergedMass.ToString("F2");
        initialVolumeText.text = "Initial V " + ditchController.initialSubmergedVolume.ToString("F2");
        // Moved values are recalculated only here, so their texts keep their old numbers between
        // presses.
        if (Input.GetKeyDown(KeyCode.P))
        {
            movedMassText.text = "Moved M " + ditchController.GetMovedMass().ToString("F2");
            movedVolumeText.text = "Moved V " +  ditchController.GetMovedVolume().ToString("F2");
        }
    }

}
