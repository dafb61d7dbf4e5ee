/*
 * Desk card for one direction record (направление). It shows two lists, tiles of attached device
 * contexts and tiles of dependency zones, and keeps the record's counters and the card's fold
 * state in step with them. Selecting the card pushes the record into the main window's property
 * panel, and any fold change also selects it. Load fills the record from a packed binary header
 * and/or name-value pairs through LoadCfg. Save, installed as the serialize delegate in Create,
 * writes the same fields in matching order, followed by both lists as nested blocks. Adding,
 * detaching and deleting each place an undo/redo command with ConfigHistoryManager, and the
 * backups are taken before the card is detached, because detaching empties the lists and replaces
 * the accessor list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;

using Constructor.DeskItems;
using Constructor.PropertyIF;
using Constructor.TreeItems;
using Constructor.UIForms;
using Constructor.UI;

namespace Constructor.Desk
{
    public partial class DeskDirection : BaseDeskClass
    {
        /// <summary>
        /// The record this card edits. Create makes it the DataContext, so XAML bindings read and
        /// write it, and the property panel receives it by reference when the card is selected.
        /// </summary>
        public Направление направление = new Направление(ПеречислениеТипыНаправлений.Оповещения, "...");
        /// <summary>
        /// Dash patterns for brZoneFiled's stroke. A gap of 0 draws a continuous line, while {2, 2}
        /// alternates equal dashes and gaps while the mouse is directly over the border.
        /// </summary>
        private readonly DoubleCollection dcNormal = new DoubleCollection() { 2, 0 };
        private readonly DoubleCollection dcDotted = new DoubleCollection() { 2, 2 };
        /// <summary>
        /// Registered without metadata, so the default is false and a new card counts as unselected
        /// until the setter runs.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskDirection));
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            // The side effects run only when the value goes through this wrapper; a binding or a
            // direct SetValue changes the value without touching the property panel or the border.
            // Setting false only hides the border and leaves the property panel as it is.
            set
            {
                SetValue(IsSelectedProperty, value);
                if (value)
                {
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref направление, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(DeskDirection));
        public bool IsMinimized
        {
            get
            {
                return (bool)GetValue(IsMinimizedProperty);
            }
            // Folding hides both content panels and their grids and shows the two placeholder text
            // blocks; unfolding does the reverse. The last step selects the card, so every fold
            // change, including those in Create, Load and the add paths, also pushes направление
            // into the property panel.
            set
            {
                spControlNodesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                tbHidenControlNodes.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;
                tbHidenDependencies.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;
                spControlNodesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                gControlNodes.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                gDependency.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                SetValue(IsMinimizedProperty, value);
                IsSelected = true;
            }
        }

        #region Serialize/Deserialize

        /// <summary>
        /// Callback handed to LoadCfg.ParseFile. Each known name sets one record field, and the
        /// cast unboxes the object ParseElement returns, so its runtime type has to fit that field.
        /// The block names of the two nested lists, the node-end marker and this card's own
        /// contextType are accepted with no action. Only names outside all of these give false.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование") { направление.Наименование = (string)LoadCfg.ParseElement(value); }
            else if (name == "DirectionID") { направление.DirectionID = (int)LoadCfg.ParseElement(value); }
            else if (name == "Тип") { направление.Тип = (ПеречислениеТипыНаправлений)LoadCfg.ParseElement(value); }
            else if (name == "Назначение") { направление.Назначение = (ПеречислениеНазначениеНаправления)LoadCfg.ParseElement(value); }
            else if (name == "ОпцииДУ") { направление.ОпцииДУ = (ПеречислениеОпцииДУ)LoadCfg.ParseElement(value); }
            else if (name == "ВремяРаботы") { направление.ВремяРаботы = (int)LoadCfg.ParseElement(value); }
            else if (name == "Задержка") { направление.Задержка = (int)LoadCfg.ParseElement(value); }
            else if (FieldNameHelper.GetEnumName(SerializeContextType.DeskDirectionControlNodesContext) == name
                || FieldNameHelper.GetEnumName(SerializeContextType.DeskDirectionDependenciesContext) == name) { return true; }
            else if (FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name
                || (FieldNameHelper.GetEnumName(contextType) == name)) { return true; }
            else return false;
            return true;
        }

        /// <summary>
        /// In binary mode the name and a packed 64-bit field are read first, in exactly the order
        /// Save writes them; the length 16 and the widths 10 and 9 must match the ones passed to
        /// PutElement. ParseFile then runs in both modes, so a named pair for the same field
        /// overwrites the header value. Finally the card is folded, which also selects it.
        /// </summary>
        public void Load(bool binSerialize)
        {
            if (binSerialize)
            {
                направление.Наименование = LoadCfg.ReadString(16);
                BitField64 fdata = LoadCfg.ExtractData();
                направление.DirectionID = fdata.Unpack(10);
                направление.Тип = fdata.Unpack<ПеречислениеТипыНаправлений>();
                направление.Назначение = fdata.Unpack<ПеречислениеНазначениеНаправления>();
                направление.ОпцииДУ = fdata.Unpack<ПеречислениеОпцииДУ>();
                направление.ВремяРаботы = fdata.Unpack(9);
                направление.Задержка = fdata.Unpack(9);
            }
            LoadCfg.ParseFile(Deserialize);
            IsMinimized = true;
        }

        /// <summary>
        /// The write order matches Load: a root block for this card, the seven record fields, then
        /// two nested blocks, each opened with its child count and closed after its children.
        /// Changing the field order or widths here breaks reading of binary data unless Load
        /// changes with it.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", направление.Наименование, 16);
            SaveCfg.PutElement("DirectionID", направление.DirectionID, 10);
            SaveCfg.PutElement("Тип", направление.Тип);
            SaveCfg.PutElement("Назначение", направление.Назначение);
            SaveCfg.PutElement("ОпцииДУ", направление.ОпцииДУ);
            SaveCfg.PutElement("ВремяРаботы", направление.ВремяРаботы, 9);
            SaveCfg.PutElement("Задержка", направление.Задержка, 9);
            // элементы блока "Список объектов включенных в состав направления"
            SaveCfg.CheckDeskAccessor(this);
            // The child count is cast to byte, so the header can only express 0..255. The loop
            // writes only the children that are DeskContext tiles, each through its own Save.
            SaveCfg.OpenRootObject(SerializeContextType.DeskDirectionControlNodesContext, (byte)spControlNodesContent.Children.Count);
            for (int sI = 0; sI < spControlNodesContent.Children.Count; sI++)
            {
                if (spControlNodesContent.Children[sI] is DeskContext dC)
                { dC.Save(); }
            }
            SaveCfg.CloseRootObject();
            // элементы блока "Список зон контроля типа \"зависимость\""
            SaveCfg.OpenRootObject(SerializeContextType.DeskDirectionDependenciesContext, (byte)spDependenciesContent.Children.Count);
            for (int sI = 0; sI < spDependenciesContent.Children.Count; sI++)
            {
                if (spDependenciesContent.Children[sI] is DeskDirectionContext dDC)
                { dDC.Save(); }
            }
            SaveCfg.CloseRootObject();
            // Closes the card's root block, which was opened by the first call in this method.
            SaveCfg.CloseRootObject();
        }

        #endregion

        public DeskDirection()
        {
            Create();
        }
        /// <summary>
        /// State is set before InitializeComponent. serialize points at Save, contextType is the
        /// block name Deserialize accepts, and DataContext is set first so XAML bindings resolve to
        /// направление as soon as they are created. The final fold also selects the card through
        /// the IsMinimized setter, which calls into the main window's property panel.
        /// </summary>
        private void Create(object accessor = null, ПеречислениеТипыНаправлений Тип = ПеречислениеТипыНаправлений.Оповещения)
        {
            serialize = Save;
            contextType = SerializeContextType.Направление;
            DataContext = направление;
            направление.Тип = Тип;
            направление.ControlNodesCount = 0;
            направление.DependencyItemsCount = 0;
            InitializeComponent();
            IsMinimized = true;
        }
        /// <summary>
        /// Marking the mouse event handled keeps it from bubbling to enclosing elements once the
        /// card has been selected.
        /// </summary>
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }
        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            brZoneFiled.StrokeDashArray = (bool)e.NewValue ? dcDotted : dcNormal;
        }
        public bool CanMaximized()
        {
            // True when at least one of the card's two lists has items.
            return (spControlNodesContent.Children.Count != 0) || (spDependenciesContent.Children.Count != 0);
        }
        /// <summary>
        /// Removes every tile in the control-node list that holds bdcc, not only the first. The
        /// index advances only when a child does not match, because dkC.RemoveSelf must take the
        /// tile out of this panel so the next child slides into the same index. For example, with
        /// children [A, X, B] and X matching, index 1 is checked again and then finds B.
        /// </summary>
        public void RemoveContextDevice(BaseDevContextClass bdcc)
        {
            for (int sI = 0; sI < spControlNodesContent.Children.Count;)
            {
                if ((spControlNodesContent.Children[sI] is DeskContext dkC) &&
                    (dkC.device == bdcc))
                {
                    dkC.RemoveSelf();
                }
                else sI++;
            }
        }

        /// <summary>
        /// Метод отвязывает объекты занятые в этом направлении.
        /// </summary>
        private void ClearChildContext(StackPanel spc)
        {
            // Each child is detached from its object before the panel is cleared: a device tile
            // clears the device's ParentAccessor, and a dependency tile removes this card from its
            // zone's accessors. Other child types are simply dropped. The counters in направление
            // are not updated here.
            for (int sI = 0; sI < spc.Children.Count; sI++)
            {
                if (spc.Children[sI] is DeskContext dkC) { dkC.device.ParentAccessor = null; }
                else if (spc.Children[sI] is DeskDirectionContext ddC) { ddC.zone.зона.RemoveAccessor(this); }
            }
            spc.Children.Clear();
        }
        /// <summary>
        /// Empties the dependency list first, then the control-node list; neither the counters nor
        /// the fold state change.
        /// </summary>
        public void ClearContext() { ClearChildContext(spDependenciesContent); ClearChildContext(spControlNodesContent); }

        /// <summary>
        /// With no argument the card removes itself. Only a StackPanel or WrapPanel logical parent
        /// drops the element, and any other parent keeps it, but in every case the card is detached
        /// from all accessors.
        /// </summary>
        public void RemoveSelf(UIElement adding = null)
        {
            if (adding == null) adding = this;
            var parent = LogicalTreeHelper.GetParent(adding);
            if (parent is StackPanel sp) sp.Children.Remove(adding);
            if (parent is WrapPanel wp) wp.Children.Remove(adding);
            RemoveFromAccessors();
        }

        /// <summary>
        /// Each chapter accessor drops this card as a direction and each control group drops it as
        /// a dependency; other accessor types are skipped. The list is then replaced by a new empty
        /// one rather than cleared, so a reference to the old list object still holds the former
        /// entries.
        /// </summary>
        public void RemoveFromAccessors()
        {
            for (int sI = 0; sI < направление.ParentAccessorsList.Count; sI++)
            {
                if (направление.ParentAccessorsList[sI] is DeskChapter dkC)
                {
                    dkC.RemoveDirection(this);
                }
                else if (направление.ParentAccessorsList[sI] is DeskControlGroup dkCG)
                {
                    dkCG.RemoveDependency(this);
                }
            }
            направление.ParentAccessorsList = new List<object>();
        }

        /// <summary>
        /// A null tag changes nothing and yields null. Otherwise the new tile is appended and the
        /// counters are recomputed. The fold button turns white because the list is no longer
        /// empty, and the card unfolds, which also selects it.
        /// </summary>
        public DeskContext AddControlNodeElenemt(BaseDevContextClass tag)
        {
            if (tag != null)
            {
                DeskContext dc = new DeskContext(tag, this);
                spControlNodesContent.Children.Add(dc);
                InvalidateCounters();
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                IsMinimized = false;
                return dc;
            }
            return null;
        }

        /// <summary>
        /// Общая бизнес-логика для обоих типов добавления объектов в направление:
        /// через правую кнопку на самом направлении и через нижнюю кнопку.
        /// </summary>
        private void AddControlNodes()
        {
            UIHelpers.ClearSelection();
            AddFromDesk dialog = new AddFromDesk(this, AddFromDeskDirectionFilters.AddToControlNodes);
            if (dialog.ShowDialog().Value == true)
            {
                var targetDirection = this;
                var addedContexts = new List<DeskContext>();
                
                // Rows that are not ListViewItem, or whose Tag is not a device context, add
                // nothing, because AddControlNodeElenemt returns null for a null tag and null
                // results are not collected.
                for (int sI = 0; sI < dialog.Объекты.SelectedItems.Count; sI++)
                {
                    ListViewItem lvi = dialog.Объекты.SelectedItems[sI] as ListViewItem;
                    if (lvi != null)
                    {
                        DeskContext dc = AddControlNodeElenemt(lvi.Tag as BaseDevContextClass);
                        if (dc != null) addedContexts.Add(dc);
                    }
                }

                // With nothing added, no history entry is placed. For example, three selected rows
                // of which two carry device contexts give a two-element list and the label
                // "приборов (2 шт.)".
                if (addedContexts.Count == 0) return;

                string description = addedContexts.Count == 1
                    ? "прибора №" + (addedContexts[0].device?.Uid)
                    : $"приборов ({addedContexts.Count} шт.)";

                // Both lambdas capture addedContexts and targetDirection, so undo and redo act on
                // the same tile objects the add created.
                ConfigHistoryManager.PlaceCommand($"добавления {description} в направление №{targetDirection.направление.DirectionID}",
                    undo: () =>
                    {
                        // Removes whatever tile of this card holds each added device, which may be
                        // a new one from an undone block delete.
                        foreach (var ctx in addedContexts)
                            targetDirection.RemoveContextDevice(ctx.device);
                        // After the removals the counters are recomputed from what is left in the
                        // panels.
                        targetDirection.InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        // Redo reinserts the context objects the add created. It does not build
                        // new ones, so the device must point back at this card again.
                        foreach (var ctx in addedContexts)
                        {
                            if (ctx.device != null)
                                ctx.device.ParentAccessor = targetDirection;
                            targetDirection.spControlNodesContent.Children.Add(ctx);
                        }
                        targetDirection.InvalidateCounters();
                        targetDirection.brMinimizingButton.Background = targetDirection.GetMinimizedBackgroundVal();
                        // Unfolding after the reinsertion also selects the card through the
                        // IsMinimized setter.
                        targetDirection.IsMinimized = false;
                    },
                    icon: targetDirection.направление.IconImage);
            }
        }
        
        /// <summary>
        /// The bottom button selects the card itself before running the shared dialog logic. The
        /// context-menu path gets its selection when the menu opens.
        /// </summary>
        private void Button_AddToControlNodes(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            AddControlNodes();
        }
        /// <summary>
        /// LightGray marks a card whose two lists are both empty; white marks one with content.
        /// </summary>
        private Brush GetMinimizedBackgroundVal()
        {
            return CanMaximized() ? Brushes.White : Brushes.LightGray;
        }
        private void Border_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isMouseOver = (bool)e.NewValue;
            // With both lists empty, hovering never shows the highlighted brush.
            if (!CanMaximized())
                isMouseOver = false;

            brMinimizingButton.Background =
                isMouseOver ? (Brush)Application.Current.Resources["BackgroundButtonGradientBrush"] : GetMinimizedBackgroundVal();
        }
        /// <summary>
        /// The seize item is shown only while the direction is attached to at least one accessor,
        /// and the add item is always hidden. Selection changes only on the false-to-true
        /// visibility transition, so hiding the menu leaves the selection alone.
        /// </summary>
        private void MenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            miSeize.Visibility = направление.ParentAccessorsList.Count != 0 ? Visibility.Visible : Visibility.Collapsed;
            miAdd.Visibility = Visibility.Collapsed;

            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }
        private void MiAddControlNodes_Click(object sender, RoutedEventArgs e)
        {
            AddControlNodes();
        }
        /// <summary>
        /// Re-attaches the card to each accessor by appending it to the record's list. A chapter
        /// re-registers it as a direction, and a control group as a dependency through a dynamic
        /// call whose exceptions are ignored, so the remaining accessors are still processed. An
        /// accessor of any other type is only added to the list.
        /// </summary>
        private void RestoreAccessorConnections(List<object> accessors)
        {
            foreach (var accessor in accessors)
            {
                направление.ParentAccessorsList.Add(accessor);
                if (accessor is DeskChapter chapter)
                    chapter.AddDirectionsElenemt(this);
                if (accessor is DeskControlGroup group)
                {
                    try { ((dynamic)group).AddDependency(this); } catch { }
                }
            }
        }
        /// <summary>
        /// The accessor list is copied before RemoveFromAccessors replaces it, because the copy
        /// feeds undo. An unattached direction returns early with no history entry. Connection
        /// backups are also taken before detaching. Undo puts the saved entries back into the
        /// record's list and restores the connections; redo detaches again.
        /// </summary>
        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            var savedAccessors = new List<object>(направление.ParentAccessorsList);
            if (savedAccessors.Count == 0) return;

            var connectionBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);

            RemoveFromAccessors();
            IsSelected = true;

            ConfigHistoryManager.PlaceCommand($"отвязка направления №{направление.DirectionID} от разделов/групп",
                undo: () =>
                {
                    ConfigHistoryManager.ReplaceWith(направление.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);
                    IsSelected = true;
                },
                redo: () =>
                {
                    RemoveFromAccessors();
                    IsSelected = true;
                },
                icon: направление.IconImage);
        }
        /// <summary>
        /// Counts every child of each panel, whatever its type.
        /// </summary>
        public void InvalidateCounters()
        {
            направление.DependencyItemsCount = spDependenciesContent.Children.Count;
            направление.ControlNodesCount = spControlNodesContent.Children.Count;
        }
        /// <summary>
        /// A card with no panel parent is left untouched and no history entry is placed. All
        /// backups are taken before RemoveSelf and ClearContext: the position, the accessor
        /// connections, both inner lists and an accessor copy. This is needed because those calls
        /// take the card out of its panel, empty both lists, detach devices and zones, and replace
        /// the accessor list. Tiles without a device or zone are filtered out of the list backups.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            var visualBackup = ConfigHistoryManager.BackupVisualPosition(this);
            if (visualBackup.parentPanel == null) return;

            var connectionBackups = ConfigHistoryManager.BackupConnections(направление.ParentAccessorsList, this);

            var savedControlNodes = ConfigHistoryManager.BackupInternalPanel<DeskContext>(
                spControlNodesContent.Children,
                dc => dc.device != null,
                dc => dc.device,
                this);

            var savedDependencies = ConfigHistoryManager.BackupInternalPanel<DeskDirectionContext>(
                spDependenciesContent.Children,
                ddc => ddc.zone != null,
                ddc => ddc.zone.зона.ParentAccessorsList,
                this);

            var savedAccessors = new List<object>(направление.ParentAccessorsList);

            RemoveSelf();
            ClearContext();
            UIHelpers.ClearProperties();

            ConfigHistoryManager.PlaceCommand($"удаления направления №{направление.DirectionID}",
                undo: () =>
                {
                    // Undo first restores the record's accessor list and its connections. It then
                    // puts the card back at its saved position, refills both inner lists and
                    // recomputes the counters from them.
                    ConfigHistoryManager.ReplaceWith(направление.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreConnections(connectionBackups);

                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    ConfigHistoryManager.RestoreInternalPanel(savedControlNodes);
                    ConfigHistoryManager.RestoreInternalPanel(savedDependencies);

                    InvalidateCounters();
                    IsSelected = true;
                },
                redo: () =>
                {
                    // Redo repeats the same three steps as the original delete.
                    RemoveSelf();
                    ClearContext();
                    UIHelpers.ClearProperties();
                },
                icon: направление.IconImage);
        }
        /// <summary>
        /// Only the first tile holding dz is removed, and nothing changes when there is none. After
        /// the removal only DependencyItemsCount is updated and the tile leaves the zone's accessor
        /// list. The card unfolds if any item remains and folds if not; either step selects the
        /// card, so IsSelected is set back to false last, which hides the selection border.
        /// </summary>
        public void RemoveDependency(DeskZone dz)
        {
            DeskDirectionContext ddc = null;

            for (int sI = 0; sI < spDependenciesContent.Children.Count; sI++)
            {
                if (spDependenciesContent.Children[sI] is DeskDirectionContext dC &&
                    dC.zone == dz)
                {
                    ddc = dC;
                    break;
                }
            }

            if (ddc != null)
            {
                spDependenciesContent.Children.Remove(ddc);
                направление.DependencyItemsCount =  spDependenciesContent.Children.Count;
                dz.зона.ParentAccessorsList.Remove(ddc);

                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                if (CanMaximized()) IsMinimized = false;
                else IsMinimized = true;
                IsSelected = false;
            }
        }

        /// <summary>
        /// A null zone gives null; otherwise the tile is appended, the counters are recomputed, the
        /// button is recolored and the card unfolds.
        /// </summary>
        public DeskDirectionContext AddDependenciesElenemt(DeskZone tag)
        {
            if (tag == null)
                return null;

            DeskDirectionContext ddc = new DeskDirectionContext(tag, this);
            spDependenciesContent.Children.Add(ddc);
            InvalidateCounters();
            brMinimizingButton.Background = GetMinimizedBackgroundVal();
            IsMinimized = false;
            return ddc;
        }

        private void Button_AddToDependencies(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            AddFromDesk dialog = new AddFromDesk(this, AddFromDeskDirectionFilters.AddToDependencies);
            if (dialog.ShowDialog().Value)
            {
                var addedContexts = new List<DeskDirectionContext>();
                for (int sI = 0; sI < dialog.Объекты.SelectedItems.Count; sI++)
                {
                    // The null-conditional and as casts skip rows that are not ListViewItem or
                    // whose Tag is not a DeskZone.
                    DeskZone dz = (dialog.Объекты.SelectedItems[sI] as ListViewItem)?.Tag as DeskZone;
                    if (dz != null)
                    {
                        DeskDirectionContext ddc = AddDependenciesElenemt(dz);
                        if (ddc != null) addedContexts.Add(ddc);
                    }
                }

                if (addedContexts.Count == 0)
                    return;

                // The single-item label takes the zone name from the tile's DataContext, and the
                // quotes stay empty if that is not a ЗонаКонтроля. The command label names the
                // direction by направление.DisplayName, not by DirectionID.
                string description = addedContexts.Count == 1
                    ? "зоны контроля \"" + (addedContexts[0].DataContext as ЗонаКонтроля)?.DisplayName + "\""
                    : $"зон контроля ({addedContexts.Count} шт.)";

                ConfigHistoryManager.PlaceCommand("добавление " + description + " в направление №" + направление.DisplayName,
                    undo: () =>
                    {
                        // Undo relies on each tile's own RemoveSelf to leave this panel and its
                        // zone, and then recounts.
                        foreach (var ddc in addedContexts)
                            ddc.RemoveSelf();
                        InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        foreach (var ddc in addedContexts)
                        {
                            // Redo restores both links the tile had, its ParentAccessor and this
                            // card's entry in the zone's accessors, and then reinserts the same
                            // tile object.
                            ddc.ParentAccessor = this;
                            var zone = ddc.DataContext as ЗонаКонтроля;
                            if (zone != null)
                                zone.AddAccessor(this);
                            spDependenciesContent.Children.Add(ddc);
                        }
                        InvalidateCounters();
                        brMinimizingButton.Background = GetMinimizedBackgroundVal();
                        IsMinimized = false;
                    },
                    icon: направление.IconImage);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Getting focus selects the card, and focus is then moved to tbНаименование.
            IsSelected = true;
            tbНаименование.Focus();
        }
        /// <summary>
        /// The event is marked handled so the click does not bubble to the card. The click folds
        /// or unfolds the card, an empty one too, so its "+" buttons can be reached.
        /// </summary>
        private void BtSizingContent_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            IsMinimized = !IsMinimized;
        }
    }
}
