/// <summary>An excavation whose progress is measured on a deformable terrain.</summary>
public interface IDitch
{
}
