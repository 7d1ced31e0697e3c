using UnityEngine;

/// <summary>The pivot of a camera that follows the vehicle; its child is the camera.</summary>
public class CameraPivotDescritor : MonoBehaviour
{
}
