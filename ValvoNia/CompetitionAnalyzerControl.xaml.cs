/*
 * Shows a grid of competitor sites for a search keyword, backed by a CompetitionAnalyzer that is
 * read from and written to an XML settings file in the application folder. The constructor loads
 * that analyzer, wraps its Competitors collection in a grouped, sorted view bound to the grid, and
 * subscribes to the analyzer's change, harvesting-completed and completed events. Start checks the
 * keyword and hands it to the analyzer; the busy overlay and disabled controls it sets stay until
 * those events clear them. Column visibility follows the analyzer's Criterias flags, both after
 * loading and after the customize dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml.Serialization;
using ValvoNia.Common;

namespace ValvoNia
{
    /// <summary>
    /// Interaction logic for CompetitionAnalyzerControl.xaml
    /// </summary>
    public partial class CompetitionAnalyzerControl
    {
        /// <summary>
        /// Save writes the serialized CompetitionAnalyzer here and Load reads it back, so the
        /// keyword, criteria and competitors carry over between runs.
        /// </summary>
        private readonly string _settingsFilePath = Path.Combine(SsUtils.ApplicationFolder, "WebsitePerformance.settings");
        CompetitionAnalyzer _competitionAnalyzer;
        private ListCollectionView _competitorsView;
        public CompetitionAnalyzerControl()
        {
            InitializeComponent();            
            Description = Header = "Competition Analyzer";
            Help = "Compares your website with value of different criterias for competitor websites";
            ControlType = ValvoNiaControlType.ProLevel;

            Load();
            // Load() must run before the view is built: it is the only place _competitionAnalyzer
            // is assigned, so every line below depends on it being non-null. On a missing or
            // unreadable settings file it falls back to a new CompetitionAnalyzer rather than
            // leaving _competitionAnalyzer null.
            _competitorsView = new ListCollectionView(_competitionAnalyzer.Competitors);
            // Grouping by UserDefined separates user-added competitors from harvested ones. The
            // descending sort on the same property puts the true group first, and Rank ascending
            // then orders rows inside each group, e.g. 1, 2, 3.
            _competitorsView.GroupDescriptions.Add(new PropertyGroupDescription("UserDefined"));
            _competitorsView.SortDescriptions.Add(new SortDescription("UserDefined", ListSortDirection.Descending));
            _competitorsView.SortDescriptions.Add(new SortDescription("Rank", ListSortDirection.Ascending));
            CompetitorsGrid.ItemsSource = _competitorsView;
            // Fills the backlinks average for competitors restored from settings, before any
            // analyzer event has fired.
            RefreshCompetitorsGrid();
            // These handlers refresh the grid and toggle the busy state, so they are attached only
            // after the view is bound.
            _competitionAnalyzer.CompetitorChanged += ProcessCompetitorChanged;
            _competitionAnalyzer.HarvestingCompleted += ProcessHarvestingCompleted;
            _competitionAnalyzer.Completed += ProcessFinished;


            // Gives the GroupTemplateSelector resource the same Competitors collection; the
            // as-cast and null check skip this when the resource is of another type.
            var template = FindResource("GroupTemplateSelector") as GroupTemplateSelector;
            if (template != null) template.Competitors = _competitionAnalyzer.Competitors;
        }

        public override void Start()
        {
            // A blank or whitespace-only keyword stops here with a warning, and nothing else
            // changes.
            if (string.IsNullOrWhiteSpace(KeywordBox.Text))
            {
                SsUtils.WarningBox("Please enter the keyword.");
                return;
            }
            _competitionAnalyzer.Start(KeywordBox.Text);
            
            // The header uses the keyword as stored by the analyzer, while the busy text uses the
            // raw box text.
            Header = "Competitors for " + _competitionAnalyzer.Keyword;
            BusyDescription = " Processing list of competitors for " + KeywordBox.Text + " search keyword...";
            // The overlay and disabled GUI remain until ProcessHarvestingCompleted and
            // ProcessFinished reset them.
            IsAdornerVisible = true;
            IsGuiEnabled = false;
        }
        public override void Stop()
        {
            _competitionAnalyzer.Stop();
        }

        protected override void Save()
        {
            // File.Create overwrites any existing settings file; serializer or IO errors are
            // logged rather than thrown, so callers never see them.
            try
            {
                using (Stream fs = File.Create(_settingsFilePath))
                {
                    var serializer = new XmlSerializer(typeof(CompetitionAnalyzer));
                    serializer.Serialize(fs, _competitionAnalyzer);
                }
            }
            catch (Exception ex)
            {
                SsLogger.ErrorException("Unexpected error during saving the settings.", ex, "Competition Analyzer", false);
            }


        }
        protected override void Load()
        {

            try
            {
                if (File.Exists(_settingsFilePath))
                {
                    var deserializer = new XmlSerializer(typeof(CompetitionAnalyzer));
                    using (Stream fs = File.Open(_settingsFilePath, FileMode.Open))
                        _competitionAnalyzer = deserializer.Deserialize(fs) as CompetitionAnalyzer;
                    // Only runs in the file-exists branch; with defaults the columns keep the
                    // visibility set in the XAML.
                    UpdateColumns();
                    // The header and text box are restored only when a non-blank keyword was
                    // saved.
                    if (!string.IsNullOrWhiteSpace(_competitionAnalyzer.Keyword))
                    {
                        Header = "Competitors for " + _competitionAnalyzer.Keyword;
                        KeywordBox.Text = _competitionAnalyzer.Keyword;
                    }


                }
                else //set the defaults
                {
                    _competitionAnalyzer = new CompetitionAnalyzer();


                }
            }
            catch (Exception ex)
            {
                // Any load failure discards the stored settings and continues with a fresh
                // analyzer.
                SsLogger.ErrorException("Unexpected error while loading your settings", ex, "Competition Analyzer", false);
                _competitionAnalyzer = new CompetitionAnalyzer();
            }
        }

        /// <summary>
        /// After harvesting, the full overlay gives way to the minimized busy indicator, but the
        /// GUI stays disabled until ProcessFinished.
        /// </summary>
        private void ProcessHarvestingCompleted()
        {
            IsAdornerVisible = false;
            IsMinimizedBusyVisible = true;
        }

        private void ProcessFinished()
        {
            IsAdornerVisible = false;
            IsMinimizedBusyVisible = false;
            IsGuiEnabled = true;
        }

        private void ProcessCompetitorChanged(string propertyName)
        {
            // Dispatcher.Invoke runs the refresh on the control's UI thread whichever thread
            // raised the event, and blocks that thread until it completes. The propertyName is
            // ignored: every change refreshes the whole grid.
            Dispatcher.Invoke(new Action(() =>
                                          {
                                              RefreshCompetitorsGrid();
                                          }));

        }

        void RefreshCompetitorsGrid()
        {
            // Shrinking the Name column, forcing a layout pass, then restoring the star width
            // makes the grid re-measure the column against its current content.
            NameColumn.Width = 20; //we need to fit the content
            CompetitorsGrid.UpdateLayout();
            NameColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            // The average covers harvested competitors only and is shown only if every one has a
            // value. E.g. 1200 and 3501 average 2350.5, truncated by the cast to 2350 and shown as
            // "2,350"; any missing value, or no harvested rows, gives "N/A".
            var harvested = _competitionAnalyzer.Competitors.Where(x => !x.UserDefined);
            if (harvested.Count() > 0)
            {
                if (harvested.All(x => x.BacklinksToPage.HasValue))
                {
                    var averageBacklinksToPage = (int)harvested.Average(x => x.BacklinksToPage);

                    BackLinksTextBlock.Text = averageBacklinksToPage.ToString("#,###");
                    return;
                }
            }
            BackLinksTextBlock.Text = "N/A";



        }

        private void CustomCompetitorClick(object sender, RoutedEventArgs e)
        {
            // Hiding the busy control lets the adorner dim the control behind the modal dialog
            // without a busy indicator; both are restored whatever the dialog result. A null
            // ShowDialog result counts as cancel.
            BusyControlVisibility = Visibility.Hidden;
            IsAdornerVisible = true;
            AddCustomCompetitorWindow wnd = new AddCustomCompetitorWindow();
            wnd.Owner = Window.GetWindow(this);

            if (wnd.ShowDialog() ?? false)
            {
                _competitionAnalyzer.AddCustomCompetitor(wnd.Url);
            }
            IsAdornerVisible = false;
            BusyControlVisibility = Visibility.Visible;
        }
        private void Customize_OnClick(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current criteria and location; only on OK are both
            // written back and the columns updated.
            var customizer =  new CustomizeColumns(_competitionAnalyzer.Criterias, _competitionAnalyzer.SearchLocation);
            customizer.Owner = Window.GetWindow(this);
            BusyControlVisibility = Visibility.Hidden;
            IsAdornerVisible = true;
            if(customizer.ShowDialog() ?? false)
            {
                _competitionAnalyzer.SearchLocation = customizer.Location;
                _competitionAnalyzer.Criterias = customizer.Criterias;
                UpdateColumns();



            }

            IsAdornerVisible = false;
            BusyControlVisibility = Visibility.Visible;
            
        }
        /// <summary>
        /// Extends the base toggle to the export, add-competitor and customize buttons, so none of
        /// them can be used while a run is in progress.
        /// </summary>
        protected override bool IsGuiEnabled
        {
            get
            {
                return base.IsGuiEnabled;
            }
            set
            {
                base.IsGuiEnabled = value;
                ExportToCsvLink.IsEnabled = value;
                CustomCompetitorButton.IsEnabled = value;
                CustomCriteriaButton.IsEnabled = value;
            }
        }

        private void UpdateColumns()
        {           
            
            // Each SearchCriterias flag drives one column, shown only when its bit is set. E.g.
            // Criterias = PageRank | DomainAge shows the PageRank and CompetitorAge columns and
            // collapses the other seven.
            var criterias = _competitionAnalyzer.Criterias;
            if ((criterias & SearchCriterias.KeywordInTitle) == SearchCriterias.KeywordInTitle)
                KeywordInTitleColumn.Visibility = Visibility.Visible;
            else
                KeywordInTitleColumn.Visibility = Visibility.Collapsed;
            if ((criterias & SearchCriterias.KeywordInUrl) == SearchCriterias.KeywordInUrl)
                KeywordInUrlColumn.Visibility = Visibility.Visible;
            else
                KeywordInUrlColumn.Visibility = Visibility.Collapsed;

            if ((criterias & SearchCriterias.KeywordInDesc) == SearchCriterias.KeywordInDesc)
                KeywordInDescriptionColumn.Visibility = Visibility.Visible;
            else
                KeywordInDescriptionColumn.Visibility = Visibility.Collapsed;
            if ((criterias & SearchCriterias.KeywordInHeader) == SearchCriterias.KeywordInHeader)
                KeywordInHeaderColumn.Visibility = Visibility.Visible;
            else
                KeywordInHeaderColumn.Visibility = Visibility.Collapsed;

            if ((criterias & SearchCriterias.PageRank) == SearchCriterias.PageRank)
                PageRankColumn.Visibility = Visibility.Visible;
            else
                PageRankColumn.Visibility = Visibility.Collapsed;
            if ((criterias & SearchCriterias.IndexCount) == SearchCriterias.IndexCount)
                IndexCountColumn.Visibility = Visibility.Visible;
            else
                IndexCountColumn.Visibility = Visibility.Collapsed;
            if ((criterias & SearchCriterias.BacklinksToPage) == SearchCriterias.BacklinksToPage)
                BacklinksToPageColumn.Visibility = Visibility.Visible;
            else
                BacklinksToPageColumn.Visibility = Visibility.Collapsed;

            if ((criterias & SearchCriterias.BacklinksToDomain) == SearchCriterias.BacklinksToDomain)
                BacklinksToDomainColumn.Visibility = Visibility.Visible;
            else
                BacklinksToDomainColumn.Visibility = Visibility.Collapsed;
            // The DomainAge flag controls the column named CompetitorAgeColumn.
            if ((criterias & SearchCriterias.DomainAge) == SearchCriterias.DomainAge)
                CompetitorAgeColumn.Visibility = Visibility.Visible;
            else
                CompetitorAgeColumn.Visibility = Visibility.Collapsed;


        }
        public override void ExportToCsv()
        {
            SsUtils.ExportDataGridToCsv(CompetitorsGrid);
    
        }

        /// <summary>
        /// Reads and writes the text box directly; the analyzer's own Keyword changes only when
        /// Start runs.
        /// </summary>
        public override string Keyword
        {
            get
            {
                return KeywordBox.Text;
            }
            set
            {
                KeywordBox.Text = value;
            }
        }

        private void ExportToCsv_OnClick(object sender, RoutedEventArgs e)
        {
            ExportToCsv();
        }

        private void RemoveCompetitor_OnClick(object sender, RoutedEventArgs e)
        {
            // Removes the row from the source collection, which the bound view then reflects.
            // Because the context menu opens only for user-defined rows, only those are removed
            // this way.
            _competitionAnalyzer.Competitors.Remove(CompetitorsGrid.SelectedItem as Competitor);
        }

        private void CompetitorsGrid_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var competitor = CompetitorsGrid.SelectedItem as Competitor;
            // Suppresses the context menu when no row is selected or the selected row was
            // harvested.
            if (competitor == null || !competitor.UserDefined)
                e.Handled = true;
        }

        private void CheckBacklinks_OnClick(object sender, RoutedEventArgs e)
        {
            // The column's LastClickedItem identifies the clicked row; its Url is handed to the
            // backlink checker control.
            var url = (BacklinksToPageColumn.LastClickedItem as Competitor).Url;
            MoveKeywordToControl(ValvoNiaControlType.BacklinkChecker, url);
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            var uri = ((Hyperlink)e.OriginalSource).NavigateUri;
            // Only absolute http or https URIs are launched, through the shell so the default
            // handler opens them.
            if (uri != null && uri.IsAbsoluteUri &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Process.Start(new ProcessStartInfo(uri.ToString()) { UseShellExecute = true });
        }
    }
}
