/*
 * Tests the search harvester and site metrics against a local folder of fake web pages built by
 * WebFolder.Page, whose returned addresses are compared with harvested results. Each test builds
 * its pages first. It then either drives GoogleHarvester through NextResults and reads Results and
 * ResultsCount, or calls SiteInfo directly, so counts, rank and age come only from those pages and
 * their file times.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ValvoNia.Tests
{
    public class WebTests
    {
        private static readonly GoogleLocation Us = new GoogleLocation { Description = "United States", Value = "us" };

        [Fact]
        public void HarvesterReadsEveryPageInOrderAndStopsPastTheLast()
        {
            // More occurrences of the word rank a page higher: page i holds it 20 - i times.
            var urls = Enumerable.Range(0, 15).Select(i => WebFolder.Page("harvest.test", "p" + i + ".html",
                "<html><body>" + string.Concat(Enumerable.Repeat("zebrafinch ", 20 - i)) + "</body></html>")).ToArray();
            var harvester = new GoogleHarvester("zebrafinch", Us, CancellationToken.None);

            // The first call yields the ten best-ranked pages, p0 to p9, while ResultsCount
            // already reports all 15 matches.
            Assert.True(harvester.NextResults());
            Assert.Equal(urls.Take(10), harvester.Results);
            Assert.Equal(15, harvester.ResultsCount);
            // The second call appends the remaining five, so Results holds all 15 in rank order
            // rather than only the new batch.
            Assert.True(harvester.NextResults());
            Assert.Equal(urls, harvester.Results);
            // No pages remain, so the call returns false and leaves Results at 15 entries.
            Assert.False(harvester.NextResults());
            Assert.Equal(15, harvester.Results.Length);
        }

        [Fact]
        public void KeywordThatMatchesNoPageEndsAtOnce()
        {
            var harvester = new GoogleHarvester("nosuchwordanywhere", Us, CancellationToken.None);

            // With no match, the very first call reports false, leaving Results empty and the
            // count at zero.
            Assert.False(harvester.NextResults());
            Assert.Empty(harvester.Results);
            Assert.Equal(0, harvester.ResultsCount);
        }

        [Fact]
        public void SiteAndLinkCountsPageRankAndDomainAgeComeFromThePages()
        {
            string target = WebFolder.Page("target.test", "deep/page.html", "<html><title>t</title></html>");
            WebFolder.Page("target.test", "index.html", "<html>home</html>");
            WebFolder.Page("fan1.test", "index.html", "<a href=\"" + target + "\">deep</a>");
            WebFolder.Page("fan2.test", "a.html", "<a href=\"http://target.test/deep/page.html\">deep</a>");
            WebFolder.Page("fan2.test", "b.html", "<a href=\"http://target.test/\">home</a>");
            // Backdating target.test's files by three years and six months should make
            // GetDomainAge report 3, so the age is taken in whole years rounded down.
            foreach (string file in Directory.EnumerateFiles(Path.Combine(WebFolder.Root, "target.test"), "*", SearchOption.AllDirectories))
                File.SetLastWriteTime(file, DateTime.Now.AddYears(-3).AddMonths(-6));

            Assert.Equal(2, Count("site:target.test"));
            // Only fan1 and fan2/a.html link to the exact deep URL, giving 2. The host-wide query
            // also counts b.html's link to the root, giving 3.
            Assert.Equal(2, Count("link:" + target));
            Assert.Equal(3, Count("link:target.test"));
            Assert.Equal(2, SiteInfo.GetPageRank(target));
            Assert.Equal(0, SiteInfo.GetPageRank("http://nobody-links.test/"));
            Assert.Equal(3, SiteInfo.GetDomainAge(target));
            Assert.Null(SiteInfo.GetDomainAge("http://unknown-host.test/"));
        }

        /// <summary>
        /// Fetches just one page of results and returns the total match count, not the number of
        /// results on that page.
        /// </summary>
        private static long Count(string query)
        {
            var harvester = new GoogleHarvester(query, Us, CancellationToken.None);
            harvester.NextResults();
            return harvester.ResultsCount;
        }
    }
}
