/*
 * Runs a backlink analysis for one URL and shows the results in a data grid. The constructor
 * restores the analyzer from an XML file in the application folder, or creates a new one. It then
 * subscribes to the analyzer's events and binds the grid to its backlinks. Start passes the typed
 * URL on and locks the UI. BacklinkAnalyzerCompleted unlocks it on the UI thread, and Save writes
 * the analyzer back to the same file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using ValvoNia.Common;

namespace ValvoNia
{
	public partial class BacklinkAnalyzerControl
	{
		private BacklinkAnalyzer _backlinkAnalyzer;
		private readonly string _filePath = Path.Combine(SsUtils.ApplicationFolder, "BacklinkAnalyzer.xml");

		public BacklinkAnalyzerControl()
		{
			InitializeComponent();
			ControlType = ValvoNiaControlType.BacklinkAnalyzer;
			// Load must run before the subscriptions and binding below, because it assigns the
			// analyzer they use.
			Load();
			_backlinkAnalyzer.Completed += BacklinkAnalyzerCompleted;
			// Dispatcher.Invoke runs the resize on the UI thread, where the grid's columns can be
			// changed.
			_backlinkAnalyzer.BacklinkChanged += () => Dispatcher.Invoke(new Action(AutoResizeColumns));
			backlinkDataGrid.ItemsSource = _backlinkAnalyzer.Backlinks;
		}

		public override void Start()
		{
			if (String.IsNullOrWhiteSpace(keywordTextBox.Text))
			{
				SsUtils.WarningBox("No url to work on.");
				return;
			}
			_backlinkAnalyzer.Start(keywordTextBox.Text);
			Header = "Working on " + _backlinkAnalyzer.Url;
			BusyDescription = "Calculating backlinks...";
			IsAdornerVisible = true;
			// The UI stays locked until BacklinkAnalyzerCompleted enables it again.
			IsGuiEnabled = false;
		}

		public override void Stop()
		{
			_backlinkAnalyzer.Stop();
		}

		protected override void Save()
		{
			try
			{
				using (FileStream file = File.Create(_filePath))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(BacklinkAnalyzer));
					serializer.Serialize(file, _backlinkAnalyzer);
				}
			}
			catch (Exception exc)
			{
				SsLogger.ErrorException("Failed to save project.", exc, "", false);
			}
		}

		protected override void Load()
		{
			try
			{
				// If there is no saved file, or reading it throws, a new empty analyzer is used so
				// the constructor has an instance.
				if (File.Exists(_filePath))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(BacklinkAnalyzer));
					using (FileStream file = File.Open(_filePath, FileMode.Open))
						_backlinkAnalyzer = serializer.Deserialize(file) as BacklinkAnalyzer;
					if (_backlinkAnalyzer.Backlinks.Count > 0)
						viewBacklinksListButton.IsEnabled = true;
					if (!String.IsNullOrWhiteSpace(_backlinkAnalyzer.Url))
					{
						Header = "Working on " + _backlinkAnalyzer.Url;
						keywordTextBox.Text = _backlinkAnalyzer.Url;
					}
				}
				else
				{
					_backlinkAnalyzer = new BacklinkAnalyzer();
				}
			}
			catch (Exception exc)
			{
				SsLogger.ErrorException("Failed to save project.", exc, "", false);
				_backlinkAnalyzer = new BacklinkAnalyzer();
			}

		}

		void BacklinkAnalyzerCompleted()
		{
			Dispatcher.Invoke(new Action(() =>
				{
					IsAdornerVisible = false;
					IsMinimizedBusyVisible = false;
					IsGuiEnabled = true;
					// This runs after IsGuiEnabled, whose setter has just enabled the list button,
					// so the button ends up enabled only when at least one backlink exists.
					viewBacklinksListButton.IsEnabled = _backlinkAnalyzer.Backlinks.Count > 0;
					AutoResizeColumns();
				}));
		}

		void CheckPageRanks(object sender, RoutedEventArgs e)
		{
			if (_backlinkAnalyzer != null)
			{
				_backlinkAnalyzer.GetPageRanks(100);
				// Only BacklinkAnalyzerCompleted clears this busy indicator and re-enables the UI.
				IsMinimizedBusyVisible = true;
				IsGuiEnabled = false;
			}
		}

		void ExportToCsvClick(object sender, RoutedEventArgs e)
		{
			ExportToCsv();
		}

		void OpenHyperlink(object sender, RoutedEventArgs e)
		{
			Uri uri = ((Hyperlink)e.OriginalSource).NavigateUri;
			// Only absolute http or https links are handed to the shell; other links are ignored.
			if (uri == null || !uri.IsAbsoluteUri)
				return;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
				return;
			Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
		}

		void AutoResizeColumns()
		{
			// Setting a fixed width of 20 and forcing a layout pass makes the star width, restored
			// next, be sized against the current rows.
			urlColumn.Width = 20d;
			backlinkDataGrid.UpdateLayout();
			urlColumn.Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
		}

		public override void ExportToCsv()
		{
			SsUtils.ExportDataGridToCsv(backlinkDataGrid);
		}

		protected override bool IsGuiEnabled
		{
			get
			{
				return base.IsGuiEnabled;
			}
			set
			{
				base.IsGuiEnabled = value;
				// The list and export buttons follow the same enabled state as the base control.
				viewBacklinksListButton.IsEnabled = value;
				exportToCsvButton.IsEnabled = value;
			}
		}

		public override string Keyword
		{
			get { return keywordTextBox.Text; }
			set { keywordTextBox.Text = value; }
		}
	}
}
