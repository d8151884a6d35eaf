using System;
using System.IO;
using System.Linq;
using ValvoNia.Common;
using ValvoNia.Common.Properties;
using Xunit;

namespace ValvoNia.Tests
{
    public class CommonTests
    {
        [Fact]
        public void LocationsLoadWithTheirCommasAndHoldTheDefault()
        {
            Assert.Contains(GoogleLocations.Locations, l => l.Description == "Korea, Republic of" && l.Value == "kr");
            Assert.Contains(GoogleLocations.Locations, l => l.Value == GoogleLocations.DefaultLocation.Value);
            Assert.All(GoogleLocations.Locations, l => Assert.Matches("^[a-z]{2}$", l.Value));
        }

        [Fact]
        public void UrlValidationRefusesAnEmptyFieldAndCompletesABareHost()
        {
            Assert.False("".IsUrlValid());
            Assert.Equal("http://example.com/", "example.com".GetValidUrl());
            Assert.Equal("https://example.com/a", "https://example.com/a".GetValidUrl());
        }

        [Fact]
        public void GeneratedServerConfigurationIsReadBackWithItsAd()
        {
            SsServer.GenerateDefaultConfiguration();
            Settings.Default["serverConfigPath"] = Path.GetFullPath("ssconfig.xml");
            SsServer.ServerConfiguration = null;

            SsServer.GetConfiguration();

            Ad ad = SsServer.ServerConfiguration.Ads.Single();
            Assert.Equal("ValvoNia - Website Optimization Master", ad.Header);
            Assert.Equal("http://www.talvizo.com/ss", ad.AffiliateUrl);
            Assert.Equal("http://i.imgur.com/dthpK8x.png", ad.Description);
        }

        [Fact]
        public void UpdaterAppliesALocalFeedOnceADay()
        {
            string feedFolder = Directory.CreateTempSubdirectory().FullName;
            string target = Path.Combine(AppContext.BaseDirectory, "valvonia-update-test.txt");
            File.WriteAllText(target, "v1");
            File.WriteAllText(Path.Combine(feedFolder, "new.txt"), "v2");
            File.WriteAllText(Path.Combine(feedFolder, "feed.xml"),
                "<Feed><Tasks><FileUpdateTask localPath=\"valvonia-update-test.txt\" updateTo=\"new.txt\" /></Tasks></Feed>");
            Settings.Default["updateConfigPath"] = new Uri(Path.Combine(feedFolder, "feed.xml")).AbsoluteUri;
            Settings.Default.lastUpdateTime = DateTime.Today.AddDays(-1);

            SsUpdater.Update();
            Assert.Equal("v2", File.ReadAllText(target));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(SsUtils.ApplicationFolder, "bak", "valvonia-update-test.txt")));

            File.WriteAllText(Path.Combine(feedFolder, "new.txt"), "v3");
            SsUpdater.Update();
            Assert.Equal("v2", File.ReadAllText(target));
            File.Delete(target);
        }
    }
}
