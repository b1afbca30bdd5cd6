/*
 * Checks two things. CommonSettings values and raw app settings written through one
 * AppSettingsService must be visible to new instances. Reset on any instance must clear them for
 * every reader.
 */
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;
using Xunit;

namespace CALVINO.Tests
{
    public class SettingsTests
    {
        static SettingsTests()
        {
            // Makes sure the shared test data folder is in place before preferences are touched.
            TestData.NewUserDatabase();
        }

        [Fact]
        public void SettingsAreReadBackByNewInstancesUntilReset()
        {
            var settings = new CommonSettings(new AppSettingsService());
            settings.OfflineMode = true;
            // The question mark, ampersand and space check that the URI-like value is stored
            // verbatim.
            settings.LastNavigationUri = "RootNavigation/DocumentTree?id=1&x=a b";
            // The newline and tab check that control characters survive the round trip.
            new AppSettingsService().SaveAppSetting(new AppSettingModel { Key = "Environment", Value = "line1\nline2\ttab" });

            var again = new CommonSettings(new AppSettingsService());
            Assert.True(again.OfflineMode);
            // UseWifiOnly was never set, so it reads as its default, false.
            Assert.False(again.UseWifiOnly);
            Assert.Equal("RootNavigation/DocumentTree?id=1&x=a b", again.LastNavigationUri);
            Assert.Equal("line1\nline2\ttab", new AppSettingsService().GetAppSetting("Environment").Value);

            new AppSettingsService().Reset();
            // This instance was created before Reset, yet it already reports the cleared value.
            Assert.False(again.OfflineMode);
            // A cleared string setting reads as empty through CommonSettings, while the raw lookup
            // below gives a null Value.
            Assert.Equal(string.Empty, again.LastNavigationUri);
            Assert.Null(new AppSettingsService().GetAppSetting("Environment").Value);
        }
    }
}
