/*
 * A WPF desk element for one control group holds its model in группаУправления and a panel of
 * dependency contexts (zones, directions or chapters), and keeps the two in step. Selecting the
 * element pushes the model into the main window's property panel, and minimizing swaps the
 * dependency panel for a placeholder. Save writes the group's fields and then a nested block in
 * which each dependency context saves itself. Load reads the same fields back in the same order,
 * from a packed binary header or from named elements. The seize, delete and add handlers take
 * backups before they change anything, then register undo/redo commands with ConfigHistoryManager.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Constructor.DeskItems;
using Constructor.TreeItems;
using System.Windows.Media;
using System.Collections.Generic;
using Constructor.UI;
using Constructor.UIForms;
using Constructor.PropertyIF;
using static Constructor.UI.SaveCfg;
using static Constructor.UI.LoadCfg;

namespace Constructor.Desk
{
    /// <summary>
    /// Логика взаимодействия для DeskControlGroup.xaml
    /// </summary>
    public partial class DeskControlGroup : BaseDeskClass
    {
        /// <summary>
        /// Both properties are registered without metadata callbacks, so their side effects live
        /// only in the CLR wrappers below; a SetValue call made outside the wrappers changes the
        /// value without touching the UI.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskControlGroup));
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(DeskControlGroup));
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty); 
            // Every assignment of true sends the model by ref to the main window's property panel
            // again, even if the group was already selected; the selection border then follows the
            // value.
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                {
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref группаУправления, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty); 
            // True collapses the dependency panel and gDependency and shows the
            // tbHidenDependencies placeholder; false does the reverse. Every assignment also
            // selects the group, including the one made during construction in Create.
            set
            {
                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                tbHidenDependencies.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;

                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                gDependency.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                SetValue(IsMinimizedProperty, value);
                IsSelected = true;
            }
        }

        /// <summary>
        /// Callback for LoadCfg.ParseFile, called once per named element. The int and enum fields
        /// cast ParseElement's result directly. The bool fields take it as a string and pass it to
        /// bool.Parse, which throws FormatException on text other than True/False, in any letter
        /// case. Returns true for recognized names and false for anything else.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                группаУправления.Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "ControlGroupID")
                группаУправления.ControlGroupID = (int)LoadCfg.ParseElement(value);
            else if (name == "Тип")
                группаУправления.Тип = (ПеречислениеТипыГруппУправления)LoadCfg.ParseElement(value);
            else if (name == "НазначениеЗон")
                группаУправления.НазначениеЗон = (ПеречислениеНазначениеГруппыУправленияЗоны)LoadCfg.ParseElement(value);
            else if (name == "СнятьПоставить")
                группаУправления.СнятьПоставить = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "ПускОстанов")
                группаУправления.ПускОстанов = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "АвтоматикаОтклВкл")
                группаУправления.АвтоматикаОтклВкл = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "Сбросить")
                группаУправления.Сбросить = bool.Parse(LoadCfg.ParseElement(value) as string);
            else
            {
                // Names that open child-context blocks, this object's own context and the
                // end-of-node marker count as recognized, but they leave the model untouched.
                if (FieldNameHelper.GetEnumName(SerializeContextType.DeskControlContext) == name
                    || FieldNameHelper.GetEnumName(SerializeContextType.DeskControlDirectionContext) == name
                    || FieldNameHelper.GetEnumName(SerializeContextType.DeskControlZoneContext) == name)
                    return true;
                if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
                    return true;
                return false;
            }
            return true;
        }

        public void Load(bool binSerialize)
        {
            // The binary header must mirror Save's order: a 16-character name, then one 64-bit
            // field holding a 10-bit ID (0–1023), the two enums and four 1-bit flags, where any
            // nonzero bit means true.
            if (binSerialize)
            {
                группаУправления.Наименование = LoadCfg.ReadString(16);
                BitField64 bits = LoadCfg.ExtractData();
                группаУправления.ControlGroupID = bits.Unpack(10);
                группаУправления.Тип = bits.Unpack<ПеречислениеТипыГруппУправления>();
                группаУправления.НазначениеЗон = bits.Unpack<ПеречислениеНазначениеГруппыУправленияЗоны>();
                группаУправления.СнятьПоставить = bits.Unpack(1) != 0;
                группаУправления.ПускОстанов = bits.Unpack(1) != 0;
                группаУправления.АвтоматикаОтклВкл = bits.Unpack(1) != 0;
                группаУправления.Сбросить = bits.Unpack(1) != 0;
            }
            // ParseFile runs in both modes, so binary loading continues with the named elements
            // and child blocks after the header.
            LoadCfg.ParseFile(new LoadCfg.ValueReceptedCallBack(Deserialize));
            // A loaded group always starts collapsed, whatever its number of children.
            IsMinimized = true;
        }

        /// <summary>
        /// Field order and widths here (16 for the name, 10 bits for the ID) must match Load's
        /// binary branch.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", группаУправления.Наименование, 16);
            SaveCfg.PutElement("ControlGroupID", группаУправления.ControlGroupID, 10);
            SaveCfg.PutElement("Тип", группаУправления.Тип);
            SaveCfg.PutElement("НазначениеЗон", группаУправления.НазначениеЗон);
            SaveCfg.PutElement("СнятьПоставить", группаУправления.СнятьПоставить);
            SaveCfg.PutElement("ПускОстанов", группаУправления.ПускОстанов);
            SaveCfg.PutElement("АвтоматикаОтклВкл", группаУправления.АвтоматикаОтклВкл);
            SaveCfg.PutElement("Сбросить", группаУправления.Сбросить);
            SaveCfg.CheckDeskAccessor(this);
            // The child count is written as a byte, so this layout assumes at most 255 entries in
            // the dependency panel.
            SaveCfg.OpenRootObject(SerializeContextType.DeskControlContext, (byte)spDependenciesContent.Children.Count);
            for (int d = 0; d < spDependenciesContent.Children.Count; d++)
            {
                // Only DeskControlGroupContext children write anything in this loop.
                if (spDependenciesContent.Children[d] is DeskControlGroupContext dcgc)
                    dcgc.Save();
            }
            // The first close ends the dependency block opened at 115; the second ends the group's
            // own root object opened at 105.
            SaveCfg.CloseRootObject();
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// Bound as DataContext in Create. Create overwrites the initial Тип with its own
        /// parameter, which defaults to Зоны.
        /// </summary>
        public ГруппаУправления группаУправления = new ГруппаУправления(ПеречислениеТипыГруппУправления.Зоны, "...");
        /// <summary>
        /// Stroke patterns for brZoneFiled: {2,0} has no gap and draws a solid line, while {2,2}
        /// draws equal dashes and gaps on hover.
        /// </summary>
        private readonly DoubleCollection dcNormal = new DoubleCollection() { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection() { 2, 2 };
        public DeskControlGroup()
        {
            Create();
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so the bindings find the model at once.
        /// IsMinimized must come after it, because its setter uses named elements that exist only
        /// once the XAML is loaded.
        /// </summary>
        private void Create(object accessor = null, ПеречислениеТипыГруппУправления Тип = ПеречислениеТипыГруппУправления.Зоны)
        {
            serialize = new SaveMethod(Save);
            contextType = SerializeContextType.ГруппаУправления;
            DataContext = группаУправления;
            группаУправления.Тип = Тип;
            группаУправления.DependencyItemsCount = 0;
            this.InitializeComponent();


            IsMinimized = true;
        }

        /// <summary>
        /// Marked handled so the press that selects the group does not bubble further up.
        /// </summary>
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            // Dotted while the pointer is directly over the border, solid otherwise.
            brZoneFiled.StrokeDashArray = isMouseOver ? dcDotted : dcNormal;
        }

        public bool CanMaximized()
        {
            // True when the panel holds at least one child of any type.
            return spDependenciesContent.Children.Count != 0; 
        }

        #region Связи с контекстами устройств
        /// <summary>
        /// d advances only on children that don't match. A matching child is expected to leave the
        /// panel through its RemoveSelf, so that the next child moves into slot d and gets checked.
        /// </summary>
        public void RemoveContextDevice(BaseDevContextClass bdcc)
        {
            for (int d = 0; d < spDependenciesContent.Children.Count; )
            {
                if (spDependenciesContent.Children[d] is DeskContext dc && dc.device == bdcc)
                {
                    dc.RemoveSelf();
                }
                else d += 1;
            }
        }
       
        /// <summary>
        /// The WrapPanel overload detaches device and direction contexts but leaves the panel's
        /// children in place.
        /// </summary>
        private void ClearChildContext(WrapPanel spc)
        {
            for (int d = 0; d < spc.Children.Count; d++)
            {
                if (spc.Children[d] is DeskContext dc) 
                    dc.device.ParentAccessor = null;
                if (spc.Children[d] is DeskDirectionContext ddc) 
                    ddc.zone.зона.RemoveAccessor(this);
            }
        }
        /// <summary>
        /// Besides device and direction contexts, this overload unlinks a group context's zone,
        /// direction or chapter from this group, then empties the panel.
        /// </summary>
        private void ClearChildContext(StackPanel spc)
        {
            for (int d = 0; d < spc.Children.Count; d++)
            {
                if (spc.Children[d] is DeskContext dc) dc.device.ParentAccessor = null;
                if (spc.Children[d] is DeskDirectionContext ddc) 
                    ddc.zone.зона.RemoveAccessor(this);
                if (spc.Children[d] is DeskControlGroupContext dcgc)
                {
                    if (dcgc.contextObject is DeskZone dz)
                        dz.зона.RemoveAccessor(this);
                    if (dcgc.contextObject is DeskDirection dd)
                        dd.направление.RemoveAccessor(this);
                    if (dcgc.contextObject is DeskChapter dchpt)
                        dchpt.раздел.RemoveAccessor(this); 
                }
            }
            // Clearing comes after the loop, because the loop needs the children to reach their
            // linked objects.
            spc.Children.Clear();
        }
        public void ClearContext()
        {
            ClearChildContext(spDependenciesContent);
        }
        #endregion

        /// <summary>
        /// Defaults to removing this element. It is taken out only when its logical parent is a
        /// StackPanel or WrapPanel, yet the accessor links are dropped in every case.
        /// </summary>
        public void RemoveSelf(UIElement adding = null)
        {
            if (adding == null)
                adding = this; 
            DependencyObject parent = LogicalTreeHelper.GetParent(adding);
            if (parent is StackPanel sp)
                sp.Children.Remove(adding);
            if (parent is WrapPanel wp)
                wp.Children.Remove(adding);
            RemoveFromAccessors();
        }
        /// <summary>
        /// Each DeskID in the list is told to drop this group. The list is then replaced, not
        /// cleared, so a copy or reference made earlier still holds the old accessors, which the
        /// undo actions rely on.
        /// </summary>
        public void RemoveFromAccessors()
        {
            for (int d = 0; d < группаУправления.ParentAccessorsList.Count; d++)
            {
                if (группаУправления.ParentAccessorsList[d] is DeskID id)
                    id.RemoveDependency(this);
            }

            группаУправления.ParentAccessorsList = new List<object>();
        }

        /// <summary>
        /// Wraps a device-context tag in a DeskContext, refreshes the minimize button and expands
        /// the group.
        /// </summary>
        private void AddControlNodes(ListViewItem lvi)
        {
            UIElement DeskCntx = null;
            BaseDevContextClass bcc = lvi.Tag as BaseDevContextClass;
            if (bcc != null)
                DeskCntx = new DeskContext(bcc, this);
            spDependenciesContent.Children.Add(DeskCntx);
            brMinimizingButton.Background = GetMinimizedBackgroundVal();
            IsMinimized = false;
        }

        private Brush GetMinimizedBackgroundVal()
        {
            // Light gray marks an empty group whose expand button has nothing to show; white means
            // it holds children.
            if (!CanMaximized()) return Brushes.LightGray;
            return Brushes.White;
        }

        private void Border_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            // The hover highlight is suppressed when the group is empty, so the button shows the
            // gray empty state instead.
            if (!CanMaximized()) isMouseOver = false;
            brMinimizingButton.Background = isMouseOver ? Application.Current.Resources["BackgroundButtonGradientBrush"] as Brush : GetMinimizedBackgroundVal();
        }

        private void MenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. Seize is offered only while the group is attached to at
            // least one accessor, and Add is always hidden in this menu.
            miSeize.Visibility = группаУправления.ParentAccessorsList.Count != 0 ? Visibility.Visible : Visibility.Collapsed;

            miAdd.Visibility = Visibility.Collapsed;
            // Selection happens only on a real change to visible, not on hide or on a repeat
            // notification.
            if ((bool)e.NewValue == (bool)e.OldValue || (bool)e.NewValue == false) return;

            UIHelpers.ClearSelection();
            IsSelected = true;
        }
        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            // A copy is needed because RemoveFromAccessors swaps the list. The connection backup
            // is also taken before the links are broken.
            var savedAccessors = new List<object>(группаУправления.ParentAccessorsList);
            if (savedAccessors.Count == 0) return;
            var connectionBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);
            RemoveFromAccessors();
            IsSelected = true;

            ConfigHistoryManager.PlaceCommand(
                "отвязка группы управления " + группаУправления.DisplayName + " от идентификаторов",
                undo: () =>
                {
                    // Undo refills the model's current list with the saved accessors, then
                    // restores the accessors' links back to this group.
                    ConfigHistoryManager.ReplaceWith(группаУправления.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);
                },
                redo: () => RemoveFromAccessors(),
                icon: группаУправления.IconImage
            );
        }

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            // When the group is not in a panel, nothing is deleted and no command is recorded.
            var visualBackup = ConfigHistoryManager.BackupVisualPosition(this);
            if (visualBackup.parentPanel == null) return;

            // Records every dependency context that has an object, along with that object's
            // accessor list, so undo can reattach the zone, direction or chapter to this group.
            var savedDependencies = ConfigHistoryManager.BackupInternalPanel<DeskControlGroupContext>(
                spDependenciesContent.Children,
                predicate: dcgc => dcgc.contextObject != null,
                targetSelector: dcgc =>
                {
                    if (dcgc.contextObject is DeskDirection dd) return dd.направление.ParentAccessorsList;
                    if (dcgc.contextObject is DeskZone dz) return dz.зона.ParentAccessorsList;
                    if (dcgc.contextObject is DeskChapter dc) return dc.раздел.ParentAccessorsList;
                    return null;
                },
                currentThis: this);

            var savedAccessors = new List<object>(группаУправления.ParentAccessorsList);
            var connectionBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);
            // The group leaves its parent panel and its accessors first; then ClearContext unlinks
            // and empties the dependency panel, so all backups above had to be taken already.
            RemoveSelf();
            ClearContext();
            UIHelpers.ClearProperties();

            ConfigHistoryManager.PlaceCommand(
                $"удаления группы управления №{группаУправления.ControlGroupID}",
                undo: () =>
                {
                    ConfigHistoryManager.ReplaceWith(группаУправления.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    ConfigHistoryManager.RestoreInternalPanel(savedDependencies);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);
                    // The counter is recomputed because the panel has been refilled behind its
                    // back.
                    InvalidateCounters();
                    IsSelected = true;
                },
                redo: () =>
                {
                    RemoveSelf();
                    ClearContext();
                    UIHelpers.ClearProperties();
                },
                icon: группаУправления.IconImage
            );
        }


        public void InvalidateCounters()
        {
            // The null check covers a call made before InitializeComponent has created the panel.
            группаУправления.DependencyItemsCount = spDependenciesContent == null ? 0 : spDependenciesContent.Children.Count;
        }

        #region Методы для зависимостей
        /// <summary>
        /// Removes the first context that points at this chapter, then expands the group if
        /// children remain and collapses it otherwise. IsSelected = false comes last and undoes the
        /// selection that the IsMinimized setter just made. The counter is refreshed even when
        /// nothing matched.
        /// </summary>
        public void RemoveDependency(DeskChapter dc)
        {
            DeskControlGroupContext dcp = null;
            for (int d = 0; d < spDependenciesContent.Children.Count; d++)
                if (spDependenciesContent.Children[d] is DeskControlGroupContext dcg)
                    if (dcg.contextObject == dc)
                    {
                        dcp = dcg;
                        break;
                    }
            if (dcp != null)
            {
                spDependenciesContent.Children.Remove(dcp);
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                if (CanMaximized())
                    IsMinimized = false;
                else IsMinimized = true;
                IsSelected = false;
            }

            InvalidateCounters();
        }
        /// <summary>
        /// Same steps as the chapter overload, matching a DeskZone.
        /// </summary>
        public void RemoveDependency(DeskZone dz)
        {
            DeskControlGroupContext dcp = null;
            for (int d = 0; d < spDependenciesContent.Children.Count; d++)
                if (spDependenciesContent.Children[d] is DeskControlGroupContext dcg)
                    if (dcg.contextObject == dz)
                    {
                        dcp = dcg;
                        break;
                    }
            if (dcp != null)
            {
                spDependenciesContent.Children.Remove(dcp);
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                if (CanMaximized())
                    IsMinimized = false;
                else IsMinimized = true;
                IsSelected = false;
            }

            InvalidateCounters();
        }
        /// <summary>
        /// Same steps as the chapter overload, matching a DeskDirection.
        /// </summary>
        public void RemoveDependency(DeskDirection dd)
        {
            DeskControlGroupContext dcp = null;
            for (int d = 0; d < spDependenciesContent.Children.Count; d++)
                if (spDependenciesContent.Children[d] is DeskControlGroupContext dcg)
                    if (dcg.contextObject == dd)
                    {
                        dcp = dcg;
                        break;
                    }
            if (dcp != null)
            {
                spDependenciesContent.Children.Remove(dcp);
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                if (CanMaximized())
                    IsMinimized = false;
                else IsMinimized = true;
                IsSelected = false;
            }

            InvalidateCounters();
        }

        private DeskControlGroupContext AddDependencies(ListViewItem lvi)
        {
            if (lvi == null) return null;
            return AddDependenciesElement(lvi.Tag);
        }
        /// <summary>
        /// Only zone, direction and chapter tags produce a context. For any other tag the panel
        /// stays unchanged and null is returned.
        /// </summary>
        public DeskControlGroupContext AddDependenciesElement(object tag)
        {
            if (tag == null) return null;
            DeskControlGroupContext DeskCntx = null;
            if (tag is DeskZone zone)
                DeskCntx = new DeskControlGroupContext(zone, this);
            else if (tag is DeskDirection direction)
                DeskCntx = new DeskControlGroupContext(direction, this);
            else if (tag is DeskChapter chapter)
                DeskCntx = new DeskControlGroupContext(chapter, this);


            if (DeskCntx != null)
            {
                spDependenciesContent.Children.Add(DeskCntx);
                группаУправления.DependencyItemsCount = spDependenciesContent.Children.Count;
                InvalidateCounters();
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                IsMinimized = false;
            }
            return DeskCntx;
        }
        #endregion

        private void Button_AddToZones_Directions(object sender, RoutedEventArgs e)
        {
            IsSelected = true;

            // A zone-type group may pick zones only; every other type picks directions or
            // chapters.
            var dialog = new AddFromDesk(this, группаУправления.Тип == ПеречислениеТипыГруппУправления.Зоны
                ? AddFromDeskControlGroupsFilters.Zones
                : AddFromDeskControlGroupsFilters.DirectionsOrGroupControlChapters);

            if (dialog.ShowDialog() == true)
            {
                var addedContexts = new List<DeskControlGroupContext>();

                for (int i = 0; i < dialog.Объекты.SelectedItems.Count; i++)
                {
                    if (dialog.Объекты.SelectedItems[i] is ListViewItem lvi)
                    {
                        var ctx = AddDependencies(lvi);
                        if (ctx != null) addedContexts.Add(ctx);
                    }
                }

                // When nothing was added, no undo command is recorded.
                if (addedContexts.Count == 0) return;

                string typeName = группаУправления.Тип == ПеречислениеТипыГруппУправления.Зоны
                    ? "зон" : "направлений/разделов";
                // For example, one item gives "элемента", while three zones give "зон (3 шт.)".
                string objectName = addedContexts.Count == 1
                    ? "элемента" : $"{typeName} ({addedContexts.Count} шт.)";

                ConfigHistoryManager.PlaceCommand(
                    "добавления " + objectName + " в группу управления №" + группаУправления.DisplayName,
                    undo: () =>
                    {
                        // Undo removes the very context objects that were created, so redo can put
                        // the same instances back.
                        foreach (var ctx in addedContexts)
                            ctx.RemoveSelf();
                        группаУправления.DependencyItemsCount = spDependenciesContent.Children.Count;
                        InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        // Redo relinks each kept context to this group, registers the group with
                        // the model object behind it (picked by DataContext type), and then puts
                        // the context back in the panel.
                        foreach (var ctx in addedContexts)
                        {
                            ctx.ParentAccessor = this;
                            if (ctx.DataContext is Направление nav)
                                nav.AddAccessor(this);
                            else if (ctx.DataContext is Раздел raz)
                                raz.AddAccessor(this);
                            else if (ctx.DataContext is ЗонаКонтроля zon)
                                zon.AddAccessor(this);
                            spDependenciesContent.Children.Add(ctx);
                        }
                        InvalidateCounters();
                        InvalidateCounters();
                        brMinimizingButton.Background = GetMinimizedBackgroundVal();
                        IsMinimized = false;
                    },
                    icon: группаУправления.IconImage
                );
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            // After selecting, the name box gets focus.
            tbНаименование.Focus();
        }

        /// <summary>
        /// An expanded group collapses and a collapsed one expands, an empty one too, so its "+"
        /// button can be reached.
        /// </summary>
        private void BtSizingContent_Click(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the same press does not also reach the group's own selection
            // handler or its parents.
            e.Handled = true;
            IsMinimized = !IsMinimized;
        }
    }
}
