// Stand-in for the NAppUpdate.Framework library, which no package registry serves: a small
// replacement with only the members SsUpdater calls. It reads the update feed from its source,
// downloads the files the feed lists into TempFolder and copies them over the program's files,
// keeping the old ones in BackupFolder. Feed: <Feed><Tasks><FileUpdateTask localPath="…"
// updateTo="…" /></Tasks></Feed>, updateTo absolute or relative to the feed's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using NAppUpdate.Framework.FeedReaders;
using NAppUpdate.Framework.Sources;

namespace NAppUpdate.Framework
{
    public class UpdateManager
    {
        private static readonly UpdateManager _instance = new UpdateManager();
        private List<FileUpdateTask> _tasks = new List<FileUpdateTask>();

        public static UpdateManager Instance
        {
            get { return _instance; }
        }

        public NauXmlFeedReader UpdateFeedReader { get; set; }

        public SimpleWebSource UpdateSource { get; set; }

        public string TempFolder { get; set; }

        public string BackupFolder { get; set; }

        /// <summary>The folder the listed files are written to: the program's own.</summary>
        public string ApplicationPath { get; set; } = AppContext.BaseDirectory;

        public bool CheckForUpdates()
        {
            _tasks = UpdateFeedReader.Read(UpdateSource.Url, UpdateSource.Get(UpdateSource.Url));
            return _tasks.Count > 0;
        }

        public bool PrepareUpdates()
        {
            Directory.CreateDirectory(TempFolder);
            foreach (var task in _tasks)
            {
                task.TempFile = Path.Combine(TempFolder, Path.GetFileName(task.LocalPath));
                File.WriteAllBytes(task.TempFile, UpdateSource.Get(task.UpdateTo));
            }
            return _tasks.Count > 0;
        }

        public void ApplyUpdates()
        {
            foreach (var task in _tasks)
            {
                string target = Path.Combine(ApplicationPath, task.LocalPath);
                if (File.Exists(target))
                {
                    if (File.ReadAllBytes(target).SequenceEqual(File.ReadAllBytes(task.TempFile)))
                        continue;
                    string backup = Path.Combine(BackupFolder, task.LocalPath);
                    Directory.CreateDirectory(Path.GetDirectoryName(backup));
                    File.Copy(target, backup, true);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(task.TempFile, target, true);
            }
            _tasks.Clear();
        }
    }

    public class FileUpdateTask
    {
        public string LocalPath { get; set; }

        public string UpdateTo { get; set; }

        internal string TempFile { get; set; }
    }
}

namespace NAppUpdate.Framework.FeedReaders
{
    public class NauXmlFeedReader
    {
        public List<FileUpdateTask> Read(string feedUrl, byte[] feed)
        {
            using (var stream = new MemoryStream(feed))
                return XDocument.Load(stream).Descendants("FileUpdateTask").Select(e => new FileUpdateTask
                {
                    LocalPath = (string)e.Attribute("localPath"),
                    UpdateTo = new Uri(new Uri(feedUrl), (string)e.Attribute("updateTo")).AbsoluteUri
                }).ToList();
        }
    }
}

namespace NAppUpdate.Framework.Sources
{
    public class SimpleWebSource
    {
        public SimpleWebSource(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        /// <summary>Reads an address: http, https or file.</summary>
        public byte[] Get(string url)
        {
            using (var response = WebRequest.Create(url).GetResponse())
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
