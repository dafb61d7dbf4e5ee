/*
 * Shows a control zone as a tile inside a direction tile. Create binds the view to the zone's зона
 * model, registers the accessor and wires saving before building the XAML. Selecting the tile
 * sends зона to the main window's property panel. RemoveSelf detaches the tile, drops the
 * direction from the zone's accessors and refreshes the direction's counters. The "seize" menu
 * item does this removal and records an undo/redo command with ConfigHistoryManager.
 */
using Constructor.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskDirectionContext.xaml
    /// </summary>
    public partial class DeskDirectionContext
    {
        /// <summary>
        /// Stored as object. RemoveSelf and undo act on it only when it is a DeskDirection.
        /// </summary>
        public static readonly DependencyProperty ParentDirectionProperty =
                            DependencyProperty.Register("ParentDirection", typeof(object), typeof(DeskDirectionContext));

        public static readonly DependencyProperty IsSelectedProperty =
                            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskDirectionContext));

        public object ParentAccessor
        {
            get { return GetValue(ParentDirectionProperty); }
            set { SetValue(ParentDirectionProperty, value); }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set
            {
                // When selected, zone.зона is passed by ref, so ItemToPropertyWindow may assign
                // the field.
                SetValue(IsSelectedProperty, value);
                if (value)
                {
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref zone.зона, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set in Create. IsSelected and Save read it, so it must be assigned before either runs.
        /// </summary>
        public DeskZone zone;
        public void Save()
        {
            SaveCfg.CreateContextObject(this, SaveCfg.ElementAt(zone));
        }

        private readonly DoubleCollection dcNormal = new DoubleCollection { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection { 2, 2 };

        public DeskDirectionContext(DeskZone zone, object accessor = null)
        {
            Create(zone, accessor);
        }

        void Create(DeskZone zone, object accessor = null)
        {
            // The save delegate, context type, DataContext and accessor link are set before
            // InitializeComponent, so bindings see the model during load.
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.DeskDirectionContext;
            DataContext = zone.зона;
            zone.зона.AddAccessor(accessor);
            this.zone = zone;
            ParentAccessor = accessor;
            InitializeComponent();
        }

        /// <summary>
        /// Handling the click stops it bubbling to the enclosing direction tile.
        /// </summary>
        private void Button_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Hover shows a dashed outline (2,2). Otherwise the outline is solid (2,0).
        /// </summary>
        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseDirectlyOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseDirectlyOver ? dcDotted : dcNormal;
        }

        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires only on the hidden-to-visible change, so the menu acts on this tile alone.
            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }

        /// <summary>
        /// Убрать визуального потомка
        /// </summary>
        /// <param name="remove">Удаляемый объект-потомок</param>
        public void RemoveSelf(DeskDirectionContext remove = null)
        {
            // Called with no argument, the tile removes itself.
            if (remove == null)
                remove = this;

            // убираем из главного параметра прибора
            var parent = LogicalTreeHelper.GetParent(remove);
            // Only StackPanel and WrapPanel parents are handled. Any other parent leaves the tile
            // where it is.
            if (parent is StackPanel stackPanel)
            {
                stackPanel.Children.Remove(remove);
            }

            if (parent is WrapPanel wrapPanel)
            {
                wrapPanel.Children.Remove(remove);
            }

            // в каждом визуальном уродстве есть DeskDirection - записываем об уходе потомка
            if (remove.ParentAccessor is DeskDirection direction)
            {
                // Drops the direction from the zone's accessors only when DataContext is a
                // ЗонаКонтроля.
                if (remove.DataContext is DeskItems.ЗонаКонтроля z)
                {
                    z.RemoveAccessor(direction);
                }
                // Counters are recomputed here instead of decremented, so undo only needs to call
                // InvalidateCounters again.
                direction.InvalidateCounters();
                // The direction is collapsed when it can no longer be maximized and is still open.
                if (!direction.CanMaximized())
                {
                    if (!direction.IsMinimized)
                    {
                        direction.IsMinimized = true;
                    }
                }
            }

            // Cleared so a repeated call skips the accessor and counter work.
            remove.ParentAccessor = null;
        }

        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            var targetContext = this;
            (Panel parent, UIElement element, int index) = Constructor.UIForms.ConfigHistoryManager.BackupVisualPosition(targetContext);
            // A null panel means the tile is not hosted. The method returns with nothing removed
            // or recorded.
            if (parent == null) return;
            var oldParentAccessor = targetContext.ParentAccessor;
            // Captured before RemoveSelf so undo can re-add the accessor after ParentAccessor is
            // cleared.
            var currentDataContext = targetContext.DataContext;

            RemoveSelf();
            UI.UIHelpers.ClearSelection();
            // Uses the zone's DisplayName, or a generic word when the DataContext is not a zone.
            string elementName = currentDataContext is DeskItems.ЗонаКонтроля zone ? zone.DisplayName : "прибора";
            string actionDescription = $"отвязка объекта \"{elementName}\" из направления";

            // Undo restores the link and the visual slot, re-registers the zone with the
            // direction, refreshes its counters, reopens it and selects the tile.
            Action actionUndo = () =>
            {
                targetContext.ParentAccessor = oldParentAccessor;
                Constructor.UIForms.ConfigHistoryManager.RestoreVisualPosition((parent, element, index));
                if (oldParentAccessor is DeskDirection oldDir)
                {
                    if (currentDataContext is DeskItems.ЗонаКонтроля z)
                    {
                        z.AddAccessor(oldDir);
                    }
                    oldDir.InvalidateCounters();
                    oldDir.IsMinimized = false;
                }
                targetContext.IsSelected = true;
            };

            // Redo works because undo put back the ParentAccessor that RemoveSelf needs.
            Action actionRedo = () =>
            {
                targetContext.RemoveSelf();
                UI.UIHelpers.ClearSelection();
            };

            // The icon is null unless the old parent is a DeskDirection.
            var icon = (oldParentAccessor as DeskDirection)?.направление?.IconImage;
            Constructor.UIForms.ConfigHistoryManager.PlaceCommand(actionDescription, actionUndo, actionRedo, icon);
        }
    }
}
