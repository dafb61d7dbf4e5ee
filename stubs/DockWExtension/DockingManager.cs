// Stand-in for the docking library DockWExtension (not served by any registry): lays the declared panes out.
using System.Windows.Controls;
using System.Windows.Markup;
using DockWExtension.Layout;

namespace DockWExtension
{
    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        public LayoutRoot Layout { get; set; }
    }
}
