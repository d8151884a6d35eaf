/*
 * Writes messages to NLog loggers named by the caller's source string, and for errors it can also
 * show the user a message box. Error and fatal calls share one helper that logs at the given level
 * and then optionally prompts. The error path skips cancellations, and the fatal path prompts by
 * default.
 */
using System;
using System.Windows;
using NLog;
using ValvoNia.Common.Properties;
using NLog.Config;
using NLog.Targets;

namespace ValvoNia.Common
{
    public static class SsLogger
    {
        public static void Info(string Message, string Source)
        {
            Logger logger = LogManager.GetLogger(Source);
            logger.Info(Message);
        }

        public static void ErrorException(string Message, Exception ex, string Source, bool PromptToUser = false)
        {
            // A cancellation, whether thrown directly or as the inner exception of an
            // AggregateException, is neither logged nor shown.
            if (ex is OperationCanceledException ||
                ex is AggregateException && ex.InnerException is OperationCanceledException)
                return;

            DoLog(Message, ex, Source, LogLevel.Error, PromptToUser);
        }

        public static void FatalException(string Message, Exception ex, string Source, bool PromptToUser = true)
        {
            DoLog(Message, ex, Source, LogLevel.Fatal, PromptToUser);
        }

        private static void DoLog(string Message, Exception ex, string Source, LogLevel level, bool PromptToUser)
        {
            Logger logger = LogManager.GetLogger(Source);
            logger.Log(level, ex, Message);

            if (PromptToUser)
            {
                // The box shows the message, a blank line, then an explanatory resource string in
                // parentheses, under the application title.
                MessageBox.Show(Message + @"

(" + Resources.DetailsDetailsExplain + ")", Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
