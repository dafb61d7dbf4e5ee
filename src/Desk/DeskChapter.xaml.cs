/*
 * A WPF control for one section on the desk editor, bound to a Раздел model held in the раздел
 * field. The section holds DeskChapterContext items in three stack panels (directions, floors,
 * tech floors); the section's type decides which of these panel groups are shown, and IsMinimized
 * collapses or expands them. The section is written through SaveCfg and read back through LoadCfg.
 * Adding items, detaching the section from its accessors and deleting it are each registered with
 * ConfigHistoryManager as undo/redo pairs. These pairs capture the control and snapshots of its
 * panels and accessor lists taken before the change.
 */
namespace Constructor.Desk
{
    using Constructor.DeskItems;
    using Constructor.UI;
    using Constructor.UIForms;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    /// <summary>
    /// Interaction logic for DeskChapter.xaml
    /// </summary>
    public partial class DeskChapter : BaseDeskClass
    {
        /// <summary>
        /// Registered without metadata, so the value starts as false and has no change callback;
        /// all side effects of selection live in the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskChapter));
        /// <summary>
        /// Selecting a section pushes its model to the main window's property view and shows the
        /// selection border. Because WPF bindings and direct SetValue calls skip this setter, only
        /// code that assigns IsSelected triggers those effects.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set
            {
                SetValue(IsSelectedProperty, value);
                // Only a true value is reported to the main window; deselecting just hides the
                // border.
                if (value) // выделен текущий раздел
                {
                    (Window.GetWindow(Application.Current.MainWindow) as MainWindow).ItemToPropertyWindow(ref раздел, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Like IsSelectedProperty, registered with no callback, so Invalidate runs only when the
        /// CLR setter is used.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(DeskChapter));
        /// <summary>
        /// Every assignment, to true or false, also selects the section, because the setter ends by
        /// setting IsSelected to true.
        /// </summary>
        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set
            {
                SetValue(IsMinimizedProperty, value);
                // Invalidate touches named XAML elements, so this setter must not run before
                // InitializeComponent.
                Invalidate(value);
                IsSelected = true;
            }
        }
        /// <summary>
        /// Sets the visibility of every panel and placeholder from the minimized flag and the
        /// section type. The content panels and the "hidden" text blocks are always opposites. The
        /// directions group appears only for a non-minimized section whose type is not
        /// РазделДымоудаления; both floor groups appear only for a non-minimized
        /// РазделДымоудаления. Example: Тип = РазделДымоудаления, minimized = false gives
        /// gDirections collapsed and gTechFlors and gFlors visible.
        /// </summary>
        public void Invalidate(bool minimized)
        {
            spDirectionsContent.Visibility = minimized ? Visibility.Collapsed : Visibility.Visible;
            tbHidenDependencies.Visibility = !minimized ? Visibility.Collapsed : Visibility.Visible;
            gDirections.Visibility = minimized || раздел.Тип == ПеречислениеТипРаздела.РазделДымоудаления ? Visibility.Collapsed : Visibility.Visible;
            gTechFlors.Visibility = minimized || раздел.Тип != ПеречислениеТипРаздела.РазделДымоудаления ? Visibility.Collapsed : Visibility.Visible;
            gFlors.Visibility = minimized || раздел.Тип != ПеречислениеТипРаздела.РазделДымоудаления ? Visibility.Collapsed : Visibility.Visible;
            spFlorsContent.Visibility = minimized ? Visibility.Collapsed : Visibility.Visible;
            spTechFlorsContent.Visibility = minimized ? Visibility.Collapsed : Visibility.Visible;
            tbHidenTechFlors.Visibility = !minimized ? Visibility.Collapsed : Visibility.Visible;
            tbHidenFlors.Visibility = !minimized ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Dash pattern {2, 0} has no gap, so the zone border draws as a continuous line; dcDotted
        /// adds a gap of 2 for the hover state.
        /// </summary>
        readonly DoubleCollection dcNormal = new DoubleCollection() { 2, 0 };
        readonly DoubleCollection dcDotted = new DoubleCollection() { 2, 2 };
        /// <summary>
        /// The model instance that is this control's DataContext and that is passed by reference to
        /// the main window when the section is selected.
        /// </summary>
        public Раздел раздел;
        public DeskChapter()
        {
            Create();
        }
        /// <summary>
        /// Copies the child counts of the three panels into the model. While spDirectionsContent is
        /// still null, as happens before InitializeComponent, all three counters become 0.
        /// </summary>
        public void InvalidateCounters()
        {
            раздел.DirectionItemsCount = spDirectionsContent == null ? 0 : spDirectionsContent.Children.Count;
            раздел.TechFlorItemsCount = spDirectionsContent == null ? 0 : spTechFlorsContent.Children.Count;
            раздел.FlorItemsCount = spDirectionsContent == null ? 0 : spFlorsContent.Children.Count;
        }
        /// <summary>
        /// Callback for LoadCfg.ParseFile that applies one named element to the model. It returns
        /// false only for a name it does not recognise. The three panel context names and this
        /// control's own context or end-of-node name are accepted without any change. The boolean
        /// fields are parsed from the element's string form with bool.Parse, which throws on a
        /// value other than "True" or "False" in any letter case.
        /// </summary>
        bool Deserialize(string name, string value)
        {
            if (name == "Наименование") раздел.Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "Тип") раздел.Тип = (ПеречислениеТипРаздела)LoadCfg.ParseElement(value);
            else if (name == "ChapterID") раздел.ChapterID = (int)LoadCfg.ParseElement(value);
            else if (name == "ОбщееОповещение") раздел.ОбщееОповещение = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "ОбщаяБлокировка") раздел.ОбщаяБлокировка = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "ОбщаяАвтоматика") раздел.ОбщаяАвтоматика = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == "ОбщийПуск") раздел.ОбщийПуск = bool.Parse(LoadCfg.ParseElement(value) as string);
            else if (name == FieldNameHelper.GetEnumName(SerializeContextType.DeskChapterTechFlorContext) ||
              name == FieldNameHelper.GetEnumName(SerializeContextType.DeskChapterFlorContext) ||
              name == FieldNameHelper.GetEnumName(SerializeContextType.DeskChapterDirectionContext)) // просто пропускаем
            {
                return true;
            }
            else if (name == FieldNameHelper.GetEnumName(contextType) ||
              name == FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла))
            {
                return true; // завершено
            }
            else return false; // что то не опознано

            return true; // ну если все в оке - то на выход
        }
        /// <summary>
        /// When binSerialize is set, the packed header fields are read first, in the same order and
        /// with the same widths that Save writes them: a 16-wide name, a 10-bit ChapterID, the
        /// type, then four 1-bit flags. ParseFile runs in both modes afterwards.
        /// </summary>
        public void Load(bool binSerialize)
        {
            if(binSerialize)
            {
                раздел.Наименование = LoadCfg.ReadString(16);
                var val = LoadCfg.ExtractData();
                раздел.ChapterID = val.Unpack(10);
                раздел.Тип = val.Unpack<ПеречислениеТипРаздела>();
                // Each flag is one unpacked bit; any non-zero value counts as true.
                раздел.ОбщееОповещение = val.Unpack(1) != 0;
                раздел.ОбщаяБлокировка = val.Unpack(1) != 0;
                раздел.ОбщаяАвтоматика = val.Unpack(1) != 0;
                раздел.ОбщийПуск = val.Unpack(1) != 0;
            }
            LoadCfg.ParseFile(Deserialize);

            // A loaded section always starts collapsed, and through the IsMinimized setter it also
            // ends up selected.
            IsMinimized = true;
        }
        /// <summary>
        /// Writes the section as a root object: header fields first, then three nested contexts in
        /// the order directions, tech floors, floors, and finally the closing of the outer object.
        /// Field widths must stay in step with the binary branch of Load.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", раздел.Наименование, 16);
            SaveCfg.PutElement("ChapterID", раздел.ChapterID, 10);
            SaveCfg.PutElement("Тип", раздел.Тип);
            SaveCfg.PutElement("ОбщееОповещение", раздел.ОбщееОповещение);
            SaveCfg.PutElement("ОбщаяБлокировка", раздел.ОбщаяБлокировка);
            SaveCfg.PutElement("ОбщаяАвтоматика", раздел.ОбщаяАвтоматика);
            SaveCfg.PutElement("ОбщийПуск", раздел.ОбщийПуск);
            SaveCfg.CheckDeskAccessor(this);
            // The child count is cast to byte, so a count above 255 wraps; for example, 300
            // children would be announced as 44.
            SaveCfg.OpenRootObject(SerializeContextType.DeskChapterDirectionContext, (byte)spDirectionsContent.Children.Count);
            for (int i = 0; i < spDirectionsContent.Children.Count; i++)
            {
                DeskChapterContext ctx = spDirectionsContent.Children[i] as DeskChapterContext;
                if (ctx != null)
                    ctx.Save();
            }
            // Each OpenRootObject is paired with one CloseRootObject; the extra close at the end
            // ends the object opened for this control.
            SaveCfg.CloseRootObject();
            SaveCfg.OpenRootObject(SerializeContextType.DeskChapterTechFlorContext, (byte)spTechFlorsContent.Children.Count);
            for (int i = 0; i < spTechFlorsContent.Children.Count; i++)
            {
                DeskChapterContext ctx = spTechFlorsContent.Children[i] as DeskChapterContext;
                if (ctx != null)
                    ctx.Save();
            }
            SaveCfg.CloseRootObject();
            SaveCfg.OpenRootObject(SerializeContextType.DeskChapterFlorContext, (byte)spFlorsContent.Children.Count);
            for (int i = 0; i < spFlorsContent.Children.Count; i++)
            {
                DeskChapterContext ctx = spFlorsContent.Children[i] as DeskChapterContext;
                if (ctx != null)
                    ctx.Save();
            }
            SaveCfg.CloseRootObject();
            SaveCfg.CloseRootObject();
        }
        /// <summary>
        /// Order matters here. The model and DataContext exist before InitializeComponent so
        /// bindings find them, and InvalidateCounters runs while the panels are still null, so
        /// every count is 0. IsMinimized is set only after the XAML elements exist.
        /// </summary>
        void Create(object accessor = null, ПеречислениеТипРаздела Тип = ПеречислениеТипРаздела.РазделПС)
        {
            serialize = Save;
            contextType = SerializeContextType.Раздел;
            // The model is built as РазделПС and then given the requested type on the following
            // lines, so the Тип parameter decides the final type.
            раздел = new Раздел(this, ПеречислениеТипРаздела.РазделПС, "...");
            DataContext = раздел;
            раздел.Тип = Тип;
            InvalidateCounters();
            раздел.AddAccessor(accessor);
            InitializeComponent();
            IsMinimized = true;
            Focusable = true;
        }
        /// <summary>
        /// Selects the section and marks the mouse event handled so it stops routing to parent
        /// elements.
        /// </summary>
        private void Button_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }
        /// <summary>
        /// Switches the zone border to the dotted pattern while the mouse is directly over it, and
        /// back to the solid one when it leaves.
        /// </summary>
        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool bOver = ((bool)e.NewValue);
            brZoneFiled.StrokeDashArray = bOver ? dcDotted : dcNormal;
        }
        public bool CanMaximized()
        {
            // True when at least one of the three panels has a child.
            return !(spDirectionsContent.Children.Count == 0 &&
                spFlorsContent.Children.Count == 0 &&
                spTechFlorsContent.Children.Count == 0);
        }
        /// <summary>
        /// For each child, a DeskContext has its device's ParentAccessor cleared, and a nested
        /// DeskChapter is cleared recursively through its own ClearContext. The panel is emptied
        /// only after the loop, so indices stay valid while it runs.
        /// </summary>
        void ClearChildContext(StackPanel spc)
        {
            //Просто удаление Accessor'ов из Stack Panel не всегда рабатает.
            //В раздел добавляются только управляемые устройства, поэтому логично пройтись по всем раздел контекстам и уничтожить его.
            for (int i = 0; i < spc.Children.Count; i++)
            {
                var context = spc.Children[i] as DeskContext;
                if (context != null)
                    context.device.ParentAccessor = null; //Очистка ParentAccessors в устройстве
                DeskChapter desk = spc.Children[i] as DeskChapter;
                if (desk != null)
                    desk.ClearContext();
            }
            spc.Children.Clear();
        }
        /// <summary>
        ///удалить контексты устройств в списке компонентов раздела
        /// </summary>
        public void ClearContext()
        {
            ClearChildContext(spDirectionsContent);
        }
        /// <summary>
        /// Изымает себя из Stack Panel (или Wrap) и делает delete для всего что нужно
        /// </summary>
        /// <param name="adding">если просто добавлено, то ничего не удаляем, а изымаем из логической иерархии</param>
        public void RemoveSelf(UIElement adding = null)
        {
            DeleteAllContext();

            if (adding == null)
                adding = this;

            var parent = this.Parent as StackPanel;
            if (parent != null)
                parent.Children.Remove(adding);
            var wparent = this.Parent as WrapPanel;
            if (wparent != null)
                wparent.Children.Remove(adding);

           RemoveFromAccessors();
        }
        /// <summary>
        /// Asks every DeskControlGroup in the model's accessor list to drop this section; entries
        /// of other types are skipped. The list is then replaced by a new empty list rather than
        /// cleared, so copies taken earlier by callers keep their entries.
        /// </summary>
        public void RemoveFromAccessors()
        {
            for (int i = 0; i < раздел.ParentAccessorsList.Count; i++)
            {
                var accessor = раздел.ParentAccessorsList[i] as DeskControlGroup;
                if (accessor != null)
                    //кроме множества других объектов содержится в списке раздел
                    accessor.RemoveDependency(this); //убережение от чужого раздела
            }
            раздел.ParentAccessorsList = new List<object>();
        }
        Brush GetMinimizedBackgroundVal()
        {
            // An empty section gets a grey collapse button to show it has no children.
            if (!CanMaximized())
                return Brushes.LightGray;
            return Brushes.White;
        }
        /// <summary>
        /// An empty section never shows the hover gradient, because CanMaximized forces bOver to
        /// false and it falls back to the grey brush.
        /// </summary>
        private void Border_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool bOver = (bool)e.NewValue;
            if (!CanMaximized())
                bOver = false;
            brMinimizingButton.Background = bOver ? (Brush)Application.Current.Resources["BackgroundButtonGradientBrush"] : GetMinimizedBackgroundVal();
        }
        /// <summary>
        /// Runs when the menu item is shown or hidden. "Seize" is offered only while the section
        /// has at least one accessor, and "Add" is always hidden. Only the change from hidden to
        /// shown clears other selections and selects this section.
        /// </summary>
        private void MenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            miSeize.Visibility = раздел.ParentAccessorsList.Count != 0 ?
                System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            miAdd.Visibility = Visibility.Collapsed;

            if ((bool)e.NewValue && !((bool)e.OldValue))
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }
        /// <summary>
        /// Detaches the section from all its accessors as one undoable step. The accessor list and
        /// connection backups are copied first, because RemoveFromAccessors replaces the list. With
        /// no accessors the method returns before any history command is placed.
        /// </summary>
        private void MiSeize_Click(object sender, RoutedEventArgs e)
        {
            var targetChapter = this;
            var savedAccessors = new List<object>(раздел.ParentAccessorsList);
            if (savedAccessors.Count == 0) return; // Больше нечего изымать

            var chapterBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);

            RemoveFromAccessors();
            IsSelected = true;

            ConfigHistoryManager.PlaceCommand(
                $"отвязка раздела \"{раздел.DisplayName}\"",
                undo: () => {
                    // The list is read when undo runs, so it is the new list that
                    // RemoveFromAccessors created that gets refilled from the copy.
                    ConfigHistoryManager.ReplaceWith(targetChapter.раздел.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreConnections(chapterBackups);
                    IsSelected = true;
                },
                redo: () => {
                    targetChapter.RemoveFromAccessors();
                    IsSelected = true;
                },
                раздел.IconImage);
        }
        /// <summary>
        /// Deletes the section as one undoable step. Snapshots are taken before anything is
        /// removed: the visual position, each of the three panels (only contexts that have a
        /// direction), and the section's accessors and connections.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            var targetChapter = this;

            // === СНИМАЕМ СНИМКИ ДО УДАЛЕНИЯ ===
            var visualBackup = ConfigHistoryManager.BackupVisualPosition(targetChapter);
            // A section that is not in a panel is neither deleted nor recorded in history.
            if (visualBackup.parentPanel == null) return; // раздел не в визуальном дереве

            var savedDirections = ConfigHistoryManager.BackupInternalPanel<DeskChapterContext>(
                spDirectionsContent.Children,
                dcc => dcc.direction != null,
                dcc => dcc.direction.направление.ParentAccessorsList,
                targetChapter);

            var savedFlors = ConfigHistoryManager.BackupInternalPanel<DeskChapterContext>(
                spFlorsContent.Children,
                dcc => dcc.direction != null,
                dcc => dcc.direction.направление.ParentAccessorsList,
                targetChapter);

            var savedTechFlors = ConfigHistoryManager.BackupInternalPanel<DeskChapterContext>(
                spTechFlorsContent.Children,
                dcc => dcc.direction != null,
                dcc => dcc.direction.направление.ParentAccessorsList,
                targetChapter);

            var savedAccessors = new List<object>(раздел.ParentAccessorsList);
            var chapterBackups = ConfigHistoryManager.BackupConnections(savedAccessors, this);

            // === Удаляем ===
            RemoveSelf();
            // RemoveSelf has already detached the section from its panel and accessors;
            // ClearContext then clears device links in the directions panel, and the property view
            // is emptied.
            ClearContext();
            UIHelpers.ClearProperties();

            ConfigHistoryManager.PlaceCommand(
                $"удаления раздела №{раздел.ChapterID}",
                undo: () => {
                    ConfigHistoryManager.ReplaceWith(targetChapter.раздел.ParentAccessorsList, savedAccessors);
                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    ConfigHistoryManager.RestoreInternalPanel(savedDirections);
                    ConfigHistoryManager.RestoreInternalPanel(savedFlors);
                    ConfigHistoryManager.RestoreInternalPanel(savedTechFlors);
                    ConfigHistoryManager.RestoreConnections(chapterBackups);
                    InvalidateCounters();
                    IsSelected = true;
                },
                redo: () => {
                    // Изымаем отслеживаемые контексты этажей из аксессоров, чтобы RemoveSelf не пытался удалить
                    // их из UI-панелей контроллера или из списка Hidden в модуле устройств.
                    foreach (var entry in savedDirections.Concat(savedFlors).Concat(savedTechFlors))
                    {
                        if (entry.element is DeskChapterContext dcc)
                        {
                            var accessorList = dcc.direction?.направление?.ParentAccessorsList;
                            if (accessorList != null && accessorList.Contains(targetChapter))
                                accessorList.Remove(targetChapter);
                        }
                    }

                    // Просто обнуляем панели
                    targetChapter.spDirectionsContent.Children.Clear();
                    targetChapter.spFlorsContent.Children.Clear();
                    targetChapter.spTechFlorsContent.Children.Clear();

                    targetChapter.RemoveSelf();
                    targetChapter.ClearContext();
                    UIHelpers.ClearProperties();
                },
                targetChapter.раздел.IconImage);
        }
        /// <summary>
        /// Deletes every DeskChapterContext found among this control's logical children, each
        /// through DeleteContext.
        /// </summary>
        private void DeleteAllContext()
        {
            var listContext = UIHelpers.GetLogicalChildCollection<DeskChapterContext>(this);
            for (int i = 0; i < listContext.Count; i++)
            {
                DeleteContext(listContext[i]);
            }
        }
        /// <summary>
        /// Удаление выбранного прибора из раздела
        /// </summary>
        /// <param name="context">прибор для удления</param>
        public void DeleteContext(DeskChapterContext context)
        {
            context.direction.направление.ParentAccessorsList.Remove(this);
            spDirectionsContent.Children.Remove(context);
            spFlorsContent.Children.Remove(context);
            spTechFlorsContent.Children.Remove(context);
            InvalidateCounters();
        }
        /// <summary>
        /// Searches directions, then floors, then tech floors, and removes the first context bound
        /// to dir. It returns "direction", "flor" or "tech" for the panel where it was found, and
        /// an empty string when dir is in none of them.
        /// </summary>
        public string RemoveDirection(DeskDirection dir)
        {
            DeskChapterContext itemToRemove = null;
            string parentName = "";

            for (int i = 0; i < spDirectionsContent.Children.Count; i++)
            {
                DeskChapterContext ctx = spDirectionsContent.Children[i] as DeskChapterContext;
                if (ctx != null && ctx.direction == dir)
                {
                    itemToRemove = ctx;
                    parentName = "direction";
                    break;
                }
            }
            if (itemToRemove == null)
            {
                for (int i = 0; i < spFlorsContent.Children.Count; i++)
                {
                    DeskChapterContext ctx = spFlorsContent.Children[i] as DeskChapterContext;
                    if (ctx != null && ctx.direction == dir)
                    {
                        itemToRemove = ctx;
                        parentName = "flor";
                        break;
                    }
                }
            }
            if (itemToRemove == null)
            {
                for (int i = 0; i < spTechFlorsContent.Children.Count; i++)
                {
                    DeskChapterContext ctx = spTechFlorsContent.Children[i] as DeskChapterContext;
                    if (ctx != null && ctx.direction == dir)
                    {
                        itemToRemove = ctx;
                        parentName = "tech";
                        break;
                    }
                }
            }
            if (itemToRemove != null)
            {
                spDirectionsContent.Children.Remove(itemToRemove);
                spFlorsContent.Children.Remove(itemToRemove);
                spTechFlorsContent.Children.Remove(itemToRemove);
                InvalidateCounters();
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                // The section collapses when its last item is removed and stays expanded
                // otherwise; for example, removing the only tech floor gives CanMaximized false
                // and so IsMinimized true.
                IsMinimized = !CanMaximized();
                // The IsMinimized setter selects the section, so deselection has to come after it.
                IsSelected = false;
            }
            return parentName;
        }
        /// <summary>
        /// The three ListViewItem helpers take the DeskDirection from the item's Tag; a Tag of
        /// another type becomes null and adds nothing.
        /// </summary>
        DeskChapterContext AddTechFlorsContext(ListViewItem lvi)
        {
            return AddTechFlorsElenemt(lvi.Tag as DeskDirection);
        }
        DeskChapterContext AddFlorsContext(ListViewItem lvi)
        {
            return AddFlorsElenemt(lvi.Tag as DeskDirection);
        }
        DeskChapterContext AddDirectionsContext(ListViewItem lvi)
        {
            return AddDirectionsElenemt(lvi.Tag as DeskDirection);
        }
        public DeskChapterContext AddTechFlorsElenemt(DeskDirection dtag)
        {
            return AddElenemt(spTechFlorsContent, dtag);
        }


        public DeskChapterContext AddDirectionsElenemt(DeskDirection dtag)
        {
            return AddElenemt(spDirectionsContent, dtag);
        }


        public DeskChapterContext AddFlorsElenemt(DeskDirection dtag)
        {
            return AddElenemt(spFlorsContent, dtag);
        }

        /// <summary>
        /// Creates a context linking dtag to this section, appends it to the given panel, refreshes
        /// counters and the collapse button, and expands the section, which also selects it. A null
        /// dtag returns null without touching the panel.
        /// </summary>
        private DeskChapterContext AddElenemt(StackPanel sp, DeskDirection dtag)
        {
            if (dtag == null) return null;

            DeskChapterContext ucDirection = new DeskChapterContext(dtag, this);
            sp.Children.Add(ucDirection);
            InvalidateCounters();
            brMinimizingButton.Background = GetMinimizedBackgroundVal();
            IsMinimized = false;
            return ucDirection;
        }
        /// <summary>
        /// Opens the picker filtered for directions and adds each selected item. Only contexts that
        /// were actually created go into the history step; if none were created, no command is
        /// placed.
        /// </summary>
        private void Button_AddToDirections(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            AddFromDesk addFromDesk = new AddFromDesk(this, AddFromDeskChapterFilters.AddToDirections);
            if ((bool)addFromDesk.ShowDialog())
            {
                var targetChapter = this;
                var addedContexts = new List<DeskChapterContext>();

                for (int i = 0; i < addFromDesk.Объекты.SelectedItems.Count; i++)
                {
                    ListViewItem lvi = (addFromDesk.Объекты.SelectedItems[i] as ListViewItem);
                    if (lvi != null)
                    {
                        var dc = AddDirectionsContext(lvi);
                        if (dc != null) addedContexts.Add(dc);
                    }
                }

                if (addedContexts.Count == 0) return;

                ConfigHistoryManager.PlaceCommand(
                    $"добавления направлений ({addedContexts.Count} шт.) в раздел \"{targetChapter.раздел.DisplayName}\"",
                    undo: () =>
                    {
                        // Undo lets each context remove itself, then recounts from the panels.
                        foreach (var dc in addedContexts)
                            dc.RemoveSelf();
                        targetChapter.InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        // Redo rebuilds each link by hand: the context's parent, this section in
                        // the direction's accessor list, and the context in the directions panel.
                        // It reuses the same context objects created on the first add.
                        foreach (var dc in addedContexts)
                        {
                            // Очень важно: повторять то, что делает open-метод AddDirectionsContext
                            dc.ParentAccessor = targetChapter;
                            var accessors = dc.direction?.направление?.ParentAccessorsList;
                            if (accessors != null) accessors.Add(targetChapter);
                            targetChapter.spDirectionsContent.Children.Add(dc);
                        }
                        targetChapter.InvalidateCounters();
                        targetChapter.brMinimizingButton.Background = targetChapter.GetMinimizedBackgroundVal();
                        targetChapter.IsMinimized = false;
                    },
                    targetChapter.раздел.IconImage);
            }
        }
        /// <summary>
        /// Same flow as Button_AddToDirections, with the floors filter and spFlorsContent.
        /// </summary>
        private void Button_AddToFlors(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            AddFromDesk addFromDesk = new AddFromDesk(this, AddFromDeskChapterFilters.AddToFlors);
            if ((bool)addFromDesk.ShowDialog())
            {
                var targetChapter = this;
                var addedContexts = new List<DeskChapterContext>();

                for (int i = 0; i < addFromDesk.Объекты.SelectedItems.Count; i++)
                {
                    if ((addFromDesk.Объекты.SelectedItems[i] as ListViewItem) != null)
                    {
                        var dc = AddFlorsContext(addFromDesk.Объекты.SelectedItems[i] as ListViewItem);
                        if (dc != null) addedContexts.Add(dc);
                    }
                }

                if (addedContexts.Count == 0) return;

                ConfigHistoryManager.PlaceCommand(
                    $"добавления этажей ({addedContexts.Count} шт.) в раздел  \"{targetChapter.раздел.DisplayName}\"",
                    undo: () =>
                    {
                        foreach (var dc in addedContexts)
                            dc.RemoveSelf();
                        targetChapter.InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        foreach (var dc in addedContexts)
                        {
                            dc.ParentAccessor = targetChapter;
                            var accessors = dc.direction?.направление?.ParentAccessorsList;
                            if (accessors != null) accessors.Add(targetChapter);
                            targetChapter.spFlorsContent.Children.Add(dc);
                        }
                        targetChapter.InvalidateCounters();
                        targetChapter.brMinimizingButton.Background = targetChapter.GetMinimizedBackgroundVal();
                        targetChapter.IsMinimized = false;
                    },
                    targetChapter.раздел.IconImage);
            }
        }
        /// <summary>
        /// Same flow as Button_AddToDirections, with the tech floors filter and spTechFlorsContent.
        /// </summary>
        private void Button_AddToTechFlors(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            AddFromDesk addFromDesk = new AddFromDesk(this, AddFromDeskChapterFilters.AddToTechFlors);
            if ((bool)addFromDesk.ShowDialog())
            {
                var targetChapter = this;
                var addedContexts = new List<DeskChapterContext>();

                for (int i = 0; i < addFromDesk.Объекты.SelectedItems.Count; i++)
                {
                    if ((addFromDesk.Объекты.SelectedItems[i] as ListViewItem) != null)
                    {
                        var dc = AddTechFlorsContext(addFromDesk.Объекты.SelectedItems[i] as ListViewItem);
                        if (dc != null) addedContexts.Add(dc);
                    }
                }

                if (addedContexts.Count == 0) return;

                ConfigHistoryManager.PlaceCommand(
                    $"добавления тех. этажей ({addedContexts.Count} шт.) в раздел \"{targetChapter.раздел.DisplayName}\"",
                    undo: () =>
                    {
                        foreach (var dc in addedContexts)
                            dc.RemoveSelf();
                        targetChapter.InvalidateCounters();
                        UIHelpers.ClearSelection();
                    },
                    redo: () =>
                    {
                        foreach (var dc in addedContexts)
                        {
                            dc.ParentAccessor = targetChapter;
                            var accessors = dc.direction?.направление?.ParentAccessorsList;
                            if (accessors != null) accessors.Add(targetChapter);
                            targetChapter.spTechFlorsContent.Children.Add(dc);
                        }
                        targetChapter.InvalidateCounters();
                        targetChapter.brMinimizingButton.Background = targetChapter.GetMinimizedBackgroundVal();
                        targetChapter.IsMinimized = false;
                    },
                    targetChapter.раздел.IconImage);
            }
        }

        private void miAdd_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Focus entering any bound text box selects the section and moves keyboard focus to the
        /// name box.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            tbНаименование.Focus();
        }
        private void BtSizingContent_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the click from routing on to parent elements.
            e.Handled = true;
            // An expanded section collapses and a collapsed one expands, an empty one too, so its
            // "+" buttons can be reached.
            IsMinimized = !IsMinimized;
        }
    }
}
