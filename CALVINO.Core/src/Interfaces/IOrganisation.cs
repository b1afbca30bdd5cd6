namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// An organisation in a container's directory.
    /// </summary>
    public interface IOrganisation : IEntity
    {
        string Industry { get; }
    }
}
