using System.Windows.Controls;

namespace ValvoNia.Common
{
    /// <summary>
    /// The overlay a tool shows while it is busy: a text, a progress bar and a stop button.
    /// </summary>
    public partial class BusyAdorner : UserControl
    {
        public BusyAdorner()
        {
            InitializeComponent();
        }
    }
}
