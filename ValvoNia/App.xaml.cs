using System;
using System.Threading.Tasks;
using System.Windows;
using ValvoNia.Common;

namespace ValvoNia
{
    public partial class App : Application
    {
        private const string Source = "App";

        protected override void OnStartup(StartupEventArgs e)
        {
            // The ads are read by each tool's frame as it is built, so the server configuration
            // is loaded before the main window.
            try
            {
                SsServer.GetConfiguration();
            }
            catch (Exception ex)
            {
                SsLogger.ErrorException("Failed to load the server configuration", ex, Source);
            }
            Task.Factory.StartNew(SsUpdater.Update).ContinueWith(t =>
                SsLogger.ErrorException("Failed to update", t.Exception, Source), TaskContinuationOptions.OnlyOnFaulted);
            try
            {
                SsUtils.FirstRunAnnouncement();
            }
            catch (Exception ex)
            {
                SsLogger.ErrorException("Failed to announce the first run", ex, Source);
            }
            base.OnStartup(e);
        }
    }
}
