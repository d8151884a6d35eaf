using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace ValvoNia
{
	public class GroupTemplateSelector : DataTemplateSelector
	{
		private DataTemplate _userDefinedTemplate;
		private DataTemplate _googleResultsTemplate;
		private IEnumerable<Competitor> competitors;

		public DataTemplate UserDefinedTemplate
		{
			get { return _userDefinedTemplate; }
			set { _userDefinedTemplate = value; }
		}

		public DataTemplate GoogleResultsTemplate
		{
			get { return _googleResultsTemplate; }
			set { _googleResultsTemplate = value; }
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The item is a group of the grid's view, whose Name is its competitors' UserDefined
			// value. If no competitor is user-defined, every group gets the user-defined template.
			// Competitors must be set before templates are selected.
			if ((bool)((CollectionViewGroup)item).Name || Competitors.All(c => !c.UserDefined))
				return UserDefinedTemplate;

			return GoogleResultsTemplate;
		}

		public IEnumerable<Competitor> Competitors
		{
			get { return competitors; }
			set { competitors = value; }
		}
	}
}
