/*
 * Keeps app settings as key/value pairs in the Xamarin.Essentials Preferences store. Values can be
 * read or written through an AppSettingModel, or by key as plain strings or bools with a fallback
 * default.
 */
using CALVINO.DataAccess.Models;
using Xamarin.Essentials;

namespace CALVINO.DataAccess.Services
{
    public class AppSettingsService : IAppSettingsService
    {
        public AppSettingModel GetAppSetting(string key)
        {
            // A missing key gives a model whose Value is null rather than an exception, so callers
            // must check Value.
            var appSettingJson = Preferences.Get(key, null);

            return new AppSettingModel { Key = key, Value = appSettingJson };
        }

        public void SaveAppSetting(AppSettingModel setting)
        {
            // Writes setting.Value under setting.Key and replaces any value already stored under
            // that key.
            Preferences.Set(setting.Key, setting.Value);
        }

        /// <summary>
        /// Reset all the values inside our preferences
        /// </summary>
        public void Reset()
        {
            // Clears every key in the default Preferences store, not only the keys written by this
            // class.
            Preferences.Clear();
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Xamarin.Essentials.Preferences.Get(key, defaultValue);
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return Xamarin.Essentials.Preferences.Get(key, defaultValue);
        }

        public void SaveAppSetting(string key, string value)
        {
            Preferences.Set(key, value);
        }

        public void SaveAppSetting(string key, bool value)
        {
            Preferences.Set(key, value);
        }
    }
}
