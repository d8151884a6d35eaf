/*
 * Modal window for choosing the search depth and location, prefilled from the values passed in and
 * read back through its two properties after it closes with OK.
 */
#region

using System.Windows;

#endregion

namespace ValvoNia
{
    /// <summary>
    /// Interaction logic for RankCheckerPropertiesWindow.xaml
    /// </summary>
    public partial class RankCheckerPropertiesWindow
    {
        public RankCheckerPropertiesWindow(int searchDepth, GoogleLocation location)
        {
            InitializeComponent();
            DepthBox.Items.Add(10);
            DepthBox.Items.Add(20);
            DepthBox.Items.Add(50);
            DepthBox.Items.Add(100);
            DepthBox.Items.Add(200);
            foreach (GoogleLocation googleLocation in GoogleLocations.Locations)
                LocationBox.Items.Add(googleLocation);
            // Assigned only after both lists are filled, since a selection must match an item
            // already in each box.
            SearchDepth = searchDepth;
            Location = location;
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }

        public GoogleLocation Location
        {
            get { return LocationBox.SelectedItem as GoogleLocation; }
            set { LocationBox.SelectedValue = value.Value; }
        }

        public int SearchDepth
        {
            get { return (int)DepthBox.SelectedValue; }
            set { DepthBox.SelectedValue = value; }
        }
    }
}
