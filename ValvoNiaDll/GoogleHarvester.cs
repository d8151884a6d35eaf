using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SimpleBrowser;

namespace ValvoNia
{
    /// <summary>
    /// Reads Google's results for a keyword, ten a page, one page a call of NextResults.
    /// </summary>
    public class GoogleHarvester
    {
        private readonly string _keyword;
        private readonly GoogleLocation _location;
        private readonly CancellationToken _ct;
        private readonly List<string> _results = new List<string>();
        private int _page;

        public GoogleHarvester(string keyword, GoogleLocation location, CancellationToken ct)
        {
            _keyword = keyword;
            _location = location;
            _ct = ct;
        }

        /// <summary>
        /// Fetches the next page of results and adds its URLs to Results; false when the page holds
        /// none.
        /// </summary>
        public bool NextResults()
        {
            _ct.ThrowIfCancellationRequested();
            var browser = new Browser();
            browser.Navigate(string.Format("http://www.google.com/search?q={0}&gl={1}&start={2}",
                Uri.EscapeDataString(_keyword), _location.Value, _page * 10));
            browser.ThrowLastException();
            _ct.ThrowIfCancellationRequested();
            _page++;

            // "About 1,230 results": the number of results Google reports.
            Match count = Regex.Match(browser.Find("div", FindBy.Id, "resultStats").Value ?? string.Empty, @"\d[\d,.]*");
            if (count.Success)
                ResultsCount = long.Parse(Regex.Replace(count.Value, @"\D", string.Empty));

            var urls = browser.Select("//h3[@class='r']/a").Select(a => a.GetAttribute("href")).ToList();
            _results.AddRange(urls);
            return urls.Count > 0;
        }

        /// <summary>Every URL harvested so far, in order.</summary>
        public string[] Results
        {
            get { return _results.ToArray(); }
        }

        /// <summary>The number of results the last page read reports.</summary>
        public long ResultsCount { get; private set; }
    }
}
