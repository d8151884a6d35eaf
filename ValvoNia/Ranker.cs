/*
 * One keyword and URL pair with its found rank and an Enabled flag, raising PropertyChanged from
 * every setter so bound views and the select-all binding refresh.
 */
using System;
using System.ComponentModel;

namespace ValvoNia
{
    [Serializable]
    public class Ranker : INotifyPropertyChanged
    {
        private string m_url;
        private string m_keyword;
        private int? m_rank;
        private bool m_enabled;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Rank is the 1-based position of the first result that contains Url, ignoring case. For
        /// results a.com/x and b.com/y with Url B.com, Rank becomes 2. With no match, Rank keeps
        /// its earlier value.
        /// </summary>
        public void FindRank(string[] results)
        {
            for (int i = 0; i < results.Length; i++)
                if (results[i].ToLower().Contains(Url.ToLower()))
                {
                    Rank = i + 1;
                    break;
                }
        }

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public string Url
        {
            get { return m_url; }
            set { m_url = value; RaisePropertyChanged("Url"); }
        }

        public string Keyword
        {
            get
            {
                return m_keyword;
            }
            set
            {
                m_keyword = value;
                RaisePropertyChanged("Keyword");
            }
        }

        public int? Rank
        {
            get { return m_rank; }
            set { m_rank = value; RaisePropertyChanged("Rank"); }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; RaisePropertyChanged("Enabled"); }
        }
    }
}
