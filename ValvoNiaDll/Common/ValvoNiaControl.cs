/*
 * Provides a WPF base control whose layout and busy overlay are built in the constructor. Derived
 * controls plug in their own UI through MainControl and PropertiesControl, and override the Start,
 * Stop, Pause, Save and Load hooks. The shared start button re-enables both stop buttons and then
 * calls Start. Either stop button calls Stop and then disables itself. Close calls the Save hook,
 * and derived controls pass a keyword to another control type through MoveKeywordToControl, which
 * raises MoveKeyword.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ValvoNia.Common
{
        /// <summary>
        /// Child content written for this element in XAML goes to MainControl, which places it
        /// inside content.main.
        /// </summary>
        [ContentProperty("MainControl")]
        public class ValvoNiaControl : AdornedControl
        {
            /// <summary>
            /// Holds the visible layout: header, start button, properties and main areas, minimized
            /// stop button and progress bar.
            /// </summary>
            private ValvoNiaControlContent content = new ValvoNiaControlContent();
            /// <summary>
            /// Overlay used as AdornerContent; its busy panel and text are exposed to derived
            /// controls through BusyControlVisibility and BusyDescription.
            /// </summary>
            private BusyAdorner busyAdorner = new BusyAdorner();
            private string description;
            private string keyword;
            private ValvoNiaControlType type;

            public ValvoNiaControl()
            {
                Content = content;
                AdornerContent = busyAdorner;

                // Starts with the minimized stop button and progress bar hidden, so IsBusy follows
                // only IsAdornerVisible until a derived control shows them.
                IsMinimizedBusyVisible = false;

                content.startButton.Click += new RoutedEventHandler(StartButton_Click);
                // Both stop buttons share one handler, so stopping from the minimized view or from
                // the overlay behaves the same.
                content.minimizedStopButton.Click += new RoutedEventHandler(StopButton_Click);
                busyAdorner.stopButton.Click += new RoutedEventHandler(StopButton_Click);
            }

            #region Public interface for derived controls

            public event MoveKeywordEventHandler MoveKeyword;

            #region Methods for derived controls to override

            public virtual void Start()
            {
            }

            public virtual void Pause()
            {
            }

            public virtual void Stop()
            {
            }

            protected virtual void Save()
            {
            }

            protected virtual void Load()
            {
            }

            #endregion

            #region Event handlers for the buttons that are common to all controls

            private void StartButton_Click(object sender, RoutedEventArgs e)
            {
                // Both stop buttons are re-enabled before Start runs, because StopButton_Click
                // disables whichever one was clicked last.
                content.minimizedStopButton.IsEnabled = true;
                busyAdorner.stopButton.IsEnabled = true;
                Start();
            }

            /// <summary>
            /// Runs only the Save hook; it does not call Stop.
            /// </summary>
            public void Close()
            {
                Save();
            }

            private void StopButton_Click(object sender, RoutedEventArgs e)
            {
                // Stop runs first, then only the clicked button is disabled, so the other stop
                // button stays enabled until the next start.
                Stop();
                (sender as UIElement).IsEnabled = false;
            }
            #endregion

            #region Export to Csv
        /// <summary>
        /// The base version only shows a message that includes Description; it writes no data
        /// itself.
        /// </summary>
        public virtual void ExportToCsv()
            {
                string notSavedCorrectly = "SEO Automation Suite was unable to save your " +
                     Description +
                     " data in the correct manner. As a result the data export has been saved as text only. You can attempt to import it to Excel as a CSV file.";
            MessageBox.Show(notSavedCorrectly, "Oops", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
            #endregion
            #region Methods for derived controls to interact with the parent

            protected void MoveKeywordToControl(ValvoNiaControlType type, string keyword)
            {
                // With no subscribers the request is dropped without any notice.
                if (MoveKeyword != null)
                {
                    MoveKeyword(type, keyword);
                }
            }

            #endregion
            #endregion

            #region Public properties

            public string Description
            {
                get
                {
                    return description;
                }
                set
                {
                    description = value;
                }
            }

            public virtual string Keyword
            {
                get
                {
                    return keyword;
                }
                set
                {
                    keyword = value;
                }
            }
            #endregion

            #region Non-public (only derived classes need these) properties

            protected string Header
            {
                get
                {
                    return content.headerTextBlock.Text;
                }
                set
                {
                    content.headerTextBlock.Text = value;
                }
            }

            protected string Help
            {
                get
                {
                    return null;
                }
                set
                {

                }
            }

            protected string BusyDescription
            {
                get
                {
                    return busyAdorner.busyTextBlock.Text;
                }
                set
                {
                    busyAdorner.busyTextBlock.Text = value;
                }
            }

            protected Visibility BusyControlVisibility
            {
                get
                {
                    return busyAdorner.busyPanel.Visibility;
                }
                set
                {
                    busyAdorner.busyPanel.Visibility = value;
                }
            }

            /// <summary>
            /// The getter reads only the start button, while the setter enables or disables the
            /// start button and the properties area together.
            /// </summary>
            protected virtual bool IsGuiEnabled
            {
                get { return content.startButton.IsEnabled; }
                set
                {
                    content.startButton.IsEnabled = value;
                    content.properties.IsEnabled = value;
                }
            }
            protected bool IsMinimizedBusyVisible
            {
                get { return content.minimizedStopButton.Visibility == Visibility.Visible; }
                set
                {
                    // Hidden rather than Collapsed keeps the layout space reserved, so the
                    // surrounding layout does not shift when busy state changes. The getter checks
                    // only the stop button's visibility.
                    var visibility = value ? Visibility.Visible : Visibility.Hidden;
                    content.minimizedStopButton.Visibility = visibility;
                    content.progressBar.Visibility = visibility;
                }
            }
            #endregion

            #region Other public properties

            public bool IsBusy
            {
                get
                {
                    // True while either the full overlay or the minimized stop button is showing.
                    return IsAdornerVisible || IsMinimizedBusyVisible;
                }
            }
            public UIElement MainControl
            {
                get
                {
                    // content.main holds a single child, so setting MainControl replaces any
                    // earlier main UI.
                    return content.main.Child;
                }
                set
                {
                    content.main.Child = value;
                }
            }

            public UIElement PropertiesControl
            {
                get
                {
                    return content.properties.Child;
                }
                set
                {
                    content.properties.Child = value;
                }
            }

            public ValvoNiaControlType ControlType
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                }
            }
            #endregion
        }
}
