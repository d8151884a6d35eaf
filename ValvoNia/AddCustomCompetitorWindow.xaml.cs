/*
 * Dialog that asks for one URL: the close button sets DialogResult only when the typed text passes
 * IsUrlValid and otherwise shows a warning, and Url hands the caller the text run through
 * GetValidUrl.
 */
using System.Windows;
using ValvoNia.Common;
using System.Windows.Controls;

namespace ValvoNia {
    /// <summary>
    /// Interaction logic for AddCustomCompetitorWindow.xaml
    /// </summary>
    public partial class AddCustomCompetitorWindow : Window {
        public AddCustomCompetitorWindow() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Puts the caret in the URL box as soon as the dialog opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.UrlTextBox.Focus();
        }

        public string Url {
            get {
                // Reads the box live on each call, so read it after the dialog returns true.
                return this.UrlTextBox.Text.GetValidUrl();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            if (this.UrlTextBox.Text.IsUrlValid()) {
                // Setting DialogResult closes a window opened with ShowDialog and makes that call
                // return true.
                this.DialogResult = true;
            } else {
                SsUtils.WarningBox("Geçerli bir url girilmedi!");
            }
        }
    }
}
