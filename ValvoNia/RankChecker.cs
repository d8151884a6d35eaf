/*
 * Ranks keyword entries against search results on a background task. Start runs RankKeywords,
 * which takes each distinct keyword once and passes it to RankByKeyword; that method reads result
 * pages and lets each matching entry record its rank. Stop only signals the shared token, which is
 * checked between keywords and between pages.
 */
using ValvoNia.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ValvoNia
{
    [Serializable]
    public class RankChecker
    {
        private const string Source = "RankChecker";
        private ObservableCollection<Ranker> m_rankers = new ObservableCollection<Ranker>();
        private CancellationTokenSource m_cts = new CancellationTokenSource();
        private Task m_rankTask;

        public event Action Completed;
        public event Action<string> KeywordChanged;

        public RankChecker()
        {
            SearchDepth = 50;
            SearchLocation = GoogleLocations.DefaultLocation;
        }

        public void Start()
        {
            if (Busy)
                return;

            // A new source is created for each run so that a Stop from an earlier run cannot
            // cancel this one.
            m_cts.Dispose();
            m_cts = new CancellationTokenSource();

            m_rankTask = Task.Factory.StartNew(() => RankKeywords(), m_cts.Token);
            m_rankTask.ContinueWith(t => {
                SsLogger.ErrorException("Unexpected exception occurred while ranking", t.Exception, Source, true);
            }, TaskContinuationOptions.OnlyOnFaulted);
            // This runs after any outcome, including a fault or a cancellation, and Start needs a
            // current synchronization context to schedule it.
            m_rankTask.ContinueWith(t => OnComplete(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void Stop()
        {
            m_cts.Cancel();
        }

        private void RankKeywords()
        {
            List<String> processedKeywords = new List<string>();

            // All ranks are cleared first so that RankByKeyword sees every entry as unranked.
            foreach (Ranker r in RankersList)
                r.Rank = null;

            foreach (Ranker ranker in RankersList)
            {
                m_cts.Token.ThrowIfCancellationRequested();

                if (processedKeywords.Contains(ranker.Keyword))
                    continue;

                // This is raised on the background thread.
                if (KeywordChanged != null)
                    KeywordChanged(ranker.Keyword);

                processedKeywords.Add(ranker.Keyword);
                RankByKeyword(ranker);
            }
        }

        private void RankByKeyword(Ranker ranker)
        {
            GoogleHarvester rankHarvester = new GoogleHarvester(ranker.Keyword, SearchLocation, m_cts.Token);

            // If any entry is enabled, only enabled entries are searched. The query is lazy, so an
            // entry drops out once FindRank gives it a rank.
            var searchingRankers = RankersList.Any(r => r.Enabled) ?
                RankersList.Where(r => r.Keyword == ranker.Keyword && !r.Rank.HasValue && r.Enabled) :
                RankersList.Where(r => r.Keyword == ranker.Keyword && !r.Rank.HasValue);

            // Each step reads one page, so a depth of 50 gives 5 pages.
            for (int i = 0; i < SearchDepth / 10; i++)
            {
                if (!searchingRankers.Any(r => !r.Rank.HasValue) || !rankHarvester.NextResults())
                    break;

                m_cts.Token.ThrowIfCancellationRequested();

                foreach (Ranker r in searchingRankers)
                    r.FindRank(rankHarvester.Results);
            }

            // Only entries that are still unranked get -1.
            foreach (Ranker r in searchingRankers)
                r.Rank = -1;
        }

        private void OnComplete()
        {
            if (Completed != null)
                Completed();
        }

        public ObservableCollection<Ranker> RankersList
        {
            get { return m_rankers; }
        }

        public int SearchDepth { get; set; }

        public GoogleLocation SearchLocation { get; set; }

        public bool Busy
        {
            get
            {
                // A faulted or canceled task counts as completed.
                if (m_rankTask == null || m_rankTask.IsCompleted)
                    return false;

                return true;
            }
        }
    }
}
