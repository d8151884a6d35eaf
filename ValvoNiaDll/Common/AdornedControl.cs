/*
 * Lays an element over a ContentControl's content. It replaces the template with a grid holding
 * two ContentPresenters in the same cell: the first shows Content, and the second shows
 * AdornerContent and, as the later child, is drawn on top. IsAdornerVisible never adds or removes
 * that element; its change callback only switches the element between Visible and Collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValvoNia.Common
{
    /// <summary>
    /// A ContentControl that shows AdornerContent over its content while IsAdornerVisible is true.
    /// </summary>
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty AdornerContentProperty =
            DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl));

        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl),
                new FrameworkPropertyMetadata(false, OnIsAdornerVisibleChanged));

        public AdornedControl()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var adorner = new FrameworkElementFactory(typeof(ContentPresenter));
            // ContentSource binds this presenter's content to the control's AdornerContent
            // property instead of its Content.
            adorner.SetValue(ContentPresenter.ContentSourceProperty, "AdornerContent");
            grid.AppendChild(adorner);
            Template = new ControlTemplate(typeof(AdornedControl)) { VisualTree = grid };
        }

        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        private static void OnIsAdornerVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (AdornedControl)d;
            // When no AdornerContent is set, a change of IsAdornerVisible does nothing.
            if (control.AdornerContent != null)
                control.AdornerContent.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
