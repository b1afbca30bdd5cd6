namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Interface that allows the base url to work properly with app/base/{id}
    /// </summary>
    public interface IBaseUrl
    {
        /// <summary>
        /// Returns the platform base path used when resolving app-relative content.
        /// </summary>
        string Get();
    }
}
