/*
 * Mirrors bucket cell fill levels from the peers without authority back to the peer with
 * authority. Each NetUpdate requests CmdGet, and the server relays RpcGet unless it holds
 * authority itself. Each non-authority client then compares the BucketManager's cell fill
 * percentages with its cached copy and, when any differ or a resend is forced, sends every cell
 * through CmdSend, which the server relays as RpcUpdate for the authority side to apply. NetStart
 * locates the BucketManager and subscribes to the full-load event that OnNetworkDestroy removes.
 */
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

public partial class InverseBucketManagerSync : NetAuthorityBehaviour
{

    [Inject]
    private TellaDor.Services.INetworkService networkService;


    private BucketManager _bucketManager;

    /// <summary>
    /// Last fill percentages sent, one per bucket cell in the same order; allocated on the first
    /// RpcGet once the cell count is known.
    /// </summary>
    private float[] _cells;
    private bool _cellsInstantiated;
    /// <summary>
    /// Starts true so the first comparison after allocation also sends; set again when the server
    /// reports a fully loaded client, so current values reach it even if unchanged.
    /// </summary>
    private bool _forceSend = true;


    protected override void NetStart()
    {
        if (_bucketManager == null)
        {
            AddBehaviourToGameObject();
        }

        if (ObjectUtil.IsNotNull(networkService))
        {
            networkService.OnServerDetectsFullLoadedClient += OnServerLoadedClient;
        }
    }

    protected override void NetUpdate()
    {
        if (_bucketManager == null) { return; }
        // Waits until the cells exist, since RpcGet sizes its cache from them.
        if (!_bucketManager.BucketCellsInstantiated) { return; }
        GetCellsData();
    }

    private void GetCellsData()
    {
        CallCmdGet();
    }

    [Command(channel = 2)]
    void CmdGet()
    {
        if (hasAuthority) { return; }
        CallRpcGet();
    }

    [ClientRpc(channel = 2)]
    void RpcGet()
    {
        if (hasAuthority || _bucketManager == null)
        {
            return;
        }

        if (!_cellsInstantiated)
        {
            _cells = new float[_bucketManager.bucketCells.Length];
            CopyCellsToArray(ref _cells, _bucketManager.bucketCells);
            SendCellsData();
            _cellsInstantiated = true;
        }
        else
        {
            // Every cell is resent, not only changed ones: if one of three cells moves from 0.4 to
            // 0.5, three CmdSend calls follow.
            if (CheckIfCellsUpdated(_cells, _bucketManager.bucketCells) || _forceSend)
            {
                CopyCellsToArray(ref _cells, _bucketManager.bucketCells);
                SendCellsData();
                _forceSend = false;
            }
        }
    }

    private void SendCellsData()
    {
        for (int i = 0; i < _cells.Length; i++)
        {
            CallCmdSend(i, _cells[i]);
        }
    }

    private bool CheckIfCellsUpdated(float[] cells, BucketCell[] newCells)
    {
        for (int i = 0; i < newCells.Length; i++)
        {
            // Exact float comparison, so any change at all counts as an update.
            if (cells[i] != newCells[i].fillingPercent)
            {
                return true;
            }
        }
        return false;
    }

    private void CopyCellsToArray(ref float[] cells, BucketCell[] newCells)
    {
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = newCells[i].fillingPercent;
        }
    }

    private void OnServerLoadedClient(NetworkConnection conn)
    {
        _forceSend = true;
    }

    [Command(channel = 2)]
    void CmdSend(int cellId, float cellFill)
    {
        CallRpcUpdate(cellId, cellFill);
    }

    [ClientRpc(channel = 2)]
    void RpcUpdate(int cellId, float cellFill)
    {
        if (!hasAuthority || _bucketManager == null)
        {
            return;
        }

        // Drops indexes the local cell array cannot hold.
        if (_bucketManager.bucketCells == null || cellId < 0 || cellId >= _bucketManager.bucketCells.Length)
        {
            return;
        }

        _bucketManager.UpdateBucketCell(cellId, cellFill);
    }

    /// <summary>
    /// True when a BucketManager sits under this object or under its parent, the same two places
    /// AddBehaviourToGameObject searches in that order.
    /// </summary>
    protected override bool ShouldAddBehaviour()
    {
        if (ObjectUtil.IsNotNull(GetComponentInChildren<BucketManager>()) == true)
        {
            return true;
        }
        //case of all networked content is in sub object: networked being the inner version of it
        if (transform.parent != null
            && ObjectUtil.IsNotNull(transform.parent.GetComponentInChildren<BucketManager>()) == true)
        {
            return true;
        }
        return false;
    }

    protected override void AddBehaviourToGameObject()
    {
        _bucketManager = GetComponentInChildren<BucketManager>();
        if (_bucketManager == null)
        {
            if (transform.parent != null)
            {
                _bucketManager = transform.parent.GetComponentInChildren<BucketManager>();
            }
        }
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
