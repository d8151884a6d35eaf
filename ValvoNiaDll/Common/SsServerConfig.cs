/*
 * Holds a server configuration that lists ads. It is fetched once with an HTTP GET and
 * deserialized from XML into a shared static property. A default configuration with a single ad
 * can also be written to ssconfig.xml in the current working directory, using the same serializer
 * type the fetch reads with.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using ValvoNia.Common.Properties;
using System.Net;


namespace ValvoNia.Common
{
    public static class SsServer
    {
        /// <summary>
        /// Backing field for ServerConfiguration; null until a fetch succeeds or a caller assigns
        /// it.
        /// </summary>
        private static SsServerConfig _serverConfig;

        public static void GenerateDefaultConfiguration()
        {
            var config = new SsServerConfig();
            config.Ads.Add(new Ad("ValvoNia - Website Optimization Master", "http://www.talvizo.com/ss", "http://i.imgur.com/dthpK8x.png"));

            using (FileStream fs = File.Create("ssconfig.xml"))
            {
                XmlSerializer s = new XmlSerializer(typeof(SsServerConfig));

                s.Serialize(fs, config);
            }
        }

        public static void GetConfiguration()
        {
            // Once a configuration is present, later calls make no request; setting
            // ServerConfiguration to null makes the next call fetch again.
            if (ServerConfiguration != null)
                return;

            WebRequest request = WebRequest.Create(Settings.Default.serverConfigPath);
            request.Method = "GET";

            using (WebResponse response = request.GetResponse())
            {
                if (response == null)
                    return;

                // The reader detects the encoding from a byte order mark. A Deserialize failure
                // propagates after the reader is disposed.
                StreamReader sr = new StreamReader(response.GetResponseStream(), true);
                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(SsServerConfig));
                    ServerConfiguration = s.Deserialize(sr) as SsServerConfig;
                }
                finally { sr.Dispose(); }
            }
        }

        public static SsServerConfig ServerConfiguration
        {
            get { return _serverConfig; }
            set { _serverConfig = value; }
        }
    }

    public class SsServerConfig
    {
        /// <summary>
        /// Starts as an empty list, so Ads can be added to without a null check; deserialization
        /// fills or replaces it.
        /// </summary>
        private List<Ad> _ads = new List<Ad>();

        public List<Ad> Ads { get { return _ads; } set { _ads = value; } }
    }
}
