/*
 * Shows one identifier record (`идентификатор`) on the desk together with a panel of
 * `DeskIDContext` children, each tying the identifier to a `DeskControlGroup`. Selecting the
 * element hands the record to the main window's property panel, and any change of the fold state
 * also selects it. `Save` writes the record fields, then a nested block in which every child
 * context saves itself. `Load` reads the same fields back, from a fixed binary layout or from
 * parsed name/value pairs. Deleting the element and adding groups are registered with
 * `ConfigHistoryManager` as undo/redo commands, and `IDItemsCount` is kept equal to the panel's
 * child count.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Constructor.TreeItems;
using Constructor.USB;
using Constructor.UI;
using Constructor.PropertyIF;
using Constructor.UIForms;
using Constructor.DeskItems;
using System.Windows.Controls;
using System;
using System.Collections.Generic;

namespace Constructor.Desk
{
    public partial class DeskID : BaseDeskClass   // Идентификатор
    {
        #region ВЫЧИСЛЯЕМЫЕ ХАРАКТЕРИСТИКИ       
        /// <summary>
        /// The side effects live in the CLR setter, not in property metadata, so setting
        /// `IsSelectedProperty` directly through `SetValue` or a binding skips the property window
        /// and the selection border.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }

            set
            {
                SetValue(IsSelectedProperty, value);
                // Only `true` pushes the record to the property window; `false` leaves whatever it
                // currently shows.
                if (value)
                {
                    ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).ItemToPropertyWindow(ref идентификатор, true);
                }
                brSelectionBorder.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// `true` collapses the dependency list and the group area and shows the
        /// hidden-dependencies text; `false` does the reverse.
        /// </summary>
        public bool IsMinimized
        {
            get
            {
                return (bool)GetValue(IsMinimizedProperty);
            }

            set
            {
                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                tbHidenDependencies.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;
                spDependenciesContent.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                gDependency.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                SetValue(IsMinimizedProperty, value);
                // Because of this line, every path that changes the fold state also selects the
                // element and calls `ItemToPropertyWindow`. That includes `Create` during
                // construction, `Load`, and adding or removing dependencies.
                IsSelected = true;
            }
        }
        #endregion

        #region ДАННЫЕ И МЕТОДЫ
        /// <summary>
        /// Callback for `LoadCfg.ParseFile`, called with one name/value pair at a time. Each known
        /// field is parsed with `ParseElement` and cast to its field type, so the parsed object
        /// must already have that type (for example an `int` for `ID`). Returns `true` for handled
        /// fields and for the structure marker names, `false` for any other name.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            switch (name)
            {
                case "Наименование":
                    идентификатор.Наименование = (string)LoadCfg.ParseElement(value);
                    break;
                case "ID":
                    идентификатор.ID = (int)LoadCfg.ParseElement(value);
                    break;
                case "Тип":
                    идентификатор.Тип = (ПеречислениеТипИдентификатора)LoadCfg.ParseElement(value);
                    break;
                case "Опции":
                    идентификатор.Опции = (ПеречислениеОпцииИдентификатора)LoadCfg.ParseElement(value);
                    break;
                case "КлючТМ":
                    // If `ParseElement` does not return a string, `as` yields null and
                    // `ToCharArray` throws `NullReferenceException`.
                    идентификатор.КлючТМ = (LoadCfg.ParseElement(value) as string).ToCharArray();
                    break;
                case "Назначение":
                    идентификатор.Назначение = (ПеречислениеНазначениеИдентификатора)LoadCfg.ParseElement(value);
                    break;
                default:
                    // The `DeskIDContext` marker, this element's own context name and `КонецУзла`
                    // are accepted with `true` without touching the record.
                    if (
                        (FieldNameHelper.GetEnumName(SerializeContextType.DeskIDContext) == name)
                        ||
                        (FieldNameHelper.GetEnumName(contextType) == name)
                        ||
                        (FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
                       )
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// With `binSerialize`, a fixed layout is read first: a 16-character name, 8 raw bytes
        /// converted to key characters, and one packed 64-bit value. `Deserialize` then runs
        /// through `ParseFile` in both modes.
        /// </summary>
        public void Load(bool binSerialize)
        {
            if (binSerialize)
            {
                идентификатор.Наименование = LoadCfg.ReadString(16);
                идентификатор.КлючТМ = USBCommands.TMKeyToCharArray(LoadCfg.ReadBytes(8), 0);
                // `ID`, `Тип`, `Опции` and `Назначение` all come from this single 64-bit value,
                // unpacked one after another in this order.
                BitField64 bits = LoadCfg.ExtractData();
                идентификатор.ID = bits.Unpack(10);
                идентификатор.Тип = bits.Unpack<ПеречислениеТипИдентификатора>();
                идентификатор.Опции = bits.Unpack<ПеречислениеОпцииИдентификатора>();
                идентификатор.Назначение = bits.Unpack<ПеречислениеНазначениеИдентификатора>();
            }
            LoadCfg.ParseFile(Deserialize);
            // Loaded identifiers start folded, and through the setter they also become selected.
            IsMinimized = true;
        }

        /// <summary>
        /// Opens a root object for this element, writes the record, writes the accessor tags, then
        /// a nested `DeskIDContext` block in which each child saves itself. The inner and outer
        /// blocks are closed in reverse order, so open and close calls must stay paired.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this); // РОДИТЕЛЬ DeskID.Идентификатор
            SaveCfg.PutElement("Наименование", идентификатор.Наименование, 16);
            // The key is brought to at least 16 characters on the record itself, not only in the
            // output. A null key becomes 16 `'\0'` characters. A 12-character key keeps its 12
            // characters followed by four `'\0'`, and a longer key is kept as is.
            if (идентификатор.КлючТМ == null)
            {
                идентификатор.КлючТМ = new char[16];
            }
            else if (идентификатор.КлючТМ.Length < 16)
            {
                char[] резерв = new char[16];
                Array.Copy(идентификатор.КлючТМ, резерв, идентификатор.КлючТМ.Length);
                идентификатор.КлючТМ = резерв;
            }
            SaveCfg.PutTMKeyElement("КлючТМ", идентификатор.КлючТМ);
            SaveCfg.PutElement("ID", идентификатор.ID, 10);
            SaveCfg.PutElement("Тип", идентификатор.Тип);
            SaveCfg.PutElement("Опции", идентификатор.Опции);
            SaveCfg.PutElement("Назначение", идентификатор.Назначение);
            // Прописать теги доступа
            SaveCfg.CheckDeskAccessor(this);
            // Сохраняем DeskIDContext - старт и конец
            SaveCfg.OpenRootObject(SerializeContextType.DeskIDContext, (byte)spDependenciesContent.Children.Count);
            {
                for (int j = 0; j < spDependenciesContent.Children.Count; j++)
                {
                    DeskIDContext groupContext = spDependenciesContent.Children[j] as DeskIDContext;
                    if (groupContext != null)
                    {
                        groupContext.Save();
                    }
                }
            }
            SaveCfg.CloseRootObject();
            // КОНЕЦ DeskID.Идентификатор
            SaveCfg.CloseRootObject(); // КОНЕЦ БЛОКА DeskID
        }
        /// <summary>
        /// Bound as `DataContext` in `Create`, which also overwrites its `Тип`.
        /// </summary>
        public Идентификатор идентификатор = new Идентификатор(ПеречислениеТипИдентификатора.Управление, "...");
        #endregion


        /// <summary>
        /// Outline dash patterns: `{2,0}` draws a solid line and `{2,2}` equal dashes and gaps,
        /// swapped while the mouse is directly over the zone.
        /// </summary>
        private readonly System.Windows.Media.DoubleCollection dcNormal = new System.Windows.Media.DoubleCollection() { 2, 0 };
        private readonly System.Windows.Media.DoubleCollection dcDotted = new System.Windows.Media.DoubleCollection() { 2, 2 };

        public DeskID()
        {
            Create();
        }

        /// <summary>
        /// Registers `Save` as the serializer, sets the context type and binds the record, all
        /// before `InitializeComponent`. It then resets the counter and folds the element.
        /// </summary>
        private void Create(object accessor = null, ПеречислениеТипИдентификатора Тип = ПеречислениеТипИдентификатора.Управление)
        {
            serialize = Save;
            contextType = SerializeContextType.Идентификатор;
            DataContext = идентификатор;
            идентификатор.Тип = Тип;
            идентификатор.IDItemsCount = 0;
            InitializeComponent();
            IsMinimized = true;
        }

        /// <summary>
        /// Marking the event handled stops the press from reaching handlers on parent elements.
        /// </summary>
        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        private void BrZoneFiled_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            brZoneFiled.StrokeDashArray = isMouseOver ? dcDotted : dcNormal;
        }


        /// <summary>
        /// True when at least one group is attached.
        /// </summary>
        public bool CanMaximized()
        {
            // Counts every child of the panel, whatever its type.
            return spDependenciesContent.Children.Count != 0;
        }

        /// <summary>
        /// The index is not advanced after a match. This relies on `gdItem.RemoveSelf` taking the
        /// item out of this panel, so the next child moves into slot `i`.
        /// </summary>
        public void RemoveContextDevice(BaseDevContextClass bdcc)
        {
            int i = 0;
            while (i < spDependenciesContent.Children.Count)
            {
                DeskContext gdItem = spDependenciesContent.Children[i] as DeskContext;
                if ((gdItem != null) && (gdItem.device == bdcc))
                {
                    gdItem.RemoveSelf();
                    continue; // Этот параметр участвовал в данном блоке управления - удаляем
                }
                i++;
            }
        }

        // Очищает дочерние группы доступов
        private void ClearChildContext(System.Windows.Controls.StackPanel spc)
        {
            // Each `DeskIDContext`'s group drops this identifier from its accessors before the
            // panel is emptied in one step. `IDItemsCount` is not updated here.
            for (int i = 0; i < spc.Children.Count; i++)
            {
                DeskIDContext gdItem = spc.Children[i] as DeskIDContext;
                if (gdItem != null)
                {
                    gdItem.deskControlGroup.группаУправления.RemoveAccessor(this);
                    continue; // Этот параметр участвовал в данном блоке управления - удаляем
                }
            }
            spc.Children.Clear();
        }

        public void ClearContext()
        {
            ClearChildContext(spDependenciesContent);
        }
        
        /// <summary>
        /// Detaches the element (this one by default) only when its logical parent is a
        /// `StackPanel` or `WrapPanel`; under any other parent it stays in place.
        /// </summary>
        public void RemoveSelf(UIElement adding = null)
        {
            if (adding == null)
            {
                adding = this;
            }
            var parent = System.Windows.LogicalTreeHelper.GetParent(adding);
            Panel stackPanel = parent as System.Windows.Controls.StackPanel;
            if (stackPanel != null)
            {
                stackPanel.Children.Remove(adding);
            }
            Panel wrapPanel = parent as System.Windows.Controls.WrapPanel;
            if (wrapPanel != null)
            {
                wrapPanel.Children.Remove(adding);
            }
        }

        /// <summary>
        /// Resting background of the fold button: light grey with no children, white otherwise.
        /// </summary>
        System.Windows.Media.Brush GetMinimizedBackgroundVal()
        {
            if (!CanMaximized())
            {
                return System.Windows.Media.Brushes.LightGray;
            }
            else
            {
                return System.Windows.Media.Brushes.White;
            }
        }

        /// <summary>
        /// Hover highlighting is suppressed while no group is attached.
        /// </summary>
        private void Border_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isMouseOver = (bool)e.NewValue;
            if (!CanMaximized())
            {
                isMouseOver = false;
            }

            brMinimizingButton.Background = isMouseOver ? 
                (System.Windows.Media.Brush)Application.Current.Resources["BackgroundButtonGradientBrush"] : GetMinimizedBackgroundVal();
        }

        /// <summary>
        /// Every visibility change hides `miAdd`. Only a hidden-to-visible change clears other
        /// selections and selects this element.
        /// </summary>
        private void MenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            miAdd.Visibility = Visibility.Collapsed;
            if (((bool)e.NewValue) && (!((bool)e.OldValue)))
            {
                UIHelpers.ClearSelection();
                IsSelected = true;
            }
        }


        /// <summary>
        /// If the visual position has no parent panel, nothing is deleted and no history entry is
        /// made. The children and their groups' accessor lists are backed up before `ClearContext`,
        /// because `ClearContext` empties the panel and detaches the groups.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            var visualBackup = ConfigHistoryManager.BackupVisualPosition(this);
            if (visualBackup.parentPanel == null) return;

            // Only contexts that have a `deskControlGroup` are backed up.
            var savedDependencies = ConfigHistoryManager.BackupInternalPanel<DeskIDContext>(spDependenciesContent.Children, 
                ctrl => ctrl.deskControlGroup != null, 
                ctrl => ctrl.deskControlGroup.группаУправления.ParentAccessorsList,
                this);

            RemoveSelf();
            ClearContext();
            UIHelpers.ClearProperties();

            // The command is registered after the deletion has already been done. Undo restores
            // position and children, recounts and reselects; redo repeats the three removal steps.
            ConfigHistoryManager.PlaceCommand(
                $"удаления идентификатора №{идентификатор.ID}",
                undo: () =>
                {
                    ConfigHistoryManager.RestoreVisualPosition(visualBackup);
                    ConfigHistoryManager.RestoreInternalPanel(savedDependencies);
                    InvalidateCounters();
                    IsSelected = true;
                },
                redo: () =>
                {
                    RemoveSelf();
                    ClearContext();
                    UIHelpers.ClearProperties();
                },
                icon: идентификатор.IconImage
            );
        }


        /// <summary>
        /// Removes only the first context bound to dcg; the counter is refreshed even when none
        /// matched.
        /// </summary>
        public void RemoveDependency(DeskControlGroup dcg)
        {
            DeskIDContext groupContext = null;
            for (int i = 0; i < spDependenciesContent.Children.Count; i++)
            {
                DeskIDContext item = spDependenciesContent.Children[i] as DeskIDContext;
                if (item == null)
                {
                    continue;
                }
                if (item.deskControlGroup == dcg)
                {
                    groupContext = item;
                    break;
                }
            }
            if (groupContext != null)
            {
                spDependenciesContent.Children.Remove(groupContext);
                brMinimizingButton.Background = GetMinimizedBackgroundVal();
                if (CanMaximized())
                {
                    IsMinimized = false;
                }
                else
                {
                    IsMinimized = true;
                }
                // Hides the selection border but leaves the property window unchanged.
                IsSelected = false;
            }
            // Runs even when nothing matched, so the counter is resynchronised on every call.
            InvalidateCounters();
        }

        public void InvalidateCounters()
        {
            // Every add and remove path ends here or sets the same value directly.
            идентификатор.IDItemsCount = spDependenciesContent.Children.Count;
        }

        /// <summary>
        /// Returns null unless the item's `Tag` is a `DeskControlGroup`.
        /// </summary>
        private DeskIDContext AddDependencies(System.Windows.Controls.ListViewItem lvi)
        {
            if (lvi != null && lvi.Tag is DeskControlGroup dcg)
            {
                return AddDependenciesElement(dcg);
            }
            return null;
        }

        /// <summary>
        /// There is no duplicate check: adding the same group twice creates two contexts, and
        /// `RemoveDependency` later removes only the first.
        /// </summary>
        public DeskIDContext AddDependenciesElement(DeskControlGroup dcg) 
        {
            if (dcg == null)
            {
                return null;
            }

            DeskIDContext deskDependenciesContext = new DeskIDContext(dcg, this);
            spDependenciesContent.Children.Add(deskDependenciesContext);
            идентификатор.IDItemsCount = spDependenciesContent.Children.Count;
            brMinimizingButton.Background = GetMinimizedBackgroundVal();
            IsMinimized = false;
            
            return deskDependenciesContext;
        }

        // Добавление в ДЕСК - группы управления
        private void Button_AddToControlGroups(object sender, RoutedEventArgs e)  // Кнопка "Добавить" для выбора зоны
        {
            // Selecting first makes the property window show this identifier while the dialog is
            // open.
            IsSelected = true;

            AddFromDesk addFrom = new AddFromDesk(this);
            if (addFrom.ShowDialog().Value)
            {
                List<DeskIDContext> addedContexts = new List<DeskIDContext>();

                
                for (int i = 0; i < addFrom.Объекты.SelectedItems.Count; i++)
                {
                    ListViewItem lvi = addFrom.Объекты.SelectedItems[i] as ListViewItem;
                    if (lvi != null)
                    {
                        DeskIDContext addedItem = AddDependencies(lvi);
                        if (addedItem != null)
                        {
                            addedContexts.Add(addedItem);
                        }
                    }
                }

                // Сохраняем согласно истории
                if (addedContexts.Count == 0) 
                {
                    return;
                }; // Ничего не добавили - выходим

                // For one group the text holds its `DisplayName`; for three groups it reads "групп
                // управления (3 шт.)".
                string description = (addedContexts.Count == 1) ?
                    "группы управления \"" + (addedContexts[0].DataContext as ГруппаУправления)?.DisplayName + "\""
                    : $"групп управления ({addedContexts.Count} шт.)";

                ConfigHistoryManager.PlaceCommand($"добавления {description} в идентификатор \"{идентификатор.DisplayName}\"", 
                        undo: () =>
                        {
                            // Удаление добавленных элементов
                            foreach (var ctx in addedContexts)
                            {
                                ctx.RemoveSelf();
                            }
                            InvalidateCounters();
                            // Folds only when the panel is empty after removal.
                            if (spDependenciesContent.Children.Count == 0)
                            {
                                IsMinimized = true;
                            }
                            UIHelpers.ClearSelection();

                        },
                        redo: () =>
                        {
                            // Вернуть добавленные элементы
                            foreach (var dc in addedContexts)
                            {
                                // Redo reuses the same context instances captured in
                                // `addedContexts`. It restores each one's parent, re-registers
                                // this identifier with the group and appends it again.
                                dc.ParentAccessor = this;
                                if (dc.DataContext is ГруппаУправления group)
                                {
                                    group.AddAccessor(this);
                                }
                                spDependenciesContent.Children.Add(dc);
                            }
                            InvalidateCounters();
                            brMinimizingButton.Background = GetMinimizedBackgroundVal();
                            IsMinimized = false;

                        },
                        icon: идентификатор.IconImage
                );
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing any bound text box selects the element and then moves focus to the name
            // box.
            IsSelected = true;
            tbНаименование.Focus();
        }

        /// <summary>
        /// Handled so the click does not bubble to parent desk handlers; the click folds or
        /// unfolds the identifier, an empty one too, so its "Добавить" button can be reached.
        /// </summary>
        private void BtSizingContent_Click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // The setter also selects the element, so each toggle refreshes the property window.
            IsMinimized = !IsMinimized;
        }

        /// <summary>
        /// Registered without metadata, so both properties default to `false` and have no change
        /// callbacks.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeskID));
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(DeskID));
    }
}
