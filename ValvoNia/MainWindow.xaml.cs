/*
 * Builds each tool inside its own try block, so a tool that fails is logged and left out while the
 * rest still open. Each tool is inserted before the tab that is last at that moment, and every
 * tool's MoveKeyword event is wired to a handler that hands the keyword to the first tab whose
 * tool has the requested type and selects that tab. On closing, Close runs on every tool in turn,
 * and a failure in one is logged without stopping the others.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ValvoNia.Common;

namespace ValvoNia
{
    /// <summary>
    /// Hosts the four tools as tabs and moves keywords between them.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string Source = "MainWindow";

        public MainWindow()
        {
            InitializeComponent();
            AddTool("Rank Checker", () => new RankCheckerControl());
            AddTool("Competition Analyzer", () => new CompetitionAnalyzerControl());
            AddTool("Backlink Analyzer", () => new BacklinkAnalyzerControl());
            AddTool("Website Optimizer", () => new WebsiteOptimizerControl());
            // Index 1 is the second tab. With all four tools built this is the Competition
            // Analyzer; if the Rank Checker failed to build, it is the Backlink Analyzer.
            toolTabs.SelectedIndex = 1;
        }

        /// <summary>A tool that fails to build is logged and shown; the others still open.</summary>
        private void AddTool(string header, Func<ValvoNiaControl> build)
        {
            try
            {
                ValvoNiaControl tool = build();
                tool.MoveKeyword += MoveKeyword;
                // Inserting at Count - 1 keeps the tools in call order ahead of the tab that came
                // from the markup. With one such tab, the order ends up Rank Checker, Competition
                // Analyzer, Backlink Analyzer, Website Optimizer, then that tab.
                toolTabs.Items.Insert(toolTabs.Items.Count - 1, new TabItem { Header = header, Content = tool });
            }
            catch (Exception ex)
            {
                SsLogger.ErrorException("The " + header + " could not be opened.", ex, Source, true);
            }
        }

        /// <summary>
        /// When no tab holds a tool of the requested type, nothing happens. ValvoNiaControlType has
        /// no zero member, so a tool that keeps the default type never matches.
        /// </summary>
        private void MoveKeyword(ValvoNiaControlType type, string keyword)
        {
            foreach (TabItem item in toolTabs.Items)
            {
                var tool = item.Content as ValvoNiaControl;
                if (tool != null && tool.ControlType == type)
                {
                    tool.Keyword = keyword;
                    toolTabs.SelectedItem = item;
                    return;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            foreach (TabItem item in toolTabs.Items)
            {
                var tool = item.Content as ValvoNiaControl;
                // Tabs whose content is not a ValvoNiaControl have nothing to close and are
                // skipped.
                if (tool == null)
                    continue;
                try
                {
                    tool.Close();
                }
                catch (Exception ex)
                {
                    SsLogger.ErrorException("Failed to save " + item.Header, ex, Source);
                }
            }
        }
    }
}
