namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// Marks the full (details) form of an entity, as against its summary.
    /// </summary>
    public interface IEntityDetails : IEntity
    {
    }
}
