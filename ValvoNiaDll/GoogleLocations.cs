/*
 * Builds the location list once, in the static constructor, from a CSV resource embedded in the
 * assembly, and hands out that single list to every caller, so changes made through it are seen
 * everywhere. DefaultLocation builds a new entry from resource strings on every read.
 */
using System.Collections.Generic;
using ValvoNia.Common.Properties;
using System.IO;
using System.Reflection;

namespace ValvoNia
{
    public static class GoogleLocations
    {
        private static List<GoogleLocation> _locations;

        static GoogleLocations()
        {
            _locations = new List<GoogleLocation>();

            Assembly assembly = Assembly.GetExecutingAssembly();
           
            // Load the file using a resource stream
            Stream stream = assembly.GetManifestResourceStream("ValvoNia.Common.data.locations.csv");

            using (StreamReader sr = new StreamReader(stream))
            {
                string fileContent = sr.ReadToEnd();

                // splits the content into pairs of location description and value.
                string[] lines = fileContent.Split(new char[] { ',', '\n' });
                // Splitting on both commas and newlines gives alternating description and value
                // fields, so each line must hold exactly two fields.
                for (int i = 0; i < lines.Length; i += 2)
                {
                    // A question mark in a description stands for a comma, so "Paris? France"
                    // becomes "Paris, France".
                    _locations.Add(new GoogleLocation { Description = lines[i].Replace('?', ','), Value = lines[i + 1] });
                }
            }
        }

        public static List<GoogleLocation> Locations
        {
            get { return _locations; }
        }

        public static GoogleLocation DefaultLocation
        {
            get { return new GoogleLocation { Description = Resources.RankingDefaultLanguage, Value = Resources.RankingDefaultLocation }; }
        }
    }
}
