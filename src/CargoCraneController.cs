/*
 * Attaches a crane cargo to a hook with a CharacterJoint, releases it, and tracks whether it sits
 * fully inside a download zone. Awake caches the CraneCargoDescriptor, and every entry point does
 * nothing until that descriptor reports it is initialized. CollectCargo snaps the cargo under the
 * hook, builds the joint and makes the cargo dynamic again after 0.1 s; ReleaseCargo records
 * whether the cargo was fully inside the zone, then removes the joint. Each physics step writes
 * the ground height while hooked and highlights the current zone when unloading there is safe.
 */
using UnityEngine;

public class CargoCraneController : MonoBehaviour
{
    [SerializeField] private LayerMask _whatIsGround;
    private CraneCargoDescriptor _craneCargoDescriptor;
    private bool _isCargoReleasedCorrectly = false;
    private Transform _hookTransform;
    private CharacterJoint _characterJoint;
    private Vector3 _centerOfMass;
    private DownloadCargoZoneDescriptor _downloadCargoZoneDescriptor;

    public CraneCargoDescriptor CraneCargoDescriptor => _craneCargoDescriptor;

    #region UNITY METHODS 

    private void Awake()
    {
        _craneCargoDescriptor = GetComponent<CraneCargoDescriptor>();
    }

    public void FixedUpdate()
    {
        // Return if not initialized
        if (!_craneCargoDescriptor.IsInitialized)
            return;

        // Height is 0 while unhooked, and also when the downward ray from Base hits nothing on the
        // ground layers.
        _craneCargoDescriptor.Height = _craneCargoDescriptor.IsHooked ? CalculateHeight() : 0f;

        // && binds tighter than ||, so unloading counts as safe while hooked and fully inside the
        // zone, or after a release that was fully inside.
        bool isSafeToUnload = (_craneCargoDescriptor.IsHooked && IsCargoCompletelyInsideDownloadZone() || _isCargoReleasedCorrectly);

        if (_downloadCargoZoneDescriptor != null)
            _downloadCargoZoneDescriptor.SetHightlightMaterial(isSafeToUnload);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_craneCargoDescriptor.IsInitialized)
            return;

        var dCZ = other.GetComponent<DownloadCargoZoneDescriptor>();
        // Only the most recently entered zone is tracked.
        if (dCZ != null)
            _downloadCargoZoneDescriptor = dCZ;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!_craneCargoDescriptor.IsInitialized)
            return;

        var dCZ = other.GetComponent<DownloadCargoZoneDescriptor>();
        if (dCZ != null)
        {
            // The highlight is cleared here because, once the reference is dropped, FixedUpdate no
            // longer touches this zone.
            dCZ.SetHightlightMaterial(false);
            _downloadCargoZoneDescriptor = null;
        }
    }
    #endregion

    #region METHODS
    public void CollectCargo(Transform hookTransform)
    {
        if (!_craneCargoDescriptor.IsInitialized)
            return;

        // Clearing this stops an earlier good release from keeping the zone highlighted while new
        // cargo is carried.
        _isCargoReleasedCorrectly = false;

        _hookTransform = hookTransform;

        CreateHookCargoJoint();
        _craneCargoDescriptor.RopesGO.SetActive(true);
        SetTriggerDefaultMat();

        _craneCargoDescriptor.IsHooked = true;
    }

    public void ReleaseCargo()
    {
        if (!_craneCargoDescriptor.IsInitialized)
            return;

        // Checked before the hook is cleared; the result lasts until the next CollectCargo and
        // keeps the zone highlighted.
        _isCargoReleasedCorrectly = IsCargoCompletelyInsideDownloadZone();

        DestroyConfigurableJoint();

        _hookTransform = null;

        _craneCargoDescriptor.RopesGO.SetActive(false);
        SetTriggerDefaultMat();

        _craneCargoDescriptor.IsHooked = false;
    }

    private void CreateHookCargoJoint()
    {
        // The cargo stays kinematic while it is moved straight onto the hook; DisableKinematic
        // makes it dynamic again via the Invoke below.
        _craneCargoDescriptor.CargoRigidbody.isKinematic = true;
        // Places the rope attach point 0.7 below the hook; a hook at (5, 10, 5) with ropes at
        // local (0, 2, 0) puts the cargo at (5, 7.3, 5).
        _craneCargoDescriptor.transform.position = new Vector3(0f, -0.7f, 0f) + _hookTransform.position - _craneCargoDescriptor.RopesGO.transform.localPosition;
        _hookTransform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        _hookTransform.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        // Saved so DestroyConfigurableJoint can restore it.
        _centerOfMass = _craneCargoDescriptor.CargoRigidbody.centerOfMass;

        _craneCargoDescriptor.CargoRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // The center of mass is moved to the hook trigger mesh, converted into the cargo's local
        // space.
        _craneCargoDescriptor.CargoRigidbody.centerOfMass = _craneCargoDescriptor.CargoRigidbody.transform.InverseTransformPoint(_craneCargoDescriptor.HookTriggerMesh.transform.position);

        _characterJoint = _craneCargoDescriptor.gameObject.AddComponent<CharacterJoint>();
        _characterJoint.connectedBody = _hookTransform.GetComponent<Rigidbody>();
        // The hook object needs both a Rigidbody and a ConfigurableJoint; both are fetched with
        // GetComponent here and below.
        _characterJoint.anchor = _craneCargoDescriptor.RopesGO.transform.localPosition + _hookTransform.GetComponent<ConfigurableJoint>().anchor - new Vector3(0f, 0.7f, 0f);
        _characterJoint.axis = Vector3.right;
        _characterJoint.autoConfigureConnectedAnchor = false;
        _characterJoint.connectedAnchor = new Vector3(0f, -0.7f, 0f);

        _characterJoint.swingAxis = Vector3.up;
        // Swing is limited to 5 degrees on both axes, and twist to between -5 and 5 degrees.
        _characterJoint.swing1Limit = new SoftJointLimit() { limit = 5f };
        _characterJoint.swing2Limit = new SoftJointLimit() { limit = 5f };
        _characterJoint.lowTwistLimit = new SoftJointLimit() { limit = -5f };
        _characterJoint.highTwistLimit = new SoftJointLimit() { limit = 5f };

        _characterJoint.enablePreprocessing = false;
        _characterJoint.enableCollision = true;
        _characterJoint.enableProjection = true;
        _characterJoint.projectionDistance = 0.0f;
        _characterJoint.projectionAngle = 0.0f;
        _characterJoint.massScale = 10f;
        _characterJoint.connectedMassScale = 0.5f;

        //Cable joint
        _hookTransform.GetComponent<ConfigurableJoint>().projectionMode = JointProjectionMode.PositionAndRotation;
        _hookTransform.GetComponent<ConfigurableJoint>().massScale = 10f;
        _hookTransform.GetComponent<ConfigurableJoint>().connectedMassScale = 0.5f;

        // Invoke finds the method by name, so renaming DisableKinematic means changing this string
        // too.
        Invoke("DisableKinematic", 0.1f);
    }

    private void DisableKinematic()
    {
        _craneCargoDescriptor.CargoRigidbody.isKinematic = false;
        _craneCargoDescriptor.CargoRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    private void DestroyConfigurableJoint()
    {
        Destroy(_characterJoint);
        _craneCargoDescriptor.CargoRigidbody.centerOfMass = _centerOfMass;
        _hookTransform.GetComponent<ConfigurableJoint>().massScale = 1;
        _hookTransform.GetComponent<ConfigurableJoint>().connectedMassScale = 1;
    }

    public bool IsHooked()
    {
        return _craneCargoDescriptor.IsHooked;
    }

    public bool IsCargoCompletelyInsideDownloadZone()
    {
        if (_downloadCargoZoneDescriptor == null)
            return false;

        BoxCollider cargoTrigger = _craneCargoDescriptor.CargoTrigger.GetComponent<BoxCollider>();
        Vector3[] cargoCorners = GetBoxCorners(cargoTrigger);

        // Check all the corners
        foreach (Vector3 corner in cargoCorners)
        {
            // ClosestPoint returns the point itself when it lies inside the collider, so any
            // corner outside makes the check fail.
            Vector3 closestPoint = _downloadCargoZoneDescriptor.DownloadZoneCollider.ClosestPoint(corner);
            if (closestPoint != corner)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Each axis takes -1 and +1, giving all 8 corners of the box in world space; TransformPoint
    /// applies the collider's rotation and scale.
    /// </summary>
    static Vector3[] GetBoxCorners(BoxCollider box)
    {
        Vector3 center = box.center;
        Vector3 halfSize = box.size * 0.5f;
        Transform tf = box.transform;

        Vector3[] corners = new Vector3[8];
        int idx = 0;
        for (int x = -1; x <= 1; x += 2)
            for (int y = -1; y <= 1; y += 2)
                for (int z = -1; z <= 1; z += 2)
                {
                    Vector3 localCorner = center + Vector3.Scale(new Vector3(x, y, z), halfSize);
                    corners[idx++] = tf.TransformPoint(localCorner);
                }
        return corners;
    }

    float CalculateHeight()
    {
        // Perform the raycast
        // Check if the ray hits anything
        if (Physics.Raycast(new Ray(_craneCargoDescriptor.Base.position, Vector3.down), out RaycastHit hit, Mathf.Infinity, _whatIsGround))
        {
            // Return the distance from the crane's base to the hit point
            return hit.distance;
        }

        return 0f;
    }

    /// <summary>
    /// Both the base color and the emission color are set; reading material gives this renderer its
    /// own material instance.
    /// </summary>
    public void SetTriggerContactMat()
    {
        _craneCargoDescriptor.HookTriggerMesh.material.color = _craneCargoDescriptor.HookInTriggerColor;
        _craneCargoDescriptor.HookTriggerMesh.material.SetColor("_EmissionColor", _craneCargoDescriptor.HookInTriggerColor);
    }

    public void SetTriggerDefaultMat()
    {
        _craneCargoDescriptor.HookTriggerMesh.material.color = _craneCargoDescriptor.TriggerDefaultColor;
        _craneCargoDescriptor.HookTriggerMesh.material.SetColor("_EmissionColor", _craneCargoDescriptor.TriggerDefaultColor);
    }

    #endregion
}
