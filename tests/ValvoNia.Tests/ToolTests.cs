using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

namespace ValvoNia.Tests
{
    public class ToolTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        public ToolTests()
        {
            // The program's dispatcher gives the tools a synchronization context to continue on.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        [Fact]
        public void RankCheckerRanksOverAllPagesAndSearchesOnlyTheEnabled()
        {
            var pages = Enumerable.Range(0, 15).Select(i => WebFolder.Page("ranks.test", "p" + i + ".html",
                string.Concat(Enumerable.Repeat("quokka ", 20 - i)))).ToArray();
            WebFolder.Page("other.test", "index.html", "wombat");
            var checker = new RankChecker();
            Ranker secondPage = Add(checker, "quokka", pages[12]);
            Ranker missing = Add(checker, "quokka", "http://nowhere.test/");
            Ranker other = Add(checker, "wombat", "http://other.test/");
            Ranker disabled = Add(checker, "wombat", "http://not-searched.test/");
            var completed = new ManualResetEventSlim();
            checker.Completed += completed.Set;

            checker.Start();
            Assert.True(completed.Wait(Timeout));
            Assert.Equal(13, secondPage.Rank);
            Assert.Equal(-1, missing.Rank);
            Assert.Equal(1, other.Rank);
            Assert.Equal(-1, disabled.Rank);

            secondPage.Enabled = other.Enabled = true;
            completed.Reset();
            checker.Start();
            Assert.True(completed.Wait(Timeout));
            Assert.Equal(13, secondPage.Rank);
            Assert.Equal(1, other.Rank);
            Assert.Null(missing.Rank);
            Assert.Null(disabled.Rank);

            string changed = null;
            other.PropertyChanged += (sender, e) => changed = e.PropertyName;
            other.Keyword = "wombats";
            Assert.Equal("Keyword", changed);
        }

        [Fact]
        public void CompetitionAnalyzerListsAndAnalyzesCompetitorsKeepingCustomOnesFirst()
        {
            WebFolder.Page("comp1.test", "index.html", "<html><head><title>narwhal tusks</title><meta name=\"description\" content=\"all about narwhal\"></head>" +
                "<body><h1>narwhal</h1><p>narwhal narwhal narwhal</p></body></html>");
            WebFolder.Page("comp1.test", "about.html", "<p>about us</p>");
            WebFolder.Page("comp2.test", "index.html", "<html><head><title>sea life</title></head><body><h1>whales</h1>narwhal</body></html>");
            WebFolder.Page("fans.test", "a.html", "<a href=\"http://comp1.test/\">comp1</a>");
            WebFolder.Page("fans.test", "b.html", "<a href=\"http://comp1.test/about.html\">about</a>");
            WebFolder.Page("custom.test", "index.html", "<html><head><title>my own page</title></head></html>");
            foreach (string file in Directory.EnumerateFiles(Path.Combine(WebFolder.Root, "comp1.test")))
                File.SetLastWriteTime(file, DateTime.Now.AddYears(-2).AddMonths(-6));
            var analyzer = new CompetitionAnalyzer();
            var completed = new ManualResetEventSlim();
            analyzer.Completed += completed.Set;

            analyzer.Start("narwhal");
            Assert.True(completed.Wait(Timeout));
            Assert.Equal(new[] { "http://comp1.test/", "http://comp2.test/" }, analyzer.Competitors.Select(c => c.Url));
            Assert.Equal(new int?[] { 1, 2 }, analyzer.Competitors.Select(c => c.Rank));
            Competitor first = analyzer.Competitors[0];
            Assert.Equal(2, first.BacklinksToPage);
            Assert.Equal(2, first.BacklinksToDomain);
            Assert.Equal(2, first.IndexCount);
            Assert.Equal(2, first.PageRank);
            Assert.Equal(2, first.DomainAge);
            Assert.Equal(new bool?[] { true, false, true, true }, new[] { first.KeywordInTitle, first.KeywordInUrl, first.KeywordInDesc, first.KeywordInHeader });
            Assert.Equal(new bool?[] { false, false }, new[] { analyzer.Competitors[1].KeywordInTitle, analyzer.Competitors[1].KeywordInHeader });

            analyzer.AddCustomCompetitor("http://custom.test/");
            analyzer.Criterias = SearchCriterias.IndexCount | SearchCriterias.KeywordInTitle;
            completed.Reset();
            analyzer.Start("narwhal");
            Assert.True(completed.Wait(Timeout));
            Competitor custom = analyzer.Competitors[0];
            Assert.True(custom.UserDefined);
            Assert.Equal(3, analyzer.Competitors.Count);
            Assert.Equal(1, custom.IndexCount);
            Assert.False(custom.KeywordInTitle);
            Competitor again = analyzer.Competitors[1];
            Assert.Equal(2, again.IndexCount);
            Assert.True(again.KeywordInTitle);
            Assert.Null(again.BacklinksToPage);
            Assert.Null(again.PageRank);
            Assert.Null(again.DomainAge);
            Assert.Null(again.KeywordInHeader);

            // Stopped at once: Completed comes once, when no stage is running any more.
            int raised = 0;
            bool busyAtCompletion = true;
            analyzer.Completed += () => { Interlocked.Increment(ref raised); busyAtCompletion = analyzer.Busy; };
            completed.Reset();
            analyzer.Start("narwhal");
            analyzer.Stop();
            Assert.True(completed.Wait(Timeout));
            Thread.Sleep(500);
            Assert.Equal(1, raised);
            Assert.False(busyAtCompletion);
        }

        [Fact]
        public void BacklinkAnalyzerFindsLinkingPagesWithAnchorsAndRanksAtMostMax()
        {
            string target = WebFolder.Page("linked.test", "target.html", "<p>target</p>");
            WebFolder.Page("src1.test", "index.html", "<a href=\"http://elsewhere.test/\">no</a> <a href=\"" + target + "\">first anchor</a>");
            WebFolder.Page("src2.test", "x.html", "<a href=\"http://linked.test/target.html\">second anchor</a>");
            WebFolder.Page("src3.test", "y.html", "<a href=\"http://src1.test/\">to src1</a>");
            var analyzer = new BacklinkAnalyzer();
            var completed = new AutoResetEvent(false);
            analyzer.Completed += () => completed.Set();

            analyzer.Start(target);
            Assert.Equal(target, analyzer.Url);
            Assert.True(completed.WaitOne(Timeout));
            Assert.Equal(new[] { "http://src1.test/", "http://src2.test/x.html" }, analyzer.Backlinks.Select(b => b.Url));
            Assert.Equal(new[] { "first anchor", "second anchor" }, analyzer.Backlinks.Select(b => b.AnchorText));

            analyzer.GetPageRanks(1);
            Assert.True(completed.WaitOne(Timeout));
            Assert.Equal(new int?[] { 1, null }, analyzer.Backlinks.Select(b => b.PageRank));
        }

        [Fact]
        public void WebsiteOptimizerFindsTheKeywordAndItsDensity()
        {
            string url = WebFolder.Page("opt.test", "blue-shoes.html", "<html><head><title>Blue Shoes shop</title>" +
                "<meta name=\"description\" content=\"We sell blue shoes\"></head><body><h1>Welcome</h1><h1>All blue shoes</h1>" +
                "<img src=\"a.png\"><img alt=\"a photo\"><img alt=\"blue shoes on sale\"><p>one two three four five six seven eight nine ten</p></body></html>");
            var optimizer = new WebsiteOptimizer(url, "blue shoes", CancellationToken.None);

            optimizer.Analyze();
            Assert.True(optimizer.KeywordInTitle);
            Assert.True(optimizer.KeywordInUrl);
            Assert.True(optimizer.KeywordInMetaTag);
            Assert.True(optimizer.KeywordInH1Tag);
            Assert.Equal("All blue shoes", optimizer.H1Tag);
            Assert.True(optimizer.KeywordInImageAltTag);
            Assert.Equal("blue shoes on sale", optimizer.ImageAltTag);
            // 2 of 17 words: "blue shoes shop welcome all blue shoes one … ten".
            Assert.Equal(11, optimizer.KeywordDensityPercent);
            Assert.False(optimizer.KeywordDensity);

            var unreachable = new WebsiteOptimizer("http://unreachable.test/", "blue", CancellationToken.None);
            Exception error = Assert.Throws<Exception>(() => unreachable.Analyze());
            Assert.Contains("not possible to analize", error.Message);
        }

        [Fact]
        public void ToolStatesComeBackWholeThroughXml()
        {
            var checker = new RankChecker { SearchDepth = 20 };
            checker.RankersList.Add(new Ranker { Url = "http://a.test/", Keyword = "k", Rank = 3, Enabled = true });
            RankChecker checkerBack = RoundTrip(checker);
            Assert.Equal(20, checkerBack.SearchDepth);
            Assert.Equal("us", checkerBack.SearchLocation.Value);
            Assert.Equal(3, checkerBack.RankersList.Single().Rank);

            var competition = new CompetitionAnalyzer { Keyword = "k", Criterias = SearchCriterias.PageRank | SearchCriterias.DomainAge };
            competition.Competitors.Add(new Competitor("http://a.test/", 1, false) { BacklinksToPage = 5000000000, DomainAge = 4, KeywordInTitle = true });
            CompetitionAnalyzer competitionBack = RoundTrip(competition);
            Assert.Equal(SearchCriterias.PageRank | SearchCriterias.DomainAge, competitionBack.Criterias);
            Competitor competitor = competitionBack.Competitors.Single();
            Assert.Equal(new object[] { "http://a.test/", 1, 5000000000L, 4, true }, new object[] { competitor.Url, competitor.Rank, competitor.BacklinksToPage, competitor.DomainAge, competitor.KeywordInTitle });

            var backlinks = new BacklinkAnalyzer { Url = "http://a.test/" };
            backlinks.Backlinks.Add(new Backlink { Url = "http://b.test/", AnchorText = "b", PageRank = 2 });
            BacklinkAnalyzer backlinksBack = RoundTrip(backlinks);
            Assert.Equal("http://a.test/", backlinksBack.Url);
            Backlink backlink = backlinksBack.Backlinks.Single();
            Assert.Equal(new object[] { "http://b.test/", "b", 2 }, new object[] { backlink.Url, backlink.AnchorText, backlink.PageRank });

            var optimizer = new WebsiteOptimizer("http://a.test/", "k", CancellationToken.None) { Title = "t", KeywordDensityPercent = 4, KeywordInH1Tag = false };
            WebsiteOptimizer optimizerBack = RoundTrip(optimizer);
            Assert.Equal(new object[] { "http://a.test/", "k", "t", 4, false }, new object[] { optimizerBack.TargetUrl, optimizerBack.Keyword, optimizerBack.Title, optimizerBack.KeywordDensityPercent, optimizerBack.KeywordInH1Tag });
        }

        private static Ranker Add(RankChecker checker, string keyword, string url)
        {
            var ranker = new Ranker { Keyword = keyword, Url = url };
            checker.RankersList.Add(ranker);
            return ranker;
        }

        private static T RoundTrip<T>(T state)
        {
            var serializer = new XmlSerializer(typeof(T));
            var writer = new StringWriter();
            serializer.Serialize(writer, state);
            return (T)serializer.Deserialize(new StringReader(writer.ToString()));
        }
    }
}
