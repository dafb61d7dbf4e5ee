// Stand-in for the docking library DockWExtension (not served by any registry): layout model and anchorable behaviour.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DockWExtension.Layout
{
    // FrameworkContentElement: x:Name sets Name and registers the element in the Window's namescope.
    public abstract class LayoutElement : FrameworkContentElement
    {
        internal LayoutContainer Owner;     // the container this element was laid out in
        internal FrameworkElement View;     // what DockingManager built for it
        internal DefinitionBase Cell;       // its column or row in the owner's grid
        internal UIElement Splitter;        // the splitter before it in the owner's grid
        internal GridLength Saved = new GridLength(0);  // the cell size to restore after a collapse
    }

    [ContentProperty("Children")]
    public abstract class LayoutContainer : LayoutElement
    {
        public ObservableCollection<LayoutElement> Children { get; } = new ObservableCollection<LayoutElement>();
        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);
        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    /// <summary>A pane shows its anchorables as the tabs of a TabControl.</summary>
    public abstract class LayoutPane : LayoutContainer { }

    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement
    {
        public LayoutPanel RootPanel { get; set; }
    }

    public class LayoutPanel : LayoutContainer
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorablePaneGroup : LayoutContainer { }
    public class LayoutAnchorablePane : LayoutPane { }
    public class LayoutDocumentPane : LayoutPane { }

    [ContentProperty("Content")]
    public class LayoutAnchorable : LayoutElement
    {
        internal TabItem Tab;
        private int index;      // position in the pane, remembered by Hide

        public string Title { get; set; }
        public object Content { get; set; }
        public bool IsHidden { get; private set; }

        public bool IsSelected
        {
            get { return Tab != null && Tab.IsSelected; }
            set { Tab.IsSelected = value; }
        }

        /// <summary>Selects the tab and moves the keyboard focus into it unless it is already there.</summary>
        public bool IsActive
        {
            get { return IsSelected && Tab.IsKeyboardFocusWithin; }
            set
            {
                if (!value || IsHidden) return;
                IsSelected = true;
                var element = Content as UIElement;
                if (element == null || !element.IsKeyboardFocusWithin && !element.Focus())
                    Tab.Focus();
            }
        }

        public void Show()
        {
            if (!IsHidden) return;
            var pane = (TabControl)Owner.View;
            pane.Items.Insert(Math.Min(index, pane.Items.Count), Tab);
            IsHidden = false;
            DockingManager.Refresh(Owner);
            IsActive = true;
        }

        public void Hide()
        {
            if (IsHidden) return;
            var pane = (TabControl)Owner.View;
            index = pane.Items.IndexOf(Tab);
            pane.Items.Remove(Tab);
            IsHidden = true;
            DockingManager.Refresh(Owner);
        }
    }
}
