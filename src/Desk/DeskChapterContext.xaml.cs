/*
 * Shows a direction as a tile inside a chapter tile on the desk. Create wires the save delegate
 * and context type, binds the view to the direction's направление model, registers the chapter as
 * an accessor of that model, and only then builds the XAML. Selecting the tile sends направление
 * to the main window's property panel and shows the selection border. The "seize" menu item
 * unlinks the tile from its chapter and records an undo/redo command with ConfigHistoryManager.
 */
using Constructor.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskChapterContext.xaml
    /// </summary>
    public partial class DeskChapterContext
    {
        /// <summary>
        /// Holds the DeskChapter tile that contains this tile; the ParentAccessor wrapper casts the
        /// value straight to DeskChapter.
        /// </summary>
        public static readonly DependencyProperty ParentDirectionProperty =
                            DependencyProperty.Register("ParentDirection", typeof(DeskChapter), typeof(DeskChapterContext));

        /// <summary>
        /// The setter below runs only when code assigns the wrapper, not when a binding sets the
        /// value.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
                            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskChapterContext));

        public DeskChapter ParentAccessor
        {
            get { return (DeskChapter)GetValue(ParentDirectionProperty); }
            set { SetValue(ParentDirectionProperty, value); }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            // The setter depends on direction and brSelectionBorder, so it must not run before
            // Create has finished InitializeComponent. Setting false still updates the border.
            set
            {
                SetValue(IsSelectedProperty, value);
                // direction.направление is passed by ref, so ItemToPropertyWindow may assign the
                // field itself.
                if (value)
                {
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref direction.направление, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Dash 2 with gap 0 draws a solid outline. The hover handler swaps in dcDotted, which is
        /// dash 2 with gap 2.
        /// </summary>
        private readonly DoubleCollection dcNormal = new DoubleCollection { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection { 2, 2 };
        /// <summary>
        /// Read by IsSelected, Save and the undo closures, so it must be set before any of them
        /// run.
        /// </summary>
        public DeskDirection direction;

        public DeskChapterContext(DeskDirection direction, DeskChapter accessor)
        {
            Create(direction, accessor);
        }

        /// <summary>
        /// Called through the serialize delegate set in Create. It pairs this tile with the saved
        /// element that SaveCfg.ElementAt finds for direction.
        /// </summary>
        public void Save()
        {
            SaveCfg.CreateContextObject(this, SaveCfg.ElementAt(direction));
        }

        /// <summary>
        /// DataContext and direction are assigned before InitializeComponent, so XAML bindings and
        /// handlers that fire during load already see the model.
        /// </summary>
        void Create(DeskDirection direction, DeskChapter accessor)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.DeskChapterContext;
            DataContext = direction.направление;
            this.direction = direction;
            ParentAccessor = accessor;
            direction.направление.AddAccessor(accessor);
            InitializeComponent();
        }

        /// <summary>
        /// Marking the event handled stops it bubbling to the enclosing chapter tile, which would
        /// otherwise react to the same click.
        /// </summary>
        private void Button_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseDirectlyOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseDirectlyOver ? dcDotted : dcNormal;
        }

        /// <summary>
        /// Acts only on the hidden-to-visible change. The other selection is cleared and this tile
        /// is selected, so the menu acts on the highlighted tile.
        /// </summary>
        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }

        /// <summary>
        /// Убрать визуального потомка
        /// </summary>
        /// <param name="adding">Не используется</param>
        public void RemoveSelf(DeskChapterContext adding = null)
        {
            // The chapter removes the tile. If it then reports it cannot be maximized and is still
            // open, it is collapsed.
            ParentAccessor.DeleteContext(this);
            if (!ParentAccessor.CanMaximized())
            {
                if (!ParentAccessor.IsMinimized)
                {
                    ParentAccessor.IsMinimized = true;
                }
            }
        }

        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            // The panel, element and index are captured before removal so undo can put the tile
            // back at the same slot. A null panel means the tile is not hosted, and nothing
            // changes.
            var targetContext = this;
            (Panel parent, UIElement element, int index) = Constructor.UIForms.ConfigHistoryManager.BackupVisualPosition(targetContext);
            if (parent == null) return;
            var oldParentAccessor = targetContext.ParentAccessor;
            var currentDirection = targetContext.direction;

            // The removal happens now. PlaceCommand below only records how to reverse and repeat
            // it.
            RemoveSelf();
            UI.UIHelpers.ClearSelection();

            // Falls back to a generic word when the direction or its model is missing.
            string elementName = currentDirection?.направление?.DisplayName ?? "направления";
            string actionDescription = $"отвязки направления \"{elementName}\" из раздела";

            Action actionUndo = () =>
            {
                // Restoring ParentAccessor first lets a later redo call RemoveSelf on the same
                // chapter.
                targetContext.ParentAccessor = oldParentAccessor;
                Constructor.UIForms.ConfigHistoryManager.RestoreVisualPosition((parent, element, index));
                if (oldParentAccessor != null)
                {
                    // Undo reinserts the tile, restores the accessor link and counters, then
                    // reopens the parent so the restored tile is visible.
                    currentDirection?.направление?.ParentAccessorsList?.Add(oldParentAccessor);
                    oldParentAccessor.InvalidateCounters();
                    oldParentAccessor.IsMinimized = false;
                }
                // Selecting the restored tile also pushes its model back to the property panel.
                targetContext.IsSelected = true;
            };

            // Redo repeats the same removal, relying on the ParentAccessor that undo restored.
            Action actionRedo = () =>
            {
                targetContext.RemoveSelf();
                UI.UIHelpers.ClearSelection();
            };

            // Uses the direction's icon, then the chapter's, and null if neither exists.
            var icon = currentDirection?.направление?.IconImage ?? oldParentAccessor?.раздел?.IconImage;
            Constructor.UIForms.ConfigHistoryManager.PlaceCommand(actionDescription, actionUndo, actionRedo, icon);
        }
    }
}
