/*
 * Declares reading and writing of app settings by string key, either as whole setting models or as
 * string and bool values with caller-supplied defaults, plus a reset.
 */
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Services
{
    public interface IAppSettingsService
    {
        AppSettingModel GetAppSetting(string key);

        string GetValueOrDefault(string key, string defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        void SaveAppSetting(string key, string value);

        void SaveAppSetting(string key, bool value);

        void SaveAppSetting(AppSettingModel setting);

        void Reset();
    }
}
