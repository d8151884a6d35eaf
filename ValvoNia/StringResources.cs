// Stand-in: the program's texts are hidden behind these ids, and this copy decodes none of them.
// LookupString gives back the id's digits; it holds no text and no decoder.
using System.Globalization;

namespace ValvoNia
{
    public static class StringResources
    {
        public static string LookupString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
