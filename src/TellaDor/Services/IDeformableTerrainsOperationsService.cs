using System.Collections.Generic;
using AGXUnity.Collide;
using AGXUnity.Model;

namespace TellaDor.Services
{
    /// <summary>The deformable terrains of the scene and the operations on them.</summary>
    public interface IDeformableTerrainsOperationsService : IService
    {
        List<DeformableTerrain> GetDeformableTerrains();
        List<HeightField> GetHeightFields();
    }
}
