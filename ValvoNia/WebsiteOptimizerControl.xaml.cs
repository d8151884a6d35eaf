/*
 * Runs a keyword and page check on a URL in the background and shows the outcome as six checkable
 * items, each paired with a help document. One WebsiteOptimizer object holds the shared state:
 * Load reads it from an XML file in the application folder, Start replaces it with a fresh
 * analysis, Results copies its fields into the text boxes and items, and Save writes it back to
 * the same file. The constructor calls Load before Results, so saved results appear when the
 * control opens. Only one analysis runs at a time, and its continuations return to the UI thread
 * to show results and hide the busy overlay.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ValvoNia.Common;

namespace ValvoNia
{
    /// <summary>
    /// Interaction logic for WebsiteOptimizerControl.xaml
    /// </summary>
    public partial class WebsiteOptimizerControl
    {
        /// <summary>
        /// Created once and never replaced; its token goes to every analysis and to the two UI
        /// continuations.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();
        string _filePath;
        /// <summary>
        /// Null until the first Start; Start checks it to keep a second run from starting while one
        /// is still going.
        /// </summary>
        Task _task;
        /// <summary>
        /// Always replaced rather than mutated here, by Load or Start, and read by Results and
        /// Save.
        /// </summary>
        WebsiteOptimizer _websiteOptimizer;

        OptimizerItem _title;
        OptimizerItem _url;
        OptimizerItem _metaTag;
        OptimizerItem _h1Tag;
        OptimizerItem _altTag;
        OptimizerItem _density;

        public WebsiteOptimizerControl()
        {
            InitializeComponent();

            // Each item gets a caption and a FlowDocument loaded by GetDoc, so a missing or bad
            // resource makes the constructor throw.
            _title = new OptimizerItem(StringResources.LookupString(848758286), GetDoc(StringResources.LookupString(848758291)));
            _url = new OptimizerItem(StringResources.LookupString(848758773), GetDoc(StringResources.LookupString(848758720)));
            _metaTag = new OptimizerItem(StringResources.LookupString(848758696), GetDoc(StringResources.LookupString(848758662)));
            _h1Tag = new OptimizerItem(StringResources.LookupString(848758634), GetDoc(StringResources.LookupString(848758642)));
            _altTag = new OptimizerItem(StringResources.LookupString(848758612), GetDoc(StringResources.LookupString(848758581)));
            _density = new OptimizerItem(StringResources.LookupString(848758549), GetDoc(StringResources.LookupString(848758009)));

            itemsPanel.Children.Add(_title);
            itemsPanel.Children.Add(_url);
            itemsPanel.Children.Add(_metaTag);
            itemsPanel.Children.Add(_h1Tag);
            itemsPanel.Children.Add(_altTag);
            itemsPanel.Children.Add(_density);
            Description = StringResources.LookupString(848757955);
            Header = StringResources.LookupString(848757955);
            Help = StringResources.LookupString(848757931);
            // Save and Load both use this path, so they share one file.
            _filePath = Path.Combine(SsUtils.ApplicationFolder, StringResources.LookupString(848757830));
            // Load must come first, because Results reads _websiteOptimizer and would find it null
            // otherwise.
            Load();
            Results();
        }

        public override void Start()
        {
            if (string.IsNullOrWhiteSpace(keywordTextBox.Text))
            {
                SsUtils.WarningBox(StringResources.LookupString(848757803));
                return;
            }

            if (!SsUtils.IsUrlValid(urlTextBox.Text))
            {
                SsUtils.WarningBox(StringResources.LookupString(848757767));
                return;
            }

            // While a run is still going, a second call does nothing and gives no message.
            if (_task == null || _task.IsCompleted)
            {
                ClearResults();
                // _websiteOptimizer is replaced before the task starts, so Results() later reads
                // this run's object, not the loaded one.
                _websiteOptimizer = new WebsiteOptimizer(urlTextBox.Text, keywordTextBox.Text, _cts.Token);
                _task = Task.Factory.StartNew(delegate { _websiteOptimizer.Analyze(); });
                // This continuation has no scheduler, so logging runs on a pool thread and only
                // when Analyze threw.
                _task.ContinueWith(delegate(Task t)
                    {
                        SsLogger.ErrorException(StringResources.LookupString(848758099), t.Exception,
                            StringResources.LookupString(848758030), true);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                // Results touches controls, so it is scheduled on the synchronization context
                // captured here, which is the one Start runs on.
                _task.ContinueWith(delegate { Results(); }, _cts.Token, TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
                // TaskContinuationOptions.None hides the overlay whether the run succeeded or
                // failed; both UI continuations are canceled instead of run if _cts is canceled
                // first.
                _task.ContinueWith(delegate { IsAdornerVisible = false; }, _cts.Token, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
                BusyDescription = StringResources.LookupString(848758271);
                IsAdornerVisible = true;
            }
        }

        protected override void Save()
        {
            // File.Create overwrites any earlier file, so only the latest object is kept.
            using (var stream = File.Create(_filePath))
            {
                var s = new System.Xml.Serialization.XmlSerializer(typeof (WebsiteOptimizer));
                s.Serialize(stream, _websiteOptimizer);
            }
        }

        protected override void Load()
        {
            try
            {
                // With no saved file, an empty object is used, so Results finds no TargetUrl and
                // shows nothing.
                if (File.Exists(_filePath))
                {
                    var s = new System.Xml.Serialization.XmlSerializer(typeof (WebsiteOptimizer));
                    using (var stream = File.Open(_filePath, FileMode.Open))
                    {
                        _websiteOptimizer = s.Deserialize(stream) as WebsiteOptimizer;
                    }
                }
                else
                {
                    _websiteOptimizer = new WebsiteOptimizer();
                }
            }
            catch (Exception)
            {
                _websiteOptimizer = new WebsiteOptimizer();
            }
        }

        private void Results()
        {
            // A run on a blank URL is refused by Start, so a blank TargetUrl means no result to
            // show and the controls are left as they are.
            if (!string.IsNullOrWhiteSpace(_websiteOptimizer.TargetUrl))
            {
                Header = StringResources.LookupString(848758208) + _websiteOptimizer.TargetUrl;

                urlTextBox.Text = _websiteOptimizer.TargetUrl;
                keywordTextBox.Text = _websiteOptimizer.Keyword;
                _title.Checked = _websiteOptimizer.KeywordInTitle;
                _title.Value = _websiteOptimizer.Title;
                _url.Checked = _websiteOptimizer.KeywordInUrl;
                _url.Value = _websiteOptimizer.TargetUrl;
                _metaTag.Checked = _websiteOptimizer.KeywordInMetaTag;
                _metaTag.Value = _websiteOptimizer.MetaDescription;
                _h1Tag.Checked = _websiteOptimizer.KeywordInH1Tag;
                _h1Tag.Value = _websiteOptimizer.H1Tag;
                _altTag.Checked = _websiteOptimizer.KeywordInImageAltTag;
                _altTag.Value = _websiteOptimizer.ImageAltTag;
                _density.Checked = _websiteOptimizer.KeywordDensity;
                // The percent value is joined to a suffix string before it is shown.
                _density.Value = _websiteOptimizer.KeywordDensityPercent + StringResources.LookupString(848758181);
            }
        }

        private void ClearResults()
        {
            // All six check states are set to null before a new run, so marks from the previous
            // run are not shown while it is going.
            _title.Checked = null;
            _url.Checked =
            _metaTag.Checked =
            _h1Tag.Checked =
            _altTag.Checked =
            _density.Checked =
            null;
        }

        private FlowDocument GetDoc(string fileName)
        {
            // The file name is put into a format string to build the resource URI.
            var uri = new Uri(string.Format(StringResources.LookupString(848758205), fileName), UriKind.RelativeOrAbsolute);

            var sri = Application.GetResourceStream(uri);

            // The cast with as gives null when the loaded root is not a FlowDocument; the stream
            // is closed only once loading has finished.
            var doc = System.Windows.Markup.XamlReader.Load(sri.Stream) as FlowDocument;
            sri.Stream.Close();

            return doc;
        }
    }
}
