/*
 * Shows one device context as a selectable desk tile and lets it be unbound from the zone or
 * direction that holds it. Selecting it through IsSelected shows the selection border and, when
 * true, hands the device to the main window's property window. RemoveSelf takes the tile out of
 * its panel, lowers the parent's item counter and collapses the parent if needed. The unbind menu
 * action wraps RemoveSelf in an undoable history command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Constructor.Desk;
using Constructor.UI;
using Constructor.UIForms;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskContext.xaml
    /// </summary>
    public partial class DeskContext : BaseDeskClass
    {
        public static readonly DependencyProperty IsSelectedProperty =
                    DependencyProperty.Register("IsSelected", typeof(bool),typeof(DeskContext));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            // These side effects run only when assigned through this wrapper, not when the
            // dependency property is set directly.
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                    ((System.Windows.Window.GetWindow(Application.Current.MainWindow)) as MainWindow).ItemToPropertyWindow(device, true);

                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Serves as DataContext, and its ParentAccessor records the zone or direction that holds
        /// this tile.
        /// </summary>
        public Constructor.TreeItems.BaseDevContextClass device;

        public void Save()
        {
            // Create assigns this as the serialize callback, so it writes this tile against its
            // device's config entry.
            UI.SaveCfg.CreateContextObject(this,UI.SaveCfg.ElementAt(device));
        }
        /// <summary>
        /// Solid stroke normally; 2-on, 2-off dashes while the mouse is directly over the zone.
        /// </summary>
        private readonly DoubleCollection dcNormal = new DoubleCollection() { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection() { 2, 2};

        public DeskContext(TreeItems.BaseDevContextClass device, object accessor = null)
        {
            Create(device, accessor);
        }

        /// <summary>
        /// serialize, device and ParentAccessor are set before InitializeComponent so XAML bindings
        /// already see the device.
        /// </summary>
        private void Create(TreeItems.BaseDevContextClass device, object accessor=null)
        {
            serialize = Save;
            contextType = SerializeContextType.DeskContext;
            DataContext = device;
            this.device = device;
            this.device.ParentAccessor=accessor;
            InitializeComponent();
        }
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
            // Marking it handled keeps the click from bubbling up to containing tiles or panels.
            e.Handled = true;
        }
        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isMouseDirectlyOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseDirectlyOver ? dcDotted : dcNormal;
        }

        /// <summary>
        /// Defaults to this tile; parents other than StackPanel or WrapPanel keep the child, but
        /// counters and ParentAccessor are still updated.
        /// </summary>
        public void RemoveSelf(DeskContext adding = null)
        {
            
            if (adding == null)
                adding = this;
            var parent = LogicalTreeHelper.GetParent(adding);
            if (parent is StackPanel stackPanel)
            {
                stackPanel.Children.Remove(adding);
            }
            if (parent is WrapPanel wrapPanel)
            {
                wrapPanel.Children.Remove(adding);
            }

            if (adding.device.ParentAccessor is DeskZone dz)
            {
                dz.зона.FolderedItems--;
                // A parent that can no longer be maximized after the decrement is collapsed.
                if (!dz.CanMaximized() && !dz.IsMinimized)
                    dz.IsMinimized = true;

            }
            if (adding.device.ParentAccessor is DeskDirection dd)
            {
                dd.направление.ControlNodesCount--;
                if (!dd.CanMaximized() && !dd.IsMinimized)
                    dd.IsMinimized = true;
            }
            // Cleared last because the checks above depend on it.
            adding.device.ParentAccessor = null;
        }

        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on the hidden-to-visible transition, so the right-clicked tile becomes the
            // only selection.
            if ((bool)e.NewValue && !((bool)e.OldValue))
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }


        private void MiSeize_Click(object sender , RoutedEventArgs e)
        {
            var targetContext = this;
            var visualBackup = ConfigHistoryManager.BackupVisualPosition(targetContext);
            // An unplaced tile yields no removal and no history entry.
            if (visualBackup.parentPanel == null)
                return;

            // Captured before RemoveSelf clears ParentAccessor, so undo can restore it.
            var oldParentAccessor = targetContext.device?.ParentAccessor;

            RemoveSelf();
            UIHelpers.ClearSelection();

            ConfigHistoryManager.PlaceCommand(
                $"отвязка устройства \"{device?.ItemText}\"",
                undo: () =>
                {
                    if (targetContext.device != null)
                        targetContext.device.ParentAccessor = oldParentAccessor;

                    // The tile goes back before the counters are recounted from the panel.
                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);

                    if (oldParentAccessor is DeskZone oldZone)
                        oldZone.InvalidateCounters();
                    else if (oldParentAccessor is DeskDirection oldDirection)
                        oldDirection.InvalidateCounters();

                    // Clears the tree item's selection, then selects the tile, which shows it in
                    // the property window.
                    device.IsSelected = false;
                    IsSelected = true;
                },
                redo: () =>
                {
                    // Repeats the full removal, so the parent's counter is decremented again.
                    targetContext.RemoveSelf();
                    UIHelpers.ClearSelection();
                    IsSelected = false;
                },
                icon: targetContext.device?.IconImage
            );
        }
    }
}
