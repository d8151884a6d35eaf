/*
 * Builds the control's layout and adds the adverts shown inside it. After the XAML loads, the
 * whatsMore link is wired to open a fixed adverts page. Then one row is added for each Ad in the
 * server configuration, if a configuration is loaded. Each row has a hyperlink header followed by
 * a dash-prefixed description.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;

namespace ValvoNia.Common
{
    /// <summary>
    /// Interaction logic for ValvoNiaControlContent.xaml
    /// </summary>
    public partial class ValvoNiaControlContent : UserControl
    {
        public ValvoNiaControlContent()
        {
            // Must run first, because whatsMore and adPanel are created from the XAML here.
            InitializeComponent();
            whatsMore.Click += (object sender, RoutedEventArgs e) => { Process.Start(new ProcessStartInfo("http://www.toolsite.example/app/tool_adverts.php") { UseShellExecute = true }); };
            // Without a loaded server configuration no ads are added, and toolAdverts keeps the
            // visibility set in XAML.
            if (SsServer.ServerConfiguration != null)
            {
                foreach (Ad ad in SsServer.ServerConfiguration.Ads)
                {
                    AddAd(ad);
                }
            }
        }
        public void AddAd(Ad ad)
        {
            StackPanel sp = new StackPanel();
            Hyperlink hl = new Hyperlink();
            TextBlock tbl = new TextBlock();
            TextBlock tbd = new TextBlock();
            hl.Inlines.Add(ad.Header);
            // An AffiliateUrl that is relative or malformed leaves the link without a target.
            Uri affiliateUri;
            Uri.TryCreate(ad.AffiliateUrl, UriKind.Absolute, out affiliateUri);
            hl.NavigateUri = affiliateUri;
            hl.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
            {
                Uri uri = (sender as Hyperlink).NavigateUri;
                // Only http and https links are opened. Clicks on any other scheme, or on a link
                // without a target, are ignored.
                if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    // UseShellExecute lets the operating system open the URL in the default
                    // browser instead of treating it as an executable path.
                    Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                }
            });
            tbl.Inlines.Add(hl);
            tbl.Margin = new Thickness(0, 0, 5, 0);
            tbd.Inlines.Add("- " + ad.Description);

            sp.Orientation = Orientation.Horizontal;
            sp.Margin = new Thickness(5);
            sp.Children.Add(tbl);
            sp.Children.Add(tbd);
            adPanel.Children.Add(sp);
            // Adding any single ad makes the adverts area visible.
            toolAdverts.Visibility = Visibility.Visible;
        }
    }
}
