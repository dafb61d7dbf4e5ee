/*
 * Implements a desk tile for one control zone. The public зона model backs the XAML bindings, the
 * property window and persistence, while spContent holds DeskContext tiles for the devices linked
 * to the zone. Selection and minimization are dependency properties whose CLR setters also change
 * visibility and push зона to the main window's property window. Save writes the zone fields and
 * then a nested context with the device tiles. Load reads the same fields back, through a packed
 * bit field in binary mode and through the Deserialize callback. Context-menu actions change the
 * desk at once and register undo/redo closures with ConfigHistoryManager.
 */
using Constructor.DeskItems;
using Constructor.TreeItems;
using Constructor.UI;
using Constructor.UIForms;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Constructor.UI.SaveCfg;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskZone.xaml
    /// </summary>
    public partial class DeskZone : BaseDeskClass
    {
        /// <summary>
        /// Stroke dash pattern for the zone outline. A gap of 0 draws a solid line, while
        /// dcDotted's 2-on/2-off pattern is shown on hover.
        /// </summary>
        DoubleCollection dcNormal = new DoubleCollection { 2, 0 };
        DoubleCollection dcDotted = new DoubleCollection { 2, 2 };

        /// <summary>
        /// Zone model shared by DataContext, the property window (passed by ref) and Save/Load. It
        /// is a public field so that it can be passed by ref.
        /// </summary>
        public ЗонаКонтроля зона = new ЗонаКонтроля(ПеречислениеТипыЗонКонтроля.Пожарная, "...");

        #region reflection
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskZone));

        /// <summary>
        /// The side effects live only in the CLR setter, so they run when code assigns IsSelected,
        /// not when WPF sets the property directly through SetValue. Setting true pushes зона to
        /// the property window every time, and the value also controls the selection border.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref зона, true);
                brSelectionBorder.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register("IsMinimized", typeof(bool), typeof(DeskZone));

        /// <summary>
        /// Collapses or shows spContent and swaps the two indicator text blocks. Every assignment,
        /// true or false, also sets IsSelected to true and so refreshes the property window.
        /// </summary>
        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set
            {
                spContent.Visibility = (value) ? Visibility.Collapsed : Visibility.Visible;
                tbHidenObjects.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
                tbShowedObjects.Visibility = (value) ? Visibility.Collapsed : Visibility.Visible;

                SetValue(IsMinimizedProperty, value);
                IsSelected = true;
            }
        }
        #endregion

        #region IO
        
        /// <summary>
        /// Callback for LoadCfg.ParseFile. It returns true for a recognised element name and false
        /// for any other, leaving the reaction to the parser. The service markers (the nested
        /// DeskZoneContext, this tile's own contextType and КонецУзла) are accepted without
        /// changing state.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            switch (name)
            {
                case nameof(зона.Наименование):
                    зона.Наименование = (string)LoadCfg.ParseElement(value);
                    break;
                case nameof(зона.ZoneID):
                    зона.ZoneID = (int)LoadCfg.ParseElement(value);
                    break;
                case nameof(зона.Тип):
                    зона.Тип = (ПеречислениеТипыЗонКонтроля)LoadCfg.ParseElement(value);
                    break;
                case nameof(зона.ДвойнаяСработка):
                    // bool.Parse needs the parsed element to be a string such as "True"; a
                    // non-string result becomes null and bool.Parse throws.
                    зона.ДвойнаяСработка = bool.Parse(LoadCfg.ParseElement(value) as string);
                    break;

                #region служебная
                case string b when b == FieldNameHelper.GetEnumName(SerializeContextType.DeskZoneContext):
                    return true;
                case string b when b == FieldNameHelper.GetEnumName(contextType) ||
                                   b == FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла):
                    return true;
                #endregion



                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The binary header must be read in the same order and with the same widths that Save
        /// writes: name (16), ZoneID (10 bits), type, then a 1-bit flag. For example, a packed flag
        /// bit of 1 becomes ДвойнаяСработка = true. ParseFile runs in both modes after that.
        /// </summary>
        public void Load(bool binSerialize)
        {
            if (binSerialize)
            {
                зона.Наименование = LoadCfg.ReadString(16);
                BitField64 bf = LoadCfg.ExtractData();
                зона.ZoneID = bf.Unpack(10);
                зона.Тип = bf.Unpack<ПеречислениеТипыЗонКонтроля>();
                зона.ДвойнаяСработка = bf.Unpack(1) != 0;
            }
            LoadCfg.ParseFile(Deserialize);            
            // Loaded zones start collapsed, and this assignment also selects the zone.
            IsMinimized = true;
        }
        /// <summary>
        /// Writes a root object for the zone holding its four fields, then a nested DeskZoneContext
        /// object holding the DeskContext tiles, and closes both in reverse order.
        /// </summary>
        public void Save()
        {
            OpenRootObject(this);
            PutElement(nameof(зона.Наименование), зона.Наименование, 16);
            PutElement(nameof(зона.ZoneID), зона.ZoneID, 10);
            PutElement(nameof(зона.Тип), зона.Тип);
            PutElement(nameof(зона.ДвойнаяСработка), зона.ДвойнаяСработка);
            // The child count is cast to byte, so 256 children would be recorded as 0. The count
            // covers every child, while only DeskContext children are saved below.
            OpenRootObject(SerializeContextType.DeskZoneContext, (byte)spContent.Children.Count);
            CheckDeskAccessor(this);
            for (int i = 0; i < spContent.Children.Count; i++)
            {
                if (spContent.Children[i] is DeskContext dc)
                    dc.Save();
            }
            CloseRootObject();
            CloseRootObject();
        }
        #endregion

        public DeskZone()
        {
            Create(null);
        }
        /// <summary>
        /// serialize and contextType are set first, so the base class can save this tile and
        /// Deserialize can recognise its marker. DataContext is set before InitializeComponent, so
        /// the XAML bindings resolve against зона.
        /// </summary>
        private void Create(DeskDirection accessor = null, ПеречислениеТипыЗонКонтроля Тип = ПеречислениеТипыЗонКонтроля.Пожарная)
        {
            serialize = Save;
            contextType = SerializeContextType.ЗонаКонтроля;

            DataContext = зона;

            зона.Тип = Тип;
            зона.FolderedItems = 0;
            зона.AddAccessor(accessor);

            InitializeComponent();

            IsSelected = false;
            IsMinimized = true;
        }

        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            // Switches between dotted and solid outline while the pointer is directly over the
            // border.
            brZoneFiled.StrokeDashArray = (isMouseOver) ? dcDotted : dcNormal;
        }

        /// <summary>
        /// A zone can be expanded only when it holds at least one child tile.
        /// </summary>
        public bool CanMaximized()
        {
            return (spContent.Children.Count !=0);
        }

        private void BtSizingContent_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click does not also reach Button_Click on the enclosing
            // element. Expanding an empty zone only selects it.
            e.Handled = true;
            if (IsMinimized)
            {
                if (CanMaximized())
                    IsMinimized = false;
                else
                    IsSelected = true;
            }
            else
                IsMinimized = true;
        }

        #region элементы зоны (va, VA)
        /// <summary>
        /// The index advances only when nothing was removed. This relies on dc.RemoveSelf taking
        /// the tile out of spContent, so the next child slides into the same index. Every tile
        /// whose device is bdcc (by reference) is removed, not just the first.
        /// </summary>
        public void RemoveContextDevice(BaseDevContextClass bdcc)
        {
            int i = 0; while (i < spContent.Children.Count)
            {
                if (spContent.Children[i] is DeskContext dc && dc.device == bdcc)
                    dc.RemoveSelf();
                else i++;
            }
        }

        /// <summary>
        /// Detaches each device tile's device from its zone by clearing ParentAccessor, and empties
        /// nested zones recursively before the panel itself is cleared.
        /// </summary>
        private void ClearChildContext(StackPanel spc)
        {
            for (int i = 0; i < spc.Children.Count; i++)
            {
                if (spc.Children[i] is DeskContext deskContext)
                    deskContext.device.ParentAccessor = null;
                if (spc.Children[i] is DeskZone deskZone)
                    deskZone.ClearContext();
            }
            spc.Children.Clear();
        }
        public void ClearContext()
        {
            ClearChildContext(spContent);
        }
        /// <summary>
        /// Takes the element (this tile by default) out of its logical parent when that parent is a
        /// StackPanel or WrapPanel; any other parent leaves it in place. In every case the zone is
        /// then unlinked from its directions and groups.
        /// </summary>
        public void RemoveSelf(UIElement adding = null)
        {
            if (adding == null)
                adding = this;

            DependencyObject par = LogicalTreeHelper.GetParent(adding);

            if (par is StackPanel stackPanel)
                stackPanel.Children.Remove(adding);
            if (par is WrapPanel wp)
                wp.Children.Remove(adding);

            RemoveFromAccessors();
        }
        /// <summary>
        /// Directions are unlinked in a first pass and control groups in a second.
        /// </summary>
        public void RemoveFromAccessors()
        {
            for (int i = 0; i < зона.ParentAccessorsList.Count; i++)
            {
                if (зона.ParentAccessorsList[i] is DeskDirection deskDirection)
                    deskDirection.RemoveDependency(this);
            }
            for (int i = 0; i < зона.ParentAccessorsList.Count; i++)
            {
                if (зона.ParentAccessorsList[i] is DeskControlGroup deskGroup)
                    deskGroup.RemoveDependency(this);
            }

            //сброс "владельца"
            зона.ParentAccessorsList = new List<object>();
        }
        public void InvalidateCounters()
        {
            // FolderedItems mirrors the number of children in spContent, nested zones included.
            зона.FolderedItems = spContent.Children.Count;
        }

        private DeskContext AddListViewElement(ListViewItem lvi)
        {
            if (lvi == null) return null;
            // A Tag that is not a BaseDevContextClass yields null, and no tile is added.
            return AddElenemt(lvi.Tag as BaseDevContextClass);
        }
        /// <summary>
        /// Creates a new tile on each call without checking for duplicates, so adding the same
        /// device twice gives two tiles. The zone is then expanded, which also selects it.
        /// </summary>
        public DeskContext AddElenemt(BaseDevContextClass element)
        {
            if (element == null) return null;
            DeskContext res = new DeskContext(element, this);
            spContent.Children.Add(res);
            InvalidateCounters();
            brMinimizingButton.Background = GetMinimizedBackgroundVal();
            IsMinimized = false;
            return res;
        }
        #endregion

        #region контекстное меню (ca, CA)

        private void AddContent()
        {
            UIHelpers.ClearSelection();
            AddFromDesk wnd = new AddFromDesk(this);
            // Tiles are added immediately. The history command captures the same DeskContext
            // objects, so redo reinserts those instances rather than new ones.
            if (wnd.ShowDialog().Value)
            {
                DeskZone targetZone = this;

                var addedContexts = new List<DeskContext>();
                for (int i = 0; i < wnd.Объекты.SelectedItems.Count; i++)
                {
                    if (wnd.Объекты.SelectedItems[i] is ListViewItem lvi)
                    {
                        DeskContext dc = AddListViewElement(lvi);
                        if (dc != null)
                        {
                            addedContexts.Add(dc);
                        }
                    }
                }

                // Nothing was added, so no history entry is recorded.
                if (addedContexts.Count == 0)
                    return;

                // Label example: one device named "Датчик" gives "устройства 'Датчик'", and three
                // devices give "устройств (3 шт.)".
                string name = addedContexts.Count == 1
                    ? $"устройства '{addedContexts[0].device?.ItemText ?? "Устройство"}'"
                    : $"устройств ({addedContexts.Count} шт.)";

                ConfigHistoryManager.PlaceCommand(
                    $"привязки {name} к зоне контроля \"{targetZone.зона.DisplayName}\"",
                    () =>
                    {
                        // Undo removes whatever tile of this zone holds each added device, which
                        // may be a new one from an undone block delete. Redo puts the original
                        // DeskContext objects back and links their devices to this zone again.
                        foreach (var dc in addedContexts)
                            targetZone.RemoveContextDevice(dc.device);
                        targetZone.InvalidateCounters();
                        targetZone.brMinimizingButton.Background = targetZone.GetMinimizedBackgroundVal();
                        UIHelpers.ClearSelection();
                    },
                    () =>
                    {
                        foreach (var dc in addedContexts)
                        {
                            if (dc.device != null)
                                dc.device.ParentAccessor = targetZone;
                            targetZone.spContent.Children.Add(dc);
                        }
                        targetZone.InvalidateCounters();
                        targetZone.brMinimizingButton.Background = targetZone.GetMinimizedBackgroundVal();
                        targetZone.IsMinimized = false;
                    },
                    addedContexts[0].device?.IconImage);
            }
        }

        private void Button_AddContent(object sender, RoutedEventArgs e)
        {
            // The zone is selected before the dialog opens, so the property window shows this
            // zone.
            IsSelected = true;
            AddContent();
        }

        private Brush GetMinimizedBackgroundVal()
        {
            // Light gray marks an empty zone whose expand button does nothing.
            if (!CanMaximized())
                return Brushes.LightGray;
            return Brushes.White;
        }

        private void Border_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            // Hover highlighting is suppressed for empty zones so the button does not look
            // clickable.
            if (!CanMaximized())
                isMouseOver = false;

            brMinimizingButton.Background = (isMouseOver) ?
                (Brush)Application.Current.Resources["BackgroundButtonGradientBrush"] :
                GetMinimizedBackgroundVal();
        }

        private void MenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // "Seize" (unlink) is offered only while the zone has at least one direction or group.
            miSeize.Visibility = (зона.ParentAccessorsList.Count == 0) ? Visibility.Collapsed : Visibility.Visible;

            // Only the change from hidden to visible, that is the menu opening, clears other
            // selections and selects this zone.
            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }

        private void MiAdd_Click(object sender, RoutedEventArgs e)
        {
            AddContent();
        }

        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            // The list is copied before RemoveFromAccessors replaces it, and connection backups
            // are taken while the links still exist. Undo needs both to restore the former owners.
            var savedAccessors = new List<object>(зона.ParentAccessorsList);
            if (savedAccessors.Count == 0) return;

            var connectionBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);

            RemoveFromAccessors();

            IsSelected = true;
            RefreshPropertyWindow();

            ConfigHistoryManager.PlaceCommand(
                $"отвязка зоны контроля \"{зона.DisplayName}\" от всех направлений/групп",
                () =>
                {
                    // Owner list contents are restored first, then the connections recorded before
                    // unlinking.
                    ConfigHistoryManager.ReplaceWith(зона.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);
                    IsSelected = true;
                },
                () =>
                {
                    RemoveFromAccessors();
                    RefreshPropertyWindow();
                },
                зона.IconImage);
        }

        /// <summary>
        /// Backups are all taken before RemoveSelf and ClearContext. ClearContext clears each
        /// device's ParentAccessor and empties spContent, so afterwards there would be nothing left
        /// to record.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            DeskZone targetZone = this;

            var savedAccessors = new List<object>(зона.ParentAccessorsList);

            var connectionBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);

            var visualBackup = ConfigHistoryManager.BackupVisualPosition(targetZone);
            // A zone without a parent panel cannot be put back on undo, so deletion is abandoned
            // before anything changes.
            if (visualBackup.parentPanel == null) return;

            // Only tiles with a device are backed up, keyed by that device, for reinsertion into
            // this zone on undo.
            var savedContexts = ConfigHistoryManager.BackupInternalPanel<DeskContext>(
                spContent.Children,
                dc => dc.device != null,
                dc => dc.device,
                targetZone);

            RemoveSelf();
            ClearContext();
            UIHelpers.ClearProperties();

            ConfigHistoryManager.PlaceCommand(
                $"удаления зоны контроля №{зона.ZoneID}",
                () =>
                {
                    // Undo order: owner list, position on the desk, device tiles, then the
                    // connections to directions and groups.
                    ConfigHistoryManager.ReplaceWith(targetZone.зона.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    ConfigHistoryManager.RestoreInternalPanel(savedContexts);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);
                    IsSelected = true;
                },
                () =>
                {
                    targetZone.RemoveSelf();
                    targetZone.ClearContext();
                    UIHelpers.ClearProperties();
                },
                targetZone.зона.IconImage);
        }

        private void RefreshPropertyWindow()
        {
            // Pushes the changed owner list to the property window only if this zone is the one
            // shown there.
            if (IsSelected)
                (Window.GetWindow(Application.Current.MainWindow) as MainWindow)?.ItemToPropertyWindow(ref зона, true);
        }

        #endregion

        #region ui
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            // Selects the zone on a mouse press and stops the event from bubbling to enclosing
            // desk elements.
            IsSelected = true;
            e.Handled = true;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the zone first updates the property window, then keyboard focus is put on
            // the name box.
            IsSelected = true;
            tbНаименование.Focus();
        }
        #endregion
    }
}
