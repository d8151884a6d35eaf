/*
 * A WPF user control that exposes four dependency properties for its XAML to bind to: a header
 * string, a value string, a nullable checked flag and a flow document. The two-argument
 * constructor runs the parameterless one first, so the XAML content exists before the header and
 * document are assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValvoNia
{
    /// <summary>
    /// Interaction logic for OptimizerItem.xaml
    /// </summary>
    public partial class OptimizerItem : UserControl
    {
        /// <summary>
        /// Registered with an empty-string default, so bindings read "" rather than null until a
        /// header is set.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(OptimizerItem),
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Until a caller assigns a value, this reads as the literal default text given here.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(OptimizerItem),
                new UIPropertyMetadata("Not still."));

        /// <summary>
        /// Typed as bool? so null can be stored alongside true and false; it starts as false.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register("Checked", typeof(bool?), typeof(OptimizerItem),
                new UIPropertyMetadata(false));

        /// <summary>
        /// No document is attached until one is set, so bindings see null by default.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(FlowDocument), typeof(OptimizerItem),
                new UIPropertyMetadata(null));

        public OptimizerItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent before the two property setters.
        /// </summary>
        public OptimizerItem(string header, FlowDocument document) : this()
        {
            Header = header;
            Document = document;
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool? Checked
        {
            get { return (bool?)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public FlowDocument Document
        {
            get { return (FlowDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }


        private void OptimizerItem_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
