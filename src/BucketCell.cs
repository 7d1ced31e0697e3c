/*
 * Keeps the particle count of one cell in the bucket grid and turns it into a fill level and a
 * bone offset for the sand pile mesh. The owning BucketManager calls Initialize first; until then
 * the reset, set and bone methods return early. A new particle enters through RequestAddParticle.
 * That method may pass it to a lower neighbour in connectedCells, or back to the manager to be
 * placed elsewhere. RemoveParticle reports each loss to the manager through DiscountParticle.
 */
using UnityEngine;
using Zenject;


#pragma warning disable 0414
public class BucketCell
{
    [SerializeField]
    private Transform visual;

    /// <summary>
    /// Grid neighbours set by the manager; they are scanned in array order when sharing, so earlier
    /// entries get particles first.
    /// </summary>
    public BucketCell[] connectedCells;

    public Transform boneReference;

    [SerializeField]
    private ParticleSystem[] fxParticles;

    public int capacity;

    public bool isFull;

    /// <summary>
    /// Fill as a fraction of capacity: 0 when empty, 1 when full. It scales the bone offset.
    /// </summary>
    public float nFillingValue;
    [SerializeField]
    private float visualHeightMod = 1f;

    /// <summary>
    /// A full cell reads 125 on this scale, so 5 of 10 particles gives 62.5. Neighbours are
    /// compared on this value against maxPercentDif.
    /// </summary>
    [SerializeField]
    public float fillingPercent;

    public bool fxPaticlesEnable = true;

    [SerializeField]
    public int particlesContained;

    [SerializeField]
    private bool allowRefuseParticles = false;

    private BucketManager bucketManager;

    public int index;

    private bool _initialized;


    public void Initialize(BucketManager bucketManager, int capacity, int index)
    {
        this.bucketManager = bucketManager;
        this.index = index;

        this.capacity = capacity;
        nFillingValue = 0f;
        fillingPercent = 0f;
        particlesContained = 0;

        // Every cell uses the manager's effect systems, so any cell that receives a particle can
        // start them.
        fxParticles = bucketManager.fxParticles;
        _initialized = true;
    }


    public bool IsEmpty()
    {
        return particlesContained == 0;
    }

    /// <summary>
    /// Skips sharing and capacity checks; the sending cell has already checked that this cell is
    /// not full.
    /// </summary>
    public void RequestAddFromOtherArea()
    {
        AddParticle();
    }

    /// <summary>
    /// The cell first tries to pass the particle to a neighbour that is at least maxPercentDif
    /// lower. If there is none, a full cell asks the manager to place it elsewhere and a non-full
    /// cell keeps it.
    /// </summary>
    public void RequestAddParticle()
    {
        if (isFull)
        {
            if (!SharingParticlesWithConnectedAreas())
            {
                bucketManager.DistributeParticlesFromManager(index);
            }
        }
        else
        {
            if (!SharingParticlesWithConnectedAreas())
            {
                AddParticle();

            }
        }
    }

    public void ResetBucketArea()
    {
        if (!_initialized)
        {
            return;
        }

        nFillingValue = 0f;
        fillingPercent = 0f;
        particlesContained = 0;
        ResetBonePosition();
        isFull = false;
    }

    /// <summary>
    /// Overwrites the count without touching the manager total. Fill, fullness and bone position
    /// are then derived from it.
    /// </summary>
    public void SetParticleContained(int numOfParticles)
    {
        if (!_initialized)
        {
            return;
        }

        particlesContained = numOfParticles;
        UpdateFillingPercent();
    }

    /// <summary>
    /// Each removal is mirrored in the manager total. Removing from an empty cell only re-zeroes
    /// the bone.
    /// </summary>
    public void RemoveParticle()
    {
        if (!IsEmpty())
        {
            particlesContained -= 1;
            UpdateFillingPercent();
            bucketManager.DiscountParticle();
            if (IsEmpty())
            {
                ResetBonePosition();
            }
        }
        else
        {
            ResetBonePosition();
        }
    }

    //Set the initial bone transform (0,0,0)
    private void ResetBonePosition()
    {
        if (!_initialized)
        {
            return;
        }

        if (boneReference)
        {
            boneReference.localPosition = Vector3.zero;
        }
    }

    //Set the initial bone transform in function of Particle Contained
    private void SetBonePositionBecauseOfContained()
    {
        // Resetting first leaves x at zero, so the bone moves only up and forward in proportion to
        // the fill. A half-full cell puts y at half of maxCellBoneHeight.
        ResetBonePosition();
        if (!boneReference)
        {
            return;
        }
        var bonePos = boneReference.localPosition;
        bonePos.y = nFillingValue * bucketManager.maxCellBoneHeight;
        bonePos.z = nFillingValue * bucketManager.maxCellBoneForward;
        boneReference.localPosition = bonePos;
    }

    private void AddParticle()
    {
        particlesContained += 1;
        if (fxPaticlesEnable && (fxParticles != null && fxParticles.Length > 0))
        {
            foreach (var fxParticle in fxParticles)
            {
                if (fxParticle && !fxParticle.isEmitting)
                {
                    fxParticle.Play();
                }
            }
        }
        isFull = (particlesContained >= capacity);
        UpdateFillingPercent();
    }

    private void UpdateFillingPercent()
    {
        // The count is divided as a float: 3 of 12 gives 0.25, and fillingPercent becomes 31.25.
        nFillingValue = (float)particlesContained / capacity;
        fillingPercent = nFillingValue * 125f;
        isFull = (particlesContained >= capacity);
        SetBonePositionBecauseOfContained();
    }

    public void UpdateFillingPercent(float currentPercent)
    {
        // Inverse of the count-based overload: 62.5 gives nFillingValue 0.5. particlesContained is
        // left unchanged.
        nFillingValue = currentPercent / 125f;
        fillingPercent = currentPercent;
        isFull = (fillingPercent >= 125f);
        SetBonePositionBecauseOfContained();
    }

    private bool SharingParticlesWithConnectedAreas()
    {
        if (ObjectUtil.IsNotNull(connectedCells))
        {
            if (connectedCells.Length > 0)
            {
                for (int i = 0; i < connectedCells.Length; i++)
                {
                    BucketCell connected = connectedCells[i];
                    if (!connected.isFull)
                    {
                        // Only a drop from this cell to the neighbour counts. This cell at 62.5
                        // and a neighbour at 37.5 differ by 25, which passes with maxPercentDif 20
                        // and sends one particle there.
                        var differenceBetween = fillingPercent - connected.fillingPercent;
                        if (differenceBetween >= bucketManager.maxPercentDif)
                        {
                            connected.RequestAddFromOtherArea();
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }



}
#pragma warning restore 0414
