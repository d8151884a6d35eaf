/*
 * Hosts the rank-checking screen: a grid of keyword and URL pairs backed by a RankChecker whose
 * state is saved to and loaded from an XML cache file in the application folder. The constructor
 * loads that state, binds the grid to RankersList, and ties a select-all checkbox to every
 * ranker's Enabled flag through a MultiBinding. Ranker_New and Ranker_Removed rebuild that
 * MultiBinding each time the list changes. Start and Stop hand control to RankChecker, whose
 * KeywordChanged and Completed events drive the busy overlay. The remaining handlers add and
 * remove rows, open links and searches through the shell, export the grid to CSV and edit search
 * settings in a modal window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml.Serialization;
using System.Windows.Documents;
using ValvoNia.Common;

namespace ValvoNia
{
    /// <summary>
    /// Interaction logic for RankChecker.xaml
    /// </summary>
    public partial class RankCheckerControl
    {
        /// <summary>
        /// Path of the XML cache that Save writes and Load reads; it is set before the constructor
        /// calls Load.
        /// </summary>
        readonly string _saveStateFilename;
        RankChecker _rankChecker;
        /// <summary>
        /// Most recent select-all MultiBinding. A binding that has already been applied cannot be
        /// changed, so each rebuild copies the bindings from this one into a fresh MultiBinding.
        /// </summary>
        MultiBinding _lastMultiBinding = new MultiBinding();

        public RankCheckerControl()
        {
            InitializeComponent();
            Description = "RankChecker";
            Header = "RankChecker";
            Help = "http://www.valvonia.com/products-rank-checker-help";
            // Cache results
            _saveStateFilename = Path.Combine(SsUtils.ApplicationFolder, "rankchecker.cache");
            // Must run before anything below touches _rankChecker. Any failure leaves an empty
            // RankChecker rather than null.
            Load();
            RankGrid.ItemsSource = _rankChecker.RankersList;
            // Starts disabled; Ranker_New enables it once any loaded ranker is bound, so an empty
            // list leaves it off.
            SelectAllCheckBox.IsEnabled = false;
            foreach (Ranker ranker in _rankChecker.RankersList)
                Ranker_New(ranker);
            _rankChecker.Completed += delegate
            {
                IsAdornerVisible = false;
            };
            _rankChecker.KeywordChanged += delegate(string s)
            {
                // Marshals the text update onto the control's dispatcher, so the event can be
                // raised from a thread other than the UI thread.
                Dispatcher.Invoke(new Action(() => BusyDescription = string.Concat("Checking: ", s, "...")));
            };
        }

        public override void Start()
        {
            // An empty list shows a warning and starts neither the checker nor the overlay.
            if (_rankChecker.RankersList.Count == 0)
            {
                SsUtils.WarningBox("You have not added any urls to the list.");
                return;
            }
            _rankChecker.Start();
            BusyDescription = "Checking ranks, please wait...";
            // The overlay stays up until the Completed handler set in the constructor hides it.
            IsAdornerVisible = true;
        }

        public override void Stop()
        {
            _rankChecker.Stop();
        }

        protected override void Save()
        {
            // File.Create truncates any earlier cache, so each save replaces the whole stored
            // state.
            using (var writer = File.Create(_saveStateFilename))
            {
                var serializer = new XmlSerializer(typeof(RankChecker));
                serializer.Serialize(writer, _rankChecker);
            }
        }

        protected override void Load()
        {
            try
            {
                // A missing file gives a fresh RankChecker, the same result as a read or parse
                // error.
                if (File.Exists(_saveStateFilename))
                {
                    var serializer = new XmlSerializer(typeof(RankChecker));
                    using (var file = File.Open(_saveStateFilename, FileMode.Open))
                        _rankChecker = serializer.Deserialize(file) as RankChecker;
                }
                else
                    _rankChecker = new RankChecker();
            }
            catch
            {
                _rankChecker = new RankChecker();
            }
        }

        /// <summary>
        /// Adds the CheckAllConverter for the Enabled property of a new Ranker
        /// </summary>
        /// <param name="ranker"></param>
        private void Ranker_New(Ranker ranker)
        {
            var multiBinding = new MultiBinding { Converter = new CheckAllConverter() };
            // Copies every earlier Enabled binding and appends this ranker's. With three rankers,
            // for example, the checkbox ends up bound to three Enabled values fed to
            // CheckAllConverter.
            foreach (Binding binding in _lastMultiBinding.Bindings)
                multiBinding.Bindings.Add(binding);
            multiBinding.Bindings.Add(new Binding("Enabled") { Source = ranker });
            // Remove binding otherwise we get exception
            if(BindingOperations.IsDataBound(SelectAllCheckBox,ToggleButton.IsCheckedProperty))
                BindingOperations.ClearBinding(SelectAllCheckBox, ToggleButton.IsCheckedProperty);
            SelectAllCheckBox.SetBinding(ToggleButton.IsCheckedProperty, multiBinding);
            SelectAllCheckBox.IsEnabled = true;
            // Kept so the next add or remove can start from the current set of bindings.
            _lastMultiBinding = multiBinding;
        }

        /// <summary>
        /// Removes the CheckAllConverter binding for the Enabled property of a removed Ranker 
        /// </summary>
        /// <param name="ranker"></param>
        private void Ranker_Removed(Ranker ranker)
        {
            var multiBinding = new MultiBinding { Converter = new CheckAllConverter() };
            foreach (Binding binding in _lastMultiBinding.Bindings)
                multiBinding.Bindings.Add(binding);
            // Matches on the binding's Source reference, so only the binding for this exact Ranker
            // instance is dropped; a ranker with no binding leaves the set unchanged.
            var existing = multiBinding.Bindings.FirstOrDefault(b => ((Binding)b).Source == ranker);
            if (existing != null)
                multiBinding.Bindings.Remove(existing);
            // Cleared unconditionally, so the checkbox is left unbound once the last ranker is
            // removed.
            BindingOperations.ClearBinding(SelectAllCheckBox, ToggleButton.IsCheckedProperty);
            // Check if we can bind the CheckAllConverter converter again
            if (multiBinding.Bindings.Count > 0)
                SelectAllCheckBox.SetBinding(ToggleButton.IsCheckedProperty, multiBinding);
            // Otherwise disable the SelectAllCheckBox
            else
                SelectAllCheckBox.IsEnabled = false;
            _lastMultiBinding = multiBinding;
        }

        public override void ExportToCsv()
        {
            SsUtils.ExportDataGridToCsv(RankGrid);
        }

        private void Hyperlink_Open_OnClick(object sender, RoutedEventArgs e)
        {
            var uri = ((Hyperlink)e.OriginalSource).NavigateUri;
            // UseShellExecute hands the URI to the shell, which opens it with the default handler.
            Process.Start(new ProcessStartInfo(uri.ToString()) { UseShellExecute = true });
        }

        private void MenuItem_SearchGoogle_Click(object sender, RoutedEventArgs e)
        {
            var keyword = (MenuColumn.LastClickedItem as Ranker).Keyword;
            // The keyword is escaped for the query string; a null keyword becomes an empty query.
            Process.Start(new ProcessStartInfo(string.Format("http://google.com/search?q={0}", Uri.EscapeDataString(keyword ?? string.Empty))) { UseShellExecute = true });
        }

        private void HyperlinkExportCsv_OnClick(object sender, RoutedEventArgs e)
        {
            ExportToCsv();
        }

        private void ButtonAdd_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(KeywordTextBox.Text))
            {
                SsUtils.WarningBox("Please enter a keyword to rank for.");
                return;
            }
            if (!SsUtils.IsUrlValid(UrlTextBox.Text))
            {
                SsUtils.WarningBox("You entered an invalid url.");
                return;
            }
            // The URL is stored in the form GetValidUrl returns, and that form is what the
            // duplicate test below compares.
            var newRanker = new Ranker { Url = SsUtils.GetValidUrl(UrlTextBox.Text), Keyword = KeywordTextBox.Text };
            // Exact, case-sensitive match on both keyword and URL; an existing pair is skipped
            // silently, with no warning.
            if (_rankChecker.RankersList.FirstOrDefault(r => r.Keyword == newRanker.Keyword && r.Url == newRanker.Url) == null)
            {
                _rankChecker.RankersList.Add(newRanker);
                Ranker_New(newRanker);
            }
        }

        private void Hyperlink_Properties_OnClick(object sender, RoutedEventArgs e)
        {
            var properties = new RankCheckerPropertiesWindow(_rankChecker.SearchDepth, _rankChecker.SearchLocation);
            properties.Owner = Window.GetWindow(this);
            // Hides the busy indicator so the overlay only blocks the control while the modal
            // window is open; both are restored after it closes.
            BusyControlVisibility = Visibility.Hidden;
            IsAdornerVisible = true;
            bool? dialogResult = properties.ShowDialog();
            // Settings change only when the window returns true; cancelling or closing it keeps
            // the current location and depth.
            if (dialogResult == true)
            {
                _rankChecker.SearchLocation = properties.Location;
                _rankChecker.SearchDepth = properties.SearchDepth;
            }
            IsAdornerVisible = false;
            BusyControlVisibility = Visibility.Visible;
        }

        private void Column_Url_OnCopyingCellClipboardContent(object sender, DataGridCellClipboardEventArgs e)
        {
            var ranker = e.Item as Ranker;
            // Copies the raw Url rather than the cell's displayed content.
            e.Content = ranker.Url;
        }

        private void ButtonRemove_OnClick(object sender, RoutedEventArgs e)
        {
            // Each pass unbinds the selected ranker before removing it, because after removal
            // SelectedItem points to another item. The loop ends only once removals from
            // RankersList have emptied the grid's selection.
            while (RankGrid.SelectedItems.Count > 0)
            {
                Ranker_Removed(RankGrid.SelectedItem as Ranker);
                _rankChecker.RankersList.Remove(RankGrid.SelectedItem as Ranker);
            }
        }
    }
}
