/*
 * Checks a web feed for application updates and applies them through the shared NAppUpdate
 * manager, at most once per calendar day. The static constructor points the manager at the feed
 * URL from settings and at temp and backup folders under the per-user application folder. Update
 * then checks, prepares and applies, in that order, stopping at the first step that reports false.
 */
using System;
using System.IO;
using NAppUpdate.Framework;
using NAppUpdate.Framework.FeedReaders;
using NAppUpdate.Framework.Sources;
using ValvoNia.Common.Properties;

namespace ValvoNia.Common
{
    public static class SsUpdater
    {
        private static UpdateManager manager;

        static SsUpdater()
        {
            manager = UpdateManager.Instance;

            manager.UpdateFeedReader = new NauXmlFeedReader();
            manager.UpdateSource = new SimpleWebSource(Settings.Default.updateConfigPath);

            manager.TempFolder = Path.Combine(SsUtils.ApplicationFolder, "upd");
            manager.BackupFolder = Path.Combine(SsUtils.ApplicationFolder, "bak");
        }

        public static void Update()
        {
            // only 1 time per day
            var lastUpdate = Settings.Default.lastUpdateTime;
            var now = DateTime.Today;

            // Only dates are compared, so a call at any hour of a day that is already recorded
            // returns at once.
            if (lastUpdate.Date == now.Date) return;

            try
            {
                if (manager.CheckForUpdates())
                {
                    if (manager.PrepareUpdates())
                    {
                        manager.ApplyUpdates();
                    }
                }
            }
            finally
            {
                // The date is saved even when a step throws, so a failed update is not tried again
                // until the next day.
                Settings.Default.lastUpdateTime = DateTime.Today.Date;
                Settings.Default.Save();
            }
        }
    }
}
