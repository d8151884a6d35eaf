/*
 * A dialog for choosing a Google location and a set of search criteria flags. The constructor
 * fills the location list, then writes both incoming values into the controls through the Location
 * and Criterias setters. The getters read straight from the controls, so callers read them back
 * after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValvoNia
{
	/// <summary>
	/// Interaction logic for CustomizeColumns.xaml
	/// </summary>
	public partial class CustomizeColumns : Window
	{
		public CustomizeColumns(SearchCriterias criterias, GoogleLocation location)
		{
			InitializeComponent();

			// The combo box has to be filled before Location is assigned below, so the selection
			// can find a matching item.
			foreach (var p in GoogleLocations.Locations)
			{
				cbxLocation.Items.Add(p);
			}

			Criterias = criterias;
			Location = location;
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			// On a window shown with ShowDialog, setting DialogResult closes it and makes
			// ShowDialog return true.
			this.DialogResult = true;
		}

		public GoogleLocation Location
		{
			// Returns null when nothing is selected.
			get { return cbxLocation.SelectedItem as GoogleLocation; }
			// Assigning a null location throws here, because value.Value is read.
			set { cbxLocation.SelectedValue = value.Value; }
		}

		public SearchCriterias Criterias
		{
			get 
			{
				// Starts with no flags and ORs in one bit for each checked box. A box that is
				// unchecked or indeterminate (IsChecked null) counts as off, so with only Title
				// and Url checked the result is 0x20 | 0x40 = 0x60.
				SearchCriterias criterias = 0;

				if (cbUseBacklinksToPage.IsChecked ?? false)
				{
					criterias |= SearchCriterias.BacklinksToPage;
				}

				if (cbUseBacklinksToDomain.IsChecked ?? false)
				{
					criterias |= SearchCriterias.BacklinksToDomain;
				}				

				if (cbUseDomainAge.IsChecked ?? false)
				{
					criterias |= SearchCriterias.DomainAge;
				}

				if (cbUsePageRank.IsChecked ?? false)
				{
					criterias |= SearchCriterias.PageRank;
				}

				if (cbUseIndexCount.IsChecked ?? false)
				{
					criterias |= SearchCriterias.IndexCount;
				}

				if (cbUseKeywordInTitle.IsChecked ?? false)
				{
					criterias |= SearchCriterias.KeywordInTitle;
				}
				
				if (cbUseKeywordInUrl.IsChecked ?? false)
				{
					criterias |= SearchCriterias.KeywordInUrl;
				}

				if (cbUseKeywordInDescription.IsChecked ?? false)
				{
					criterias |= SearchCriterias.KeywordInDesc;
				}

				if (cbUseKeywordInHeading.IsChecked ?? false)
				{
					criterias |= SearchCriterias.KeywordInHeader;
				}

				return criterias;
			}
			set
			{
				// Each box is checked only when its own bit is set in value. All (0x1ff) checks
				// all nine boxes.
				cbUseKeywordInTitle.IsChecked = (value & SearchCriterias.KeywordInTitle) == SearchCriterias.KeywordInTitle;
				cbUseKeywordInUrl.IsChecked = (value & SearchCriterias.KeywordInUrl) == SearchCriterias.KeywordInUrl;
				cbUseKeywordInDescription.IsChecked = (value & SearchCriterias.KeywordInDesc) == SearchCriterias.KeywordInDesc;
				cbUseKeywordInHeading.IsChecked = (value & SearchCriterias.KeywordInHeader) == SearchCriterias.KeywordInHeader;
				cbUsePageRank.IsChecked = (value & SearchCriterias.PageRank) == SearchCriterias.PageRank;
				cbUseIndexCount.IsChecked = (value & SearchCriterias.IndexCount) == SearchCriterias.IndexCount;
				cbUseBacklinksToPage.IsChecked = (value & SearchCriterias.BacklinksToPage) == SearchCriterias.BacklinksToPage;
				cbUseBacklinksToDomain.IsChecked = (value & SearchCriterias.BacklinksToDomain) == SearchCriterias.BacklinksToDomain;
				cbUseDomainAge.IsChecked = (value & SearchCriterias.DomainAge) == SearchCriterias.DomainAge;
			}
		}
	}

	[Flags]
	public enum SearchCriterias
	{
		BacklinksToPage = 1, 
		BacklinksToDomain = 2, 
		DomainAge = 4, 
		PageRank = 8, 
		IndexCount = 0x10, 
		KeywordInTitle = 0x20, 
		KeywordInUrl = 0x40, 
		KeywordInDesc = 0x80, 
		KeywordInHeader = 0x100,
		/// <summary>
		/// All is the OR of the nine single bits, 0x001 through 0x100.
		/// </summary>
		All = 0x1ff
	}
}
