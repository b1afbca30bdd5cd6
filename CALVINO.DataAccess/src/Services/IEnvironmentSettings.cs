/*
 * Declares a single stored string setting that holds the most recent environment key.
 */
namespace CALVINO.DataAccess.Services
{
    public interface IEnvironmentSettings
    {
        string MostRecentEnvironmentKey { get; set; }
    }
}
