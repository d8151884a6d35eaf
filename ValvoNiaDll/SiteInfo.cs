using System;
using System.Globalization;
using System.Text.RegularExpressions;
using SimpleBrowser;

namespace ValvoNia
{
    /// <summary>
    /// Google's toolbar PageRank of a page, and the age of a domain from its first web archive
    /// capture.
    /// </summary>
    public static class SiteInfo
    {
        /// <summary>The toolbar's "Rank_1:1:N" answer for url; null when it gives none.</summary>
        public static int? GetPageRank(string url)
        {
            Match rank = Regex.Match(Fetch("http://toolbarqueries.google.com/tbr?client=navclient-auto&features=Rank&q=info:" + Uri.EscapeDataString(url)), @"Rank_\d+:\d+:(\d+)");
            return rank.Success ? int.Parse(rank.Groups[1].Value) : (int?)null;
        }

        /// <summary>Whole years since the first capture of url's host; null when there is none.</summary>
        public static int? GetDomainAge(string url)
        {
            // A capture line: urlkey timestamp original mimetype statuscode digest length.
            string[] capture = Fetch("http://web.archive.org/cdx/search/cdx?limit=1&url=" + new Uri(url).Host).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            DateTime first;
            if (capture.Length < 2 || !DateTime.TryParseExact(capture[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out first))
                return null;
            DateTime today = DateTime.Today;
            int years = today.Year - first.Year;
            return first.Date > today.AddYears(-years) ? years - 1 : years;
        }

        private static string Fetch(string url)
        {
            var browser = new Browser();
            browser.Navigate(url);
            browser.ThrowLastException();
            return browser.Text;
        }
    }
}
