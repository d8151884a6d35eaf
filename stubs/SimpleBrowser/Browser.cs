// Stand-in for the SimpleBrowser library, which no package registry serves: a small replacement
// with only the members ValvoNia calls. It fetches pages with HttpClient (so HttpClient.DefaultProxy
// applies) and parses them with HtmlAgilityPack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace SimpleBrowser
{
    public enum FindBy
    {
        Name,
        Id,
        Class
    }

    public class Browser
    {
        private static readonly HttpClient Client = new HttpClient();
        private HtmlDocument _document = new HtmlDocument();
        private Exception _lastException;

        /// <summary>Loads the page at url; false, with the error kept for ThrowLastException, when it fails.</summary>
        public bool Navigate(string url)
        {
            try
            {
                using (var response = Client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                {
                    response.EnsureSuccessStatusCode();
                    var document = new HtmlDocument();
                    document.Load(response.Content.ReadAsStream());
                    _document = document;
                    Url = new Uri(url);
                    _lastException = null;
                    return true;
                }
            }
            catch (Exception ex)
            {
                _lastException = ex;
                return false;
            }
        }

        public void ThrowLastException()
        {
            if (_lastException != null)
                throw _lastException;
        }

        public Uri Url { get; private set; }

        /// <summary>The page's text, outside scripts and styles, its white space folded to single spaces.</summary>
        public string Text
        {
            get
            {
                var texts = _document.DocumentNode.DescendantsAndSelf()
                    .Where(n => n.NodeType == HtmlNodeType.Text && n.ParentNode.Name != "script" && n.ParentNode.Name != "style")
                    .Select(n => WebUtility.HtmlDecode(n.InnerText));
                return Regex.Replace(string.Join(" ", texts), @"\s+", " ").Trim();
            }
        }

        public HtmlResult FindAll(string tagName)
        {
            return new HtmlResult(_document.DocumentNode.Descendants(tagName.ToLowerInvariant()));
        }

        public HtmlResult Find(string tagName, FindBy findBy, string value)
        {
            string attribute = findBy.ToString().ToLowerInvariant();
            return new HtmlResult(_document.DocumentNode.Descendants(tagName.ToLowerInvariant())
                .Where(n => n.GetAttributeValue(attribute, null)?.Split(' ').Contains(value, StringComparer.OrdinalIgnoreCase) == true));
        }

        /// <summary>The elements that an XPath expression selects.</summary>
        public HtmlResult Select(string xpath)
        {
            return new HtmlResult((IEnumerable<HtmlNode>)_document.DocumentNode.SelectNodes(xpath) ?? new HtmlNode[0]);
        }
    }

    /// <summary>A set of found elements; its first element answers Value and GetAttribute.</summary>
    public class HtmlResult : IEnumerable<HtmlResult>
    {
        private readonly List<HtmlNode> _nodes;

        internal HtmlResult(IEnumerable<HtmlNode> nodes)
        {
            _nodes = nodes.ToList();
        }

        public bool Exists
        {
            get { return _nodes.Count > 0; }
        }

        public int TotalElementsFound
        {
            get { return _nodes.Count; }
        }

        public string Value
        {
            get { return Exists ? WebUtility.HtmlDecode(_nodes[0].InnerText).Trim() : null; }
        }

        public string GetAttribute(string name)
        {
            return Exists ? WebUtility.HtmlDecode(_nodes[0].GetAttributeValue(name, null)) : null;
        }

        public IEnumerator<HtmlResult> GetEnumerator()
        {
            return _nodes.Select(n => new HtmlResult(new[] { n })).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
