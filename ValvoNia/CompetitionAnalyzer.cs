/*
 * Runs a competitor analysis for a keyword as a chain of tasks that share one cancellation source.
 * Harvesting starts on the thread pool, the harvested URLs are added to Competitors on the
 * synchronization context captured by Start, each competitor is then analyzed in parallel on the
 * default scheduler, and Completed is raised back on that context. Start has to be called from a
 * thread with a synchronization context, such as the UI thread. User-defined competitors stay in
 * the list across runs, while harvested ones are removed at each Start. Stop only signals the
 * shared token, and each stage checks it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml.Serialization;

using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using ValvoNia.Common;
using System.ComponentModel;

namespace ValvoNia {
    [Serializable]
    public class CompetitionAnalyzer {
        #region Constructor
        public CompetitionAnalyzer() {
            this.Criterias = SearchCriterias.All;
            this.SearchLocation = GoogleLocations.DefaultLocation;
        }
        #endregion

        #region Variables
        /// <summary>
        /// Source label passed with every logged error.
        /// </summary>
        const string Source = "Competition Analyzer";

        private ObservableCollection<Competitor> m_competitors = new ObservableCollection<Competitor>();
        /// <summary>
        /// One source per run, read by every stage; Start replaces it, so Stop always cancels the
        /// latest run.
        /// </summary>
        CancellationTokenSource m_cts = new CancellationTokenSource();

        #region Tasks
        private Task<string[]> m_harvestTask;
        private Task m_fillListTask;
        private Task m_analyzeTask;
        #endregion

        private string m_keyword;
        private SearchCriterias m_criterias;
        private GoogleLocation m_searchLocation;
        #endregion

        #region Methods
        #region Public
        /// <summary>
        /// Calls made while a run is still busy are ignored, not queued.
        /// </summary>
        public void Start(string keyword) {
            if (!this.Busy) {
                this.Keyword = keyword;
                // Busy was false, so every stage of the previous run has ended before its source
                // is disposed.
                this.m_cts.Dispose();
                this.m_cts = new CancellationTokenSource();
                this.Clear();

                this.m_harvestTask = Task.Factory.StartNew(() => {
                    var harvester = new GoogleHarvester(keyword, this.SearchLocation, this.m_cts.Token);
                    harvester.NextResults();
                    return harvester.Results;
                }, this.m_cts.Token);
                this.m_harvestTask.ContinueWith(task => SsLogger.ErrorException("Harvest error", task.Exception, Source, true), TaskContinuationOptions.OnlyOnFaulted);

                // Runs on the context captured here, so collection changes reach bound views on
                // their own thread. Ranks count from one: the third URL becomes rank 3.
                this.m_fillListTask = this.m_harvestTask.ContinueWith(task => {
                    for (int i = 0; i < task.Result.Length; i++) {
                        var competitor = new Competitor(task.Result[i], i + 1, false);
                        competitor.PropertyChanged += this.OnCompetitorPropertyChanged;
                        this.m_competitors.Add(competitor);
                    }
                    this.RaiseHarvestingCompleted();
                }, this.m_cts.Token, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.LazyCancellation, TaskScheduler.FromCurrentSynchronizationContext());
                this.m_fillListTask.ContinueWith(task => SsLogger.ErrorException("Fill list error", task.Exception, Source, true), TaskContinuationOptions.OnlyOnFaulted);

                // Analyzes every competitor, user-defined ones included, and passes each one as
                // task state so the failure log can name its Url.
                this.m_analyzeTask = this.m_fillListTask.ContinueWith(task => {
                    List<Task> tasks = new List<Task>();
                    try {
                        foreach (var competitor in this.m_competitors) {
                            this.m_cts.Token.ThrowIfCancellationRequested();
                            var analysis = Task.Factory.StartNew(comp => (comp as Competitor).Analyze(keyword, this.Criterias, this.m_cts.Token), competitor, this.m_cts.Token);
                            analysis.ContinueWith(failed => SsLogger.ErrorException("Analyzing url " + (failed.AsyncState as Competitor).Url, failed.Exception, Source, false), TaskContinuationOptions.OnlyOnFaulted);
                            tasks.Add(analysis);
                        }
                        // WaitAll throws if any analysis faulted or was cancelled. When Stop
                        // caused it, the catch rethrows as a cancellation with the run's token, so
                        // the stage ends Canceled and is not logged as an analyze error.
                        Task.WaitAll(tasks.ToArray());
                    } catch {
                        if (this.m_cts.IsCancellationRequested) {
                            throw new OperationCanceledException(this.m_cts.Token);
                        } else {
                            throw;
                        }
                    }
                }, this.m_cts.Token, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.LazyCancellation, TaskScheduler.Default);
                this.m_analyzeTask.ContinueWith(task => SsLogger.ErrorException("Analyze error", task.Exception, Source, false), TaskContinuationOptions.OnlyOnFaulted);

                // Raised once, when the last stage has ended, whether it completed, failed or was
                // cancelled. LazyCancellation keeps each stage from ending before the one it follows.
                this.m_analyzeTask.ContinueWith(task => this.RaiseCompleted(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Returns at once; Completed is still raised once the chain winds down.
        /// </summary>
        public void Stop() {
            this.m_cts.Cancel();
        }
        #endregion

        private void RaiseHarvestingCompleted() {
            // Copying the handler first keeps a handler removed by another thread from being
            // called as null.
            var handler = this.HarvestingCompleted;
            if (handler != null) {
                handler();
            }
        }

        private void RaiseCompleted() {
            var handler = this.Completed;
            if (handler != null) {
                handler();
            }
        }

        /// <summary>
        /// Puts the new unranked, user-defined entry first and keeps the rest in their order: with
        /// [A, B], adding C gives [C, A, B]. UserDefined lets it survive Clear.
        /// </summary>
        public void AddCustomCompetitor(string url) {
            var tempList = new List<Competitor>(this.m_competitors);
            this.m_competitors.Clear();
            Competitor competitor = new Competitor(url, null, true);
            this.m_competitors.Add(competitor);
            competitor.PropertyChanged += this.OnCompetitorPropertyChanged;
            foreach (var item in tempList) {
                this.m_competitors.Add(item);
            }
        }

        /// <summary>
        /// Removes harvested entries one at a time, unhooking each before removal so old entries no
        /// longer forward changes. [U, B, C] with only U user-defined leaves [U].
        /// </summary>
        private void Clear() {
            while (this.m_competitors.Any(x => !x.UserDefined)) {
                this.m_competitors.First(x => !x.UserDefined).PropertyChanged -= this.OnCompetitorPropertyChanged;
                this.m_competitors.Remove(this.m_competitors.First(x => !x.UserDefined));
            }
        }

        /// <summary>
        /// Forwards only the property name, not which competitor changed.
        /// </summary>
        private void OnCompetitorPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (this.CompetitorChanged != null) {
                this.CompetitorChanged(e.PropertyName);
            }
        }
        #endregion

        #region Properties
        public string Keyword {
            get {
                return m_keyword;
            }
            set {
                m_keyword = value;
            }
        }

        public ObservableCollection<Competitor> Competitors {
            get {
                return m_competitors;
            }
            set {
                m_competitors = value;
            }
        }

        public SearchCriterias Criterias {
            get {
                return m_criterias;
            }
            set {
                m_criterias = value;
            }
        }

        public GoogleLocation SearchLocation {
            get {
                return this.m_searchLocation;
            }
            set {
                this.m_searchLocation = value;
            }
        }

        /// <summary>
        /// A read-only state of the running tasks, so it is kept out of XML.
        /// </summary>
        [XmlIgnore]
        public bool Busy {
            get {
                // True while any stage exists and has not ended; IsCompleted also counts faulted
                // and cancelled tasks. Before the first Start all three are null, so it is false.
                return !(this.m_harvestTask == null || this.m_harvestTask.IsCompleted) || !(this.m_fillListTask == null || this.m_fillListTask.IsCompleted) || !(this.m_analyzeTask == null || this.m_analyzeTask.IsCompleted);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised on whatever thread the competitor raised PropertyChanged.
        /// </summary>
        public event Action<string> CompetitorChanged;
        /// <summary>
        /// Raised only when harvesting succeeded and the run was not cancelled.
        /// </summary>
        public event Action HarvestingCompleted;
        public event Action Completed;
        #endregion
    }
}
