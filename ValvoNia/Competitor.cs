/*
 * Holds one competitor row for the competition grid and fills it in Analyze. Analyze tests each
 * criteria flag in turn: the three Google counts use the total reported on one harvested page,
 * PageRank and domain age come from SiteInfo, and the four keyword checks share one
 * WebsiteOptimizer run. That run is made only when at least one keyword check is asked for. Every
 * setter goes through Set, which raises PropertyChanged with the property's name, so each value
 * reaches the grid as soon as it is assigned.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ValvoNia
{
    /// <summary>
    /// A competing page for a keyword, with the values the competition analyzer's criteria ask
    /// for. A null value has not been asked for or not been found yet.
    /// </summary>
    [Serializable]
    public class Competitor : INotifyPropertyChanged
    {
        private string m_url;
        private int? m_rank;
        private bool m_userDefined;
        private long? m_backlinksToPage;
        private long? m_backlinksToDomain;
        private int? m_domainAge;
        private int? m_pageRank;
        private long? m_indexCount;
        private bool? m_keywordInTitle;
        private bool? m_keywordInUrl;
        private bool? m_keywordInDesc;
        private bool? m_keywordInHeader;

        public event PropertyChangedEventHandler PropertyChanged;

        public Competitor()
        {
        }

        /// <summary>
        /// The analysis values stay null until Analyze fills the ones its criteria ask for.
        /// </summary>
        public Competitor(string url, int? rank, bool userDefined)
        {
            m_url = url;
            m_rank = rank;
            m_userDefined = userDefined;
        }

        /// <summary>
        /// Fills only the values the criteria ask for: Google's link: and site: counts, the toolbar
        /// PageRank, the domain's age, and the keyword checks read from the page.
        /// </summary>
        public void Analyze(string keyword, SearchCriterias criterias, CancellationToken ct)
        {
            string host = new Uri(Url).Host;
            if (criterias.HasFlag(SearchCriterias.BacklinksToPage))
                BacklinksToPage = Count("link:" + Url, ct);
            if (criterias.HasFlag(SearchCriterias.BacklinksToDomain))
                BacklinksToDomain = Count("link:" + host, ct);
            if (criterias.HasFlag(SearchCriterias.IndexCount))
                IndexCount = Count("site:" + host, ct);
            // The token is checked between groups of remote calls, so a cancelled run throws
            // OperationCanceledException before its next request.
            ct.ThrowIfCancellationRequested();
            if (criterias.HasFlag(SearchCriterias.PageRank))
                PageRank = SiteInfo.GetPageRank(Url);
            ct.ThrowIfCancellationRequested();
            if (criterias.HasFlag(SearchCriterias.DomainAge))
                DomainAge = SiteInfo.GetDomainAge(Url);
            ct.ThrowIfCancellationRequested();

            const SearchCriterias keywordChecks = SearchCriterias.KeywordInTitle | SearchCriterias.KeywordInUrl |
                SearchCriterias.KeywordInDesc | SearchCriterias.KeywordInHeader;
            // For example, criteria of PageRank|DomainAge share no bit with keywordChecks, so the
            // page is never fetched.
            if ((criterias & keywordChecks) == 0)
                return;
            var page = new WebsiteOptimizer(Url, keyword, ct);
            page.Analyze();
            if (criterias.HasFlag(SearchCriterias.KeywordInTitle))
                KeywordInTitle = page.KeywordInTitle;
            if (criterias.HasFlag(SearchCriterias.KeywordInUrl))
                KeywordInUrl = page.KeywordInUrl;
            // The optimizer's meta-tag and H1 results feed the Desc and Header columns.
            if (criterias.HasFlag(SearchCriterias.KeywordInDesc))
                KeywordInDesc = page.KeywordInMetaTag;
            if (criterias.HasFlag(SearchCriterias.KeywordInHeader))
                KeywordInHeader = page.KeywordInH1Tag;
        }

        /// <summary>
        /// Count reads only the first page. When that page has no stats line, ResultsCount keeps
        /// its default, so the count is 0 rather than null.
        /// </summary>
        private static long Count(string query, CancellationToken ct)
        {
            var harvester = new GoogleHarvester(query, GoogleLocations.DefaultLocation, ct);
            harvester.NextResults();
            return harvester.ResultsCount;
        }

        /// <summary>
        /// CallerMemberName supplies the property's name, so setting PageRank raises "PageRank".
        /// The event is raised even when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Url
        {
            get { return m_url; }
            set { Set(ref m_url, value); }
        }

        public int? Rank
        {
            get { return m_rank; }
            set { Set(ref m_rank, value); }
        }

        public bool UserDefined
        {
            get { return m_userDefined; }
            set { Set(ref m_userDefined, value); }
        }

        public long? BacklinksToPage
        {
            get { return m_backlinksToPage; }
            set { Set(ref m_backlinksToPage, value); }
        }

        public long? BacklinksToDomain
        {
            get { return m_backlinksToDomain; }
            set { Set(ref m_backlinksToDomain, value); }
        }

        /// <summary>Whole years since the domain's first archive capture.</summary>
        public int? DomainAge
        {
            get { return m_domainAge; }
            set { Set(ref m_domainAge, value); }
        }

        public int? PageRank
        {
            get { return m_pageRank; }
            set { Set(ref m_pageRank, value); }
        }

        public long? IndexCount
        {
            get { return m_indexCount; }
            set { Set(ref m_indexCount, value); }
        }

        public bool? KeywordInTitle
        {
            get { return m_keywordInTitle; }
            set { Set(ref m_keywordInTitle, value); }
        }

        public bool? KeywordInUrl
        {
            get { return m_keywordInUrl; }
            set { Set(ref m_keywordInUrl, value); }
        }

        public bool? KeywordInDesc
        {
            get { return m_keywordInDesc; }
            set { Set(ref m_keywordInDesc, value); }
        }

        public bool? KeywordInHeader
        {
            get { return m_keywordInHeader; }
            set { Set(ref m_keywordInHeader, value); }
        }
    }
}
