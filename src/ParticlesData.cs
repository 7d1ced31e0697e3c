/// <summary>
/// Holds one timestamped batch of compressed transform data and position correctors; the destructor
/// nulls both arrays and zeroes the timestamp.
/// </summary>
public class ParticlesData
{
    public TransformDataCompressor.CompressedTransformsData[] transformsData;
    public TransformDataCompressor.PositionTransformDataCorrector[] positionCorrector;
    public float timeStamp;
    
    ~ParticlesData()
    {
        transformsData = null;
        positionCorrector = null;
        timeStamp = 0f;
    }

}
