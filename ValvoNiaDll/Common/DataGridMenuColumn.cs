/*
 * Shares one ContextMenu among all cells of the column. Items added to MenuItems are copied into
 * that menu. Each generated cell is a DockPanel holding the usual text element and a right-docked
 * button. The button records its row as LastClickedItem and opens the menu below itself, so a menu
 * item's handler can read LastClickedItem to know which row it acts on.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace ValvoNia.Common
{
    /// <summary>
    /// A text column whose cells carry a small button that opens the column's menu.
    /// LastClickedItem is the row whose button was used last.
    /// </summary>
    [ContentProperty("MenuItems")]
    public class DataGridMenuColumn : DataGridTextColumn
    {
        private readonly ContextMenu _menu = new ContextMenu();

        public DataGridMenuColumn()
        {
            MenuItems = new ObservableCollection<DataGridMenuMenuItem>();
            MenuItems.CollectionChanged += (sender, e) =>
            {
                // Only added items are copied into the menu.
                foreach (DataGridMenuMenuItem item in e.NewItems)
                    _menu.Items.Add(item);
            };
        }

        public ObservableCollection<DataGridMenuMenuItem> MenuItems { get; private set; }

        public object LastClickedItem { get; private set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var button = new Button { Content = "\u25BE", Padding = new Thickness(2, 0, 2, 0), Margin = new Thickness(4, 0, 0, 0) };
            button.Click += (sender, e) =>
            {
                LastClickedItem = dataItem;
                _menu.PlacementTarget = button;
                _menu.Placement = PlacementMode.Bottom;
                _menu.IsOpen = true;
            };
            var panel = new DockPanel();
            // The button is added first and docked right, so the text element, as the last child,
            // fills the remaining width.
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(base.GenerateElement(cell, dataItem));
            return panel;
        }
    }

    public class DataGridMenuMenuItem : MenuItem
    {
    }
}
