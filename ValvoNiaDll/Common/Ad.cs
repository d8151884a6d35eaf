/*
 * Holds one ad's header, affiliate link and description as settable properties; the parameterless
 * constructor leaves all three null.
 */
namespace ValvoNia.Common
{
    public class Ad
    {
        public Ad()
        {
        }

        public Ad(string header, string affiliateUrl, string description)
        {
            Header = header;
            AffiliateUrl = affiliateUrl;
            Description = description;
        }

        public string Header { get; set; }

        public string AffiliateUrl { get; set; }

        public string Description { get; set; }
    }
}
