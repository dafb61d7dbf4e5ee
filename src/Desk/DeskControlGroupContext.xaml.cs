/*
 * Shows a zone, direction or chapter as a tile inside a control group tile. Each of the three
 * constructors stores the wrapped desk object in contextObject and binds the view to its model.
 * Each also sets a distinct context type for saving and registers the accessor before the XAML is
 * built. Selecting the tile sends the matching model to the main window's property panel.
 * RemoveSelf detaches the tile from its panel and undoes the accessor link and the group's item
 * count. The "seize" menu item performs that removal and records an undo/redo pair with
 * ConfigHistoryManager.
 */
using Constructor.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskControlGroupContext.xaml
    /// </summary>
    public partial class DeskControlGroupContext
    {
        /// <summary>
        /// Typed object. RemoveSelf and undo do their bookkeeping only when the value is a
        /// DeskControlGroup.
        /// </summary>
        public static readonly DependencyProperty ParentAccessorProperty =
                            DependencyProperty.Register("ParentAccessor", typeof(object), typeof(DeskControlGroupContext));

        public static readonly DependencyProperty IsSelectedProperty =
                            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskControlGroupContext));

        public object ParentAccessor
        {
            get { return GetValue(ParentAccessorProperty); }
            set { SetValue(ParentAccessorProperty, value); }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            // Each type test opens the model field of the matching desk object by ref. If
            // contextObject is none of the three types, only the border changes.
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                {
                    if (contextObject is DeskZone z)
                    {
                        (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref z.зона, true);
                    }
                    if (contextObject is DeskDirection d)
                    {
                        (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref d.направление, true);
                    }
                    if (contextObject is DeskChapter c)
                    {
                        (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref c.раздел, true);
                    }
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set by the constructors. Save and IsSelected use it to reach the desk object behind
        /// DataContext.
        /// </summary>
        public object contextObject;

        public void Save()
        {
            // Called through the serialize delegate. It pairs this tile with the saved element for
            // contextObject.
            SaveCfg.CreateContextObject(this, SaveCfg.ElementAt(contextObject));
        }

        private readonly DoubleCollection dcNormal = new DoubleCollection { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection { 2, 2 };

        /// <summary>
        /// The accessor defaults to null and is still passed to AddAccessor and stored as
        /// ParentAccessor.
        /// </summary>
        public DeskControlGroupContext(DeskZone zone, object accessor = null)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            // The context type tells the saver which of the three kinds of content the tile holds.
            contextType = SerializeContextType.DeskControlZoneContext;
            DataContext = zone.зона;
            zone.зона.AddAccessor(accessor);
            contextObject = zone;
            ParentAccessor = accessor;
            InitializeComponent();
        }

        /// <summary>
        /// Same sequence as the zone constructor, for a direction.
        /// </summary>
        public DeskControlGroupContext(DeskDirection direction, object accessor = null)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.DeskControlDirectionContext;
            DataContext = direction.направление;
            direction.направление.AddAccessor(accessor);
            contextObject = direction;
            ParentAccessor = accessor;
            InitializeComponent();
        }

        /// <summary>
        /// Same sequence as the zone constructor, for a chapter.
        /// </summary>
        public DeskControlGroupContext(DeskChapter chapter, object accessor = null)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.DeskControlChapterContext;
            DataContext = chapter.раздел;
            chapter.раздел.AddAccessor(accessor);
            contextObject = chapter;
            ParentAccessor = accessor;
            InitializeComponent();
        }

        /// <summary>
        /// Handling the click keeps it from reaching the enclosing group tile.
        /// </summary>
        private void Button_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Hover switches the outline from solid (2,0) to dashed (2,2) and back.
        /// </summary>
        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseDirectlyOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseDirectlyOver ? dcDotted : dcNormal;
        }

        /// <summary>
        /// Acts only when the menu opens. Other selections are cleared and this tile is selected.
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
        /// <param name="remove">Удаляемый объект-потомок</param>
        public void RemoveSelf(DeskControlGroupContext remove = null)
        {
            // Called with no argument the tile removes itself.
            if (remove == null)
                remove = this;

            // убираем из главного параметра прибора
            var parent = LogicalTreeHelper.GetParent(remove);
            // Only StackPanel and WrapPanel hosts are detached. Under any other logical parent the
            // tile stays in place, but the accessor bookkeeping below still runs.
            if (parent is StackPanel stackPanel)
            {
                stackPanel.Children.Remove(remove);
            }

            if (parent is WrapPanel wrapPanel)
            {
                wrapPanel.Children.Remove(remove);
            }

            // в каждом визуальном уродстве есть DeskControlGroup - записываем об уходе потомка
            if (remove.ParentAccessor is DeskControlGroup group)
            {
                // DataContext holds one of three model types, and whichever one matches drops the
                // group from its accessors.
                if (remove.DataContext is DeskItems.Направление dir)
                {
                    dir.RemoveAccessor(group);
                }
                if (remove.DataContext is DeskItems.Раздел ch)
                {
                    ch.RemoveAccessor(group);
                }
                if (remove.DataContext is DeskItems.ЗонаКонтроля zn)
                {
                    zn.RemoveAccessor(group);
                }
                // Undo increments the same counter, so a remove followed by an undo leaves it
                // unchanged.
                group.группаУправления.DependencyItemsCount--;
                // Collapses the group when it reports it can no longer be maximized and is still
                // open.
                if (!group.CanMaximized())
                {
                    if (!group.IsMinimized)
                    {
                        group.IsMinimized = true;
                    }
                }
            }

            // Clearing the link makes a second RemoveSelf skip the bookkeeping. For example, two
            // calls decrement DependencyItemsCount once, not twice.
            remove.ParentAccessor = null;
        }

        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            var targetContext = this;
            (Panel parent, UIElement element, int index) = Constructor.UIForms.ConfigHistoryManager.BackupVisualPosition(targetContext);
            // A null panel means the tile is not hosted, so no removal or history entry happens.
            if (parent == null) return;
            var oldParentAccessor = targetContext.ParentAccessor;
            // The model is captured so the undo closure can re-register the group even after
            // ParentAccessor is cleared.
            var currentDataContext = targetContext.DataContext;

            RemoveSelf();
            UI.UIHelpers.ClearSelection();

            // Generic fallback. A direction with DisplayName 5 yields "отвязки направления №5 из
            // группы управления".
            string elementName = "объекта";
            if (currentDataContext is DeskItems.Направление dir) elementName = $"направления №{dir.DisplayName}";
            else if (currentDataContext is DeskItems.Раздел ch) elementName = $"раздела №{ch.DisplayName}";
            else if (currentDataContext is DeskItems.ЗонаКонтроля zn) elementName = $"зоны №{zn.DisplayName}";

            string actionDescription = $"отвязки {elementName} из группы управления";

            // Undo reverses RemoveSelf: it restores the link, the accessor and the count, reopens
            // the group, then reinserts and selects the tile.
            Action actionUndo = () =>
            {
                // RemoveSelf set ParentAccessor to null, so it must be restored for redo to find
                // the group again.
                targetContext.ParentAccessor = oldParentAccessor;
                if (oldParentAccessor is DeskControlGroup oldGroup)
                {
                    if (currentDataContext is DeskItems.Направление dirItem) dirItem.AddAccessor(oldGroup);
                    else if (currentDataContext is DeskItems.Раздел chItem) chItem.AddAccessor(oldGroup);
                    else if (currentDataContext is DeskItems.ЗонаКонтроля znItem) znItem.AddAccessor(oldGroup);
                    
                    oldGroup.группаУправления.DependencyItemsCount++;
                    oldGroup.IsMinimized = false;
                }
                Constructor.UIForms.ConfigHistoryManager.RestoreVisualPosition((parent, element, index));
                targetContext.IsSelected = true;
            };

            // Redo calls RemoveSelf again, which decrements the count restored by undo.
            Action actionRedo = () =>
            {
                targetContext.RemoveSelf();
                UI.UIHelpers.ClearSelection();
            };

            // The icon is null when the old parent is not a control group.
            var icon = (oldParentAccessor as DeskControlGroup)?.группаУправления?.IconImage;
            Constructor.UIForms.ConfigHistoryManager.PlaceCommand(actionDescription, actionUndo, actionRedo, icon);
        }
    }
}
