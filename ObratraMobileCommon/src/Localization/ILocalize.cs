namespace Obratra.Mobile.Common.Localization
{
    /// <summary>
    /// The platform's localization service, which each platform registers in the container (Droid: Localize). The shared
    /// code calls nothing on it.
    /// </summary>
    public interface ILocalize
    {
    }
}
