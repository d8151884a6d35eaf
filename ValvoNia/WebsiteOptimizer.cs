/*
 * Loads one web page with SimpleBrowser and checks it against a keyword: the title, the URL, the
 * meta description, H1 headings, image alt text and the keyword's share of the page's words.
 * Analyze navigates once and passes the same Browser to each check in turn. Each check writes a
 * nullable-bool flag and, where it applies, the matching text into the public properties. Matching
 * goes through IsKeywordInResult, which requires every space- or hyphen-separated part of Keyword
 * to appear, ignoring case. TargetUrl and Keyword have to be set before Analyze runs.
 */
namespace ValvoNia
{
    using SimpleBrowser;
    using System;
    using System.Linq;
    using System.Threading;
   

    [Serializable]
    public partial class WebsiteOptimizer
    {
        CancellationToken m_ct;

        public WebsiteOptimizer(string url, string keyword, CancellationToken ct) : this()
        {
            this.TargetUrl = url;
            this.Keyword = keyword;
            m_ct = ct;
        }

        public virtual void Analyze()
        {
            try
            {
                Browser simpleBrowser = new Browser();
                simpleBrowser.Navigate(this.TargetUrl);
                // Raises any exception recorded during navigation, so a failed load goes to the
                // catch block instead of being analyzed as an empty page.
                simpleBrowser.ThrowLastException();

                this.AnalyzeTitle(simpleBrowser);
                this.AnalyzeUrl();
                this.AnalyzeMetaTag(simpleBrowser);
                this.AnalyzeH1Tag(simpleBrowser);
                this.AnalyzeImageAltTag(simpleBrowser);
                this.AnalyzeKeywordDensity(simpleBrowser);

            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, and the message names the URL
                // that failed.
                throw new Exception(string.Format("It was not possible to analize the selected website ({0}).",this.TargetUrl), ex);
            }
        }

        private void AnalyzeTitle(Browser simpleBrowser)
        {
            HtmlResult titleResult = simpleBrowser.FindAll("TITLE");
            // Title is assigned only when a TITLE element exists; otherwise it keeps its earlier
            // value.
            if (titleResult.Exists)
            {
                this.KeywordInTitle = this.IsKeywordInResult(titleResult.Value);
                this.Title = titleResult.Value;
            }
            else
            {
                this.KeywordInTitle = false;
            }
        }

        private void AnalyzeUrl()
        {
            // For example, Keyword "red-shoes" checked against a URL ending in "/red-shoes" finds
            // both "red" and "shoes", so the result is true.
            this.KeywordInUrl = IsKeywordInResult(this.TargetUrl);
        }

        private void AnalyzeMetaTag(Browser simpleBrowser)
        {
            var metaResultList = simpleBrowser.Find("META", FindBy.Name, "description");
            foreach (var result in metaResultList)
            {
                var value = result.GetAttribute("content");
                // Each tag's content overwrites MetaDescription, so it ends up holding the first
                // matching description or else the last one examined.
                this.MetaDescription = value;
                if (this.IsKeywordInResult(value))
                {
                    this.KeywordInMetaTag = true;
                    return;
                }
            }
            this.KeywordInMetaTag = false;
        }

        private void AnalyzeImageAltTag(Browser simpleBrowser)
        {
            HtmlResult imgResult = simpleBrowser.FindAll("img");
            // Images without an alt attribute are skipped. The query is lazy and is re-run by
            // Count, FirstOrDefault and the loop.
            var imgResultList = imgResult.Where(r => r.GetAttribute("alt") != null).Select(r => r.GetAttribute("alt"));
            if (imgResultList.Count() > 0)
            {
                // Starts as the first alt text and is replaced by the first one that matches the
                // keyword.
                this.ImageAltTag = imgResultList.FirstOrDefault();
                foreach (var value in imgResultList)
                {
                    if (this.IsKeywordInResult(value))
                    {
                        this.ImageAltTag = value;
                        this.KeywordInImageAltTag = true;
                        return;
                    }
                }
            }
            this.KeywordInImageAltTag = false;
        }

        private void AnalyzeH1Tag(Browser simpleBrowser)
        {
            HtmlResult h1Result = simpleBrowser.FindAll("H1");
            if (h1Result.TotalElementsFound > 0)
            {
                var h1List = h1Result.Select(r => r.Value);
                // Starts as the first heading and is replaced by the first heading that matches.
                this.H1Tag = h1List.First();

                foreach (var h1 in h1List)
                {
                    if (this.IsKeywordInResult(h1))
                    {
                        this.H1Tag = h1;
                        this.KeywordInH1Tag = true;
                        return;
                    }
                }
            }
            this.KeywordInH1Tag = false;
        }

        private void AnalyzeKeywordDensity(Browser simpleBrowser)
        {
            var text = simpleBrowser.Text.ToLower();
            // Only spaces separate words here, so words joined by tabs or newlines count as one.
            int totalWords = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            int totalKeyWords = this.CountWords(text, this.Keyword.ToLower());
            // For example, 6 keyword hits in 150 words gives 6/150*100 = 4 after the int cast
            // truncates it; a page with no words gives 0.
            var keywordDensity = totalWords == 0 ? 0 : (int)((double)totalKeyWords / totalWords * 100);
            this.KeywordDensityPercent = keywordDensity;
            // The check passes only for a density between 3 and 8 percent, both ends included.
            if (keywordDensity >= 3 && keywordDensity <= 8)
            {
                this.KeywordDensity = true;
            }
            else
            {
                this.KeywordDensity = false;
            }
        }

        /// <summary>
        /// Counts non-overlapping substring hits, not whole words: "shoe" is found inside "shoes",
        /// and "aa" in "aaa" counts once, because the search resumes after each match.
        /// </summary>
        private int CountWords(string fullText, string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return 0;
            }
            var text = fullText;
            int index;
            int count = 0;
            while ((index = text.IndexOf(word)) >= 0)
            {
                text = text.Substring(index + word.Length);
                count++;
            }
            return count;
        }

        private bool IsKeywordInResult(string result)
        {
            // Without RemoveEmptyEntries, doubled separators produce empty parts, and Contains("")
            // is true, so those parts never cause a mismatch.
            var keyWords = this.Keyword.Split(new[] { ' ', '-' });
            result = result.ToLower();
            foreach (var keyword in keyWords)
            {
                if (!result.Contains(keyword.ToLower()))
                {
                    return false;
                }
            }
            return true;
        }

        public string TargetUrl { get; set; }

        public string Keyword { get; set; }

        public string H1Tag { get; set; }

        public string MetaDescription { get; set; }

        public string ImageAltTag { get; set; }

        public string Title { get; set; }

        public int KeywordDensityPercent { get; set; }

        public bool? KeywordInTitle { get; set; }

        public bool? KeywordInUrl { get; set; }

        public bool? KeywordInMetaTag { get; set; }

        public bool? KeywordInH1Tag { get; set; }

        public bool? KeywordInImageAltTag { get; set; }

        public bool? KeywordDensity { get; set; }
    }
}
