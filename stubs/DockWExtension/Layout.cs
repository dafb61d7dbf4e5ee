// Stand-in for the docking library DockWExtension (not served by any registry): layout model only.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DockWExtension.Layout
{
    public abstract class LayoutElement : FrameworkContentElement { }

    [ContentProperty("Children")]
    public abstract class LayoutContainer : LayoutElement
    {
        public ObservableCollection<LayoutElement> Children { get; } = new ObservableCollection<LayoutElement>();
        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);
        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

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
    public class LayoutAnchorablePane : LayoutContainer { }
    public class LayoutDocumentPane : LayoutContainer { }

    [ContentProperty("Content")]
    public class LayoutAnchorable : LayoutElement
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public bool IsHidden { get; private set; }
        public bool IsSelected { get; set; }
        public bool IsActive { get; set; }
        public void Show() { IsHidden = false; }
        public void Hide() { IsHidden = true; }
    }
}
