// Stand-in for the docking library DockWExtension (not served by any registry): lays the declared panes out.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DockWExtension.Layout;

namespace DockWExtension
{
    /// <summary>
    /// Builds the layout once it is read: panels and pane groups become Grids with GridSplitters
    /// (side by side or stacked, sized by DockWidth/DockHeight), panes become TabControls and
    /// anchorables their TabItems. A pane left without tabs, and a group left without visible
    /// children, collapse until an anchorable is shown again.
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        private const double SplitterSize = 5;

        public LayoutRoot Layout { get; set; }

        // Called at the end of InitializeComponent's reading of this element, so the content is in the tree from then on.
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Content = Build(Layout.RootPanel);
        }

        private static FrameworkElement Build(LayoutContainer container)
        {
            if (container is LayoutPane)
            {
                var tabs = new TabControl
                {
                    TabStripPlacement = container is LayoutDocumentPane ? Dock.Top : Dock.Bottom
                };
                foreach (LayoutAnchorable anchorable in container.Children)
                {
                    anchorable.Owner = container;
                    anchorable.Tab = new TabItem { Header = anchorable.Title, Content = anchorable.Content };
                    tabs.Items.Add(anchorable.Tab);
                }
                tabs.SelectedIndex = 0;
                return container.View = tabs;
            }

            bool horizontal = !(container is LayoutPanel) || ((LayoutPanel)container).Orientation == Orientation.Horizontal;
            var grid = new Grid();
            foreach (LayoutContainer child in container.Children)
            {
                if (grid.Children.Count > 0)
                {
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch
                    };
                    if (horizontal) splitter.Width = SplitterSize; else splitter.Height = SplitterSize;
                    AddCell(grid, horizontal, splitter, GridLength.Auto);
                    child.Splitter = splitter;
                }
                child.Owner = container;
                child.Cell = AddCell(grid, horizontal, Build(child), horizontal ? child.DockWidth : child.DockHeight);
            }
            return container.View = grid;
        }

        private static DefinitionBase AddCell(Grid grid, bool horizontal, UIElement element, GridLength size)
        {
            if (horizontal)
            {
                Grid.SetColumn(element, grid.ColumnDefinitions.Count);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
            }
            else
            {
                Grid.SetRow(element, grid.RowDefinitions.Count);
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
            }
            grid.Children.Add(element);
            return horizontal ? (DefinitionBase)grid.ColumnDefinitions.Last() : grid.RowDefinitions.Last();
        }

        /// <summary>
        /// Collapses (to size 0) or restores (to the saved size) a pane and, up the tree, each group whose
        /// visible children changed; a splitter shows only while its child and the child before it are visible.
        /// </summary>
        internal static void Refresh(LayoutContainer container)
        {
            for (; container.Owner != null; container = container.Owner)
            {
                bool empty = container is LayoutPane
                    ? ((TabControl)container.View).Items.Count == 0
                    : container.Children.All(c => ((LayoutContainer)c).View.Visibility == Visibility.Collapsed);
                if (empty == (container.View.Visibility == Visibility.Collapsed)) return;

                container.View.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;
                var siblings = container.Owner.Children.Cast<LayoutContainer>().ToList();
                for (int i = 1; i < siblings.Count; i++)
                    siblings[i].Splitter.Visibility = siblings[i - 1].View.Visibility == Visibility.Visible
                        ? siblings[i].View.Visibility : Visibility.Collapsed;
                var column = container.Cell as ColumnDefinition;
                if (column != null) { if (empty) container.Saved = column.Width; column.Width = empty ? new GridLength(0) : container.Saved; }
                else { var row = (RowDefinition)container.Cell; if (empty) container.Saved = row.Height; row.Height = empty ? new GridLength(0) : container.Saved; }
            }
        }
    }
}
