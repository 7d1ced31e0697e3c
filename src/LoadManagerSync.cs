/*
 * Sends the load level of an ILoad component from this peer to the others. NetUpdate samples the
 * normalized load each update and sends it through CmdSend when it moves beyond threshold from the
 * last sent value, when a resend is forced, or in the settle cases below. The server relays it as
 * RpcUpdate, which only peers without authority apply. A shovel ID of zero marks a BucketManager
 * or an absent manager and routes the value to the LoadHandler instead of the ILoad.
 */
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using Zenject;

public partial class LoadManagerSync : NetAuthorityBehaviour
{

    [Inject]
    private TellaDor.Services.INetworkService networkService;

    /// <summary>
    /// Minimum change in normalized load that triggers a send; a change of exactly this size does
    /// not.
    /// </summary>
    public float threshold = 0.1f;
    public ILoad _loadManager;
    public LoadHandler descriptor;

    private float percent;
    /// <summary>
    /// Last value sent; changes are measured against it, not against the previous sample.
    /// </summary>
    private float currentPercent;
    private bool isfirstTimeEqual;
    private bool isfirstTimeDiff;
    private bool modified;
    private float lastPercent;
    private bool _forceSend = true;

    protected override void NetStart()
    {
        if (descriptor == null)
        {
            AddBehaviourToGameObject();
        }
        if (_loadManager == null)
        {
            AddBehaviourToGameObject();
        }

        if (ObjectUtil.IsNotNull(networkService))
        {
            networkService.OnServerDetectsFullLoadedClient += OnServerLoadedClient;
        }

        // Seeding both values avoids a false difference on the first update; _forceSend still
        // causes one initial send.
        percent = CurrentPercent();
        currentPercent = percent;
    }

    protected override void NetUpdate()
    {
        if (_loadManager == null) { return; }
        percent = CurrentPercent();
        
        //Uncouple timestep laps
        if (percent == currentPercent && isfirstTimeDiff == true) { isfirstTimeEqual = true; isfirstTimeDiff = false; }
        if(percent != currentPercent) { isfirstTimeDiff = true; }

        // Example with threshold 0.1 and 0.5 last sent: a sample of 0.55 only sets
        // isfirstTimeDiff, and a later return to exactly 0.5 sets isfirstTimeEqual, which sends
        // 0.5 again.
        if ((percent > currentPercent + threshold) || (percent < currentPercent - threshold) || _forceSend || isfirstTimeEqual)
        {
            isfirstTimeEqual = false;
            currentPercent = percent;
            CallCmdSend(currentPercent, CurrentShovelID());
            _forceSend = false;
            modified = true;
        }

        //Update when is in transition state
        //forced to unload because LoadValueNormalized is a float and
        //shovels load with decimals equal to 0.98642,
        // 0.99013 and that way it will be transformed in 1 or 0.
        if (percent == lastPercent && modified == true)
        {
            CallCmdSend(currentPercent, CurrentShovelID());
            modified = false;
        }


        // Recorded after both checks so the next update can tell whether the value stopped moving;
        // a send at 0.65 followed by another 0.65 sample triggers the second send.
        lastPercent = percent;
    }

    private void OnServerLoadedClient(NetworkConnection conn)
    {
        _forceSend = true;
    }


    public void ForceSendLoadSync()
    {
        CallCmdSend(currentPercent, CurrentShovelID());
    }

    [Command(channel = 2)]
    void CmdSend(float currentPer, int currentShovelID)
    {
        CallRpcUpdate(currentPer, currentShovelID);
    }

    [ClientRpc(channel = 2)]
    void RpcUpdate(float value, int currShovelID)
    {
        if (currShovelID != 0)
        {
            if (hasAuthority || _loadManager == null)
            {
                return;
            }

            _loadManager.SetLoadPercentage(value, currShovelID);
        }

        //Keep compatibility with old bucket load manager
        else
        {
            if (hasAuthority || descriptor == null)
            {
                return;
            }

            descriptor.SetPercentBucket(value);
        }
    }

    private float CurrentPercent()
    {
        if (_loadManager == null) { return 0f; }
        return _loadManager.LoadValueNormalized;
    }

    private int CurrentShovelID()
    {
        // Zero is reserved for the bucket path in RpcUpdate.
        if (_loadManager == null || _loadManager is BucketManager) { return 0; }
        return _loadManager.GetParamID();
    }

    protected override bool ShouldAddBehaviour()
    {
        return ObjectUtil.IsNotNull(GetComponentInChildren<ILoad>());
    }

    protected override void AddBehaviourToGameObject()
    {
        _loadManager = GetComponentInChildren<ILoad>();
        descriptor = GetComponentInChildren<LoadHandler>();
    }

    protected override void DefaultConfiguration()
    {
        sendRate = 6;
    }

    public override void OnNetworkDestroy()
    {
        if (ObjectUtil.IsNotNull(networkService))
        {
            networkService.OnServerDetectsFullLoadedClient -= OnServerLoadedClient;
        }
    }

}
