/*
 * Lays out tab headers in a single row and shrinks them in proportion when their combined width is
 * more than the space available. When there are more than two children, the first and last are
 * padding: the first child's width is reserved, and the last child, a TabItem, is widened to fill
 * any leftover space. MeasureOverride stores the row height and the squeeze ratio in fields, and
 * ArrangeOverride reads them, so arrange depends on an earlier measure pass. Keyboard Tab enters
 * the panel once, and the arrow keys cycle through its children.
 */
namespace ValvoNia.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class SqueezeTabPanel : Panel
    {
        /// <summary>
        /// Height of the tallest child without its margin, found in the last measure pass; every
        /// child is arranged at this height.
        /// </summary>
        private double _height;
        /// <summary>
        /// Available width divided by content width. It is below 1 only when the children overflow,
        /// and ArrangeOverride scales negative-margin overlap by it.
        /// </summary>
        private double _squeeze;

        static SqueezeTabPanel()
        {
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(SqueezeTabPanel), new FrameworkPropertyMetadata(KeyboardNavigationMode.Once));
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(SqueezeTabPanel), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            _height = 0;
            this.Children[0].Measure(availableSize);
            double available = availableSize.Width;
            Size last = this.Children[0].DesiredSize;
            // When padding children are present, the first one's width is taken off the space left
            // for the others.
            if (this.Children.Count > 2)
                available -= last.Width;

            Size size;

            foreach (UIElement child in ChildrenWithoutPadding)
            {
                child.Measure(availableSize);
                size = SizeWithoutMargin(child);

                _height = Math.Max(_height, size.Height);
                width += size.Width;
            }

            // Example: 300 available and 400 of content gives _squeeze 0.75, so each child is
            // measured again at three quarters of its desired width, and width is summed again
            // from the new desired sizes.
            if (width > available)
            {
                _squeeze = available / width;
                width = 0;

                foreach (UIElement child in this.ChildrenWithoutPadding)
                {
                    child.Measure(new Size(child.DesiredSize.Width * _squeeze, availableSize.Height));
                    width += child.DesiredSize.Width;
                }
            }
            else if (this.Children.Count > 2)
            {
                // Leftover space, for example 300 available minus 220 used gives 80, becomes the
                // Width of the last child, so the trailing filler spans the rest of the row.
                double dif = available - width;

                (Children[Children.Count - 1] as TabItem).Width = dif;
                Children[Children.Count - 1].Measure(availableSize);
                _squeeze = 1;
            }
            else
            {
                _squeeze = 1;
            }

            // The returned width counts only the children that ChildrenWithoutPadding yields, not
            // the padding children.
            return new Size(width, _height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size size;

            Point point = new Point();

            foreach (UIElement child in this.Children)
            {
                Size desired = child.DesiredSize;
                size = SizeWithoutMargin(child);
                Thickness margin = (Thickness)child.GetValue(FrameworkElement.MarginProperty);
                double width = size.Width;

                // A child whose desired width differs from its margin-free width has a horizontal
                // margin; its width is capped at the space left before the right edge.
                if (child.DesiredSize.Width != size.Width)
                {
                    width = arrangeSize.Width - point.X;
                }

                child.Arrange(new Rect(point, new Size(Math.Min(width, size.Width), _height)));

                // Example: an 80-wide child with total margin -10 has desired width 70 and max 10,
                // so the next child starts 80 further along at _squeeze 1, or 75 further at
                // _squeeze 0.5. Positive margins give 0.
                double max = Math.Max(0, -(margin.Left + margin.Right));

                point.X += desired.Width + max * _squeeze;
            }

            return arrangeSize;
        }

        /// <summary>
        /// Removes the element's margin from its desired size and clamps each dimension at 0.
        /// Negative margins make the result larger than the desired size.
        /// </summary>
        private Size SizeWithoutMargin(UIElement element)
        {
            Size size = element.DesiredSize;
            Thickness thickness = (Thickness)element.GetValue(FrameworkElement.MarginProperty);
            Size withoutMargin = new Size();
            withoutMargin.Height = Math.Max(0.0, size.Height - (thickness.Top + thickness.Bottom));
            withoutMargin.Width = Math.Max(0.0, size.Width - (thickness.Left + thickness.Right));
            return withoutMargin;
        }

        /// <summary>
        /// With three or more children, yields every child except the first and the last. With two
        /// or fewer, it yields all of them, so such panels have no padding.
        /// </summary>
        protected IEnumerable<UIElement> ChildrenWithoutPadding
        {
            get
            {
                if (this.Children.Count > 2)
                {
                    for (int i = 1; i < this.Children.Count - 1; i++)
                    {
                        yield return this.Children[i];
                    }
                }
                else
                {
                    foreach (UIElement child in this.Children)
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
