/*
 * Runs two background jobs over Google results. Start harvests link: results page by page and adds
 * a Backlink, with its anchor text, for each new URL. GetPageRanks later fills PageRank on a
 * snapshot of the first entries. Both jobs go through Run, which starts the work with a fresh
 * token from NewToken and raises Completed when the task ends, whether it finished, faulted (and
 * was logged) or was cancelled; Stop cancels the current token. Adds to Backlinks go through the
 * scheduler captured in Start, while BacklinkChanged and PageRank changes are raised on the worker
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using SimpleBrowser;
using ValvoNia.Common;

namespace ValvoNia
{
    /// <summary>
    /// Finds the pages that link to a URL, with the text of each link, and their PageRanks.
    /// Backlinks changes on the context that called Start, since a grid shows it.
    /// </summary>
    [Serializable]
    public class BacklinkAnalyzer
    {
        private const string Source = "Backlink Analyzer";
        private ObservableCollection<Backlink> m_backlinks = new ObservableCollection<Backlink>();
        private CancellationTokenSource m_cts = new CancellationTokenSource();

        public event Action BacklinkChanged;
        public event Action Completed;

        public string Url { get; set; }

        public ObservableCollection<Backlink> Backlinks
        {
            get { return m_backlinks; }
            set { m_backlinks = value; }
        }

        /// <summary>
        /// Sets Url, then harvests Google's link:url results on a task and adds a Backlink for each
        /// page; Completed is raised at the end, however the run ends.
        /// </summary>
        public void Start(string url)
        {
            Url = url;
            Backlinks.Clear();
            // FromCurrentSynchronizationContext throws when the calling thread has no
            // synchronization context, so Start must be called from a thread that has one, such as
            // the UI thread.
            TaskScheduler ui = TaskScheduler.FromCurrentSynchronizationContext();
            // This run gets its own token source, so a later Stop cancels this run.
            CancellationToken ct = NewToken();
            Run(() =>
            {
                Uri target = new Uri(url.GetValidUrl());
                var harvester = new GoogleHarvester("link:" + url, GoogleLocations.DefaultLocation, ct);
                // Results keeps every URL from all pages, so read counts the ones already handled.
                // For example, after page one read is 10, page two grows Results to 20, and
                // Skip(10) yields only the 10 new URLs.
                int read = 0;
                // The loop ends on the first page that yields no URLs.
                while (harvester.NextResults())
                {
                    foreach (string page in harvester.Results.Skip(read))
                    {
                        ct.ThrowIfCancellationRequested();
                        var backlink = new Backlink { Url = page, AnchorText = AnchorText(page, target) };
                        // Waiting blocks the worker until the UI thread has added the item, so
                        // rows appear in harvest order and BacklinkChanged fires after the add.
                        Task.Factory.StartNew(() => Backlinks.Add(backlink), ct, TaskCreationOptions.None, ui).Wait();
                        RaiseBacklinkChanged();
                    }
                    read = harvester.Results.Length;
                }
            }, ct);
        }

        /// <summary>Fills PageRank for up to max backlinks, then raises Completed.</summary>
        public void GetPageRanks(int max)
        {
            CancellationToken ct = NewToken();
            // The snapshot is taken on the calling thread, so the worker never enumerates the
            // observable collection. A max larger than the count takes all entries, and a max of
            // zero takes none, yet Completed is still raised.
            Backlink[] backlinks = Backlinks.Take(max).ToArray();
            Run(() =>
            {
                foreach (Backlink backlink in backlinks)
                {
                    ct.ThrowIfCancellationRequested();
                    backlink.PageRank = SiteInfo.GetPageRank(backlink.Url);
                    RaiseBacklinkChanged();
                }
            }, ct);
        }

        public void Stop()
        {
            m_cts.Cancel();
        }

        private CancellationToken NewToken()
        {
            m_cts.Dispose();
            m_cts = new CancellationTokenSource();
            return m_cts.Token;
        }

        /// <summary>
        /// ContinueWith with no options runs after success, fault and cancellation alike, so
        /// Completed is always raised.
        /// </summary>
        private void Run(Action work, CancellationToken ct)
        {
            Task.Factory.StartNew(work, ct).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    SsLogger.ErrorException("Backlink analysis failed", t.Exception, Source);
                if (Completed != null)
                    Completed();
            });
        }

        /// <summary>The text of page's first link to target (to any page of its host when target has no path).</summary>
        private static string AnchorText(string page, Uri target)
        {
            var browser = new Browser();
            // A failed navigation gives a null anchor text instead of an exception.
            if (!browser.Navigate(page))
                return null;
            foreach (HtmlResult anchor in browser.FindAll("a"))
            {
                Uri link;
                if (Uri.TryCreate(new Uri(page), anchor.GetAttribute("href") ?? string.Empty, out link) && (target.AbsolutePath == "/"
                    ? string.Equals(link.Host, target.Host, StringComparison.OrdinalIgnoreCase)
                    : string.Equals(link.AbsoluteUri.TrimEnd('/'), target.AbsoluteUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)))
                    return anchor.Value;
            }
            return null;
        }

        private void RaiseBacklinkChanged()
        {
            if (BacklinkChanged != null)
                BacklinkChanged();
        }
    }

    /// <summary>
    /// Only PageRank raises PropertyChanged, because Url and AnchorText are set before the row is
    /// added to the grid.
    /// </summary>
    [Serializable]
    public class Backlink : INotifyPropertyChanged
    {
        private int? m_pageRank;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; set; }

        public string AnchorText { get; set; }

        public int? PageRank
        {
            get { return m_pageRank; }
            set
            {
                m_pageRank = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PageRank"));
            }
        }
    }
}
