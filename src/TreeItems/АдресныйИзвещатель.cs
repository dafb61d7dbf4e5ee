/*
 * A detector node inside an АдреснаяЛиния whose type, Исполнение and address each refresh its tree
 * text when set; Исполнение also picks its icon. Its context menu copies the type and Исполнение
 * to sibling detectors, or deletes the node through the parent line's Delete. Each of these
 * actions records an undo/redo command that works on the same object references. Clone makes a new
 * detector with the line's first free address, and Save and Load handle the name, type, Исполнение
 * and address in one fixed order.
 */
namespace Constructor.TreeItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Constructor.Desk;
    using Constructor.UI;
    using Constructor.UIForms;

    [System.ComponentModel.DisplayName("m_имяАИ")]
    public class АдресныйИзвещатель : BaseDevContextClass
    {
        ПеречислениеИсполнениеАИ _исполнение;
        int _адрес;

        public static readonly DependencyProperty ТипProperty =
            DependencyProperty.Register(nameof(Тип), typeof(ПеречислениеТипАИ), typeof(АдресныйИзвещатель));
        public ПеречислениеТипАИ Тип
        {
            get => (ПеречислениеТипАИ)GetValue(ТипProperty);
            set { SetValue(ТипProperty, value); TreeNameUpdate(); }
        }

        /// <summary>
        /// Each of the five listed values has its own icon, and any other value keeps the current
        /// one. The tree text refresh and the change notification happen in every case.
        /// </summary>
        public ПеречислениеИсполнениеАИ Исполнение { get => _исполнение; set { _исполнение = value; switch (_исполнение) { case ПеречислениеИсполнениеАИ.Ручной: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetA_16x16"); break; case ПеречислениеИсполнениеАИ.Дымовой: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetB_16x16"); break; case ПеречислениеИсполнениеАИ.Тепловой: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetC_16x16"); break; case ПеречислениеИсполнениеАИ.Комбинированный: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetD_16x16"); break; case ПеречислениеИсполнениеАИ.УДП: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetE_16x16"); break; } TreeNameUpdate(); PropertyNotify("Исполнение"); } }

        public int Адрес { get => _адрес; set { _адрес = value; TreeNameUpdate(); } }

        /// <summary>
        /// ParseFile callback that returns true for each name it handles. It refreshes the tree
        /// text on the node-start and end-of-node markers and returns false for anything else.
        /// </summary>
        bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "Тип")
                Тип = (ПеречислениеТипАИ)LoadCfg.ParseElement(value);
            else if (name == "Исполнение")
                Исполнение = (ПеречислениеИсполнениеАИ)LoadCfg.ParseElement(value);
            else if (name == "Адрес")
                Адрес = (int)LoadCfg.ParseElement(value);
            else if (contextType.GetEnumName() == name || SerializeContextType.КонецУзла.GetEnumName() == name)
                TreeNameUpdate();
            else
                return false;
            return true;
        }

        /// <summary>
        /// Clears the children, then in binary mode reads the name and unpacks the type, Исполнение
        /// and a width-9 address from one data block, in the order Save writes them. The parser
        /// callback runs in both modes.
        /// </summary>
        public void Load(bool binSerialize)
        {
            this.Items.Clear();

            if (binSerialize)
            {
                this.Items.Clear();

                Наименование = LoadCfg.ReadString(16);
                BitField64 bitfieled = LoadCfg.ExtractData();
                Тип = bitfieled.Unpack<ПеречислениеТипАИ>();
                Исполнение = bitfieled.Unpack<ПеречислениеИсполнениеАИ>();
                Адрес = bitfieled.Unpack(9);
            }
            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// The field order and widths must match the binary reads in Load. Any children follow,
        /// saved recursively.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("Тип", Тип);
            SaveCfg.PutElement("Исполнение", Исполнение);
            SaveCfg.PutElement("Адрес", Адрес, 9);

            for (int i = 0; i < this.Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)this.Items[i]);

            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// These are fields so that the opening handler can hide the separator and the delete item
        /// together.
        /// </summary>
        MenuItem miDelete = new MenuItem();
        Separator miDeleteSeparator = new Separator();

        /// <summary>
        /// A new detector defaults to type Отключен and Исполнение Дымовой. Тип and Адрес are set
        /// before Исполнение, so the Исполнение setter's refresh of the icon and tree text runs
        /// with all three values in place.
        /// </summary>
        public АдресныйИзвещатель(BaseTreeViewItemClass parent_node, int address,
                ПеречислениеТипАИ тип = ПеречислениеТипАИ.Отключен,
                ПеречислениеИсполнениеАИ исполнение = ПеречислениеИсполнениеАИ.Дымовой
            ) : base()
        {
            this.serialize = this.Save;
            contextType = SerializeContextType.АдресныйИзвещатель;

            this.Parent_item = parent_node;
            // Установка типа датчика АИ: Тепловой, Дымовой, Отключен, Ручной, УДП
            // Составление имени узла дерева на основе типа датчика 
            this.Тип = тип;
            this.Адрес = address;
            this.Tag = this;
            this.Исполнение = исполнение;
            this.FontWeight = FontWeights.Normal;

            // создание ContextMenu
            this.ContextMenu = new ContextMenu();

            MenuItem mi = new MenuItem();
            mi.Icon = Application.Current.Resources["m_imgDistribute_16x16"];
            mi.Header = Application.Current.Resources["m_имяРаспространить"];
            mi.Click += Mi_ClickРаспространить;
            this.ContextMenu.Items.Add(mi);

            miDelete.Icon = Application.Current.Resources["m_imgDelete_16x16"];
            miDelete.Header = Application.Current.Resources["m_имяУдалить"]?.ToString() + " " + Application.Current.Resources["m_имяАИ"]?.ToString();
            miDelete.Click += MiDelete_Click;

            this.ContextMenu.Items.Add(miDeleteSeparator);
            this.ContextMenu.Items.Add(miDelete);

            this.ContextMenuOpening += АдресныйИзвещатель_ContextMenuOpening;
        }

        /// <summary>
        /// Works only when the node sits directly in an АдреснаяЛиния. The index is read before
        /// Delete so that undo can restore the position, and the history name includes the address
        /// and name.
        /// </summary>
        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.Parent is АдреснаяЛиния al)
            {
                var itemToRemove = this;
                var oldIndex = al.Items.IndexOf(itemToRemove);
                if (oldIndex == -1) return;
                string cmdName = $"удаления АИ №{itemToRemove.Адрес} '{itemToRemove.Наименование}'";
                // Delete ignores bound detectors, and the menu item is hidden for those, so here
                // the detector is removed and UnitsCount goes down by one.
                al.Delete(itemToRemove);
                ConfigHistoryManager.PlaceCommand(cmdName, () =>
                {
                    // Undo puts the detector back at its former position, or appends it if the
                    // line has since become shorter than that index, and gives back the UnitsCount
                    // that Delete took off.
                    if (oldIndex <= al.Items.Count)
                        al.Items.Insert(oldIndex, itemToRemove);
                    else
                        al.Items.Add(itemToRemove);
                    al.UnitsCount++;
                }, () => al.Delete(itemToRemove), itemToRemove.IconImage);
            }
        }

        /// <summary>
        /// Selects the node, and hides the delete item and its separator while ParentAccessor is
        /// set, so only free detectors offer deletion.
        /// </summary>
        private void АдресныйИзвещатель_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsSelected = true;
            miDeleteSeparator.Visibility = miDelete.Visibility =
                    this.ParentAccessor != null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The object initializer runs after the constructor and replaces its default type and
        /// Исполнение with this detector's values. The address is not copied but comes from
        /// GetEmptyAddress, so on a line using 1 and 2 the clone gets 3. The clone is not added to
        /// the line here.
        /// </summary>
        public АдресныйИзвещатель Clone(АдреснаяЛиния base_line)
        {
            return new АдресныйИзвещатель(base_line, base_line.GetEmptyAddress())
            {
                Исполнение = this.Исполнение,
                Тип = this.Тип,
                Наименование = this.Наименование
            };
        }

        /// <summary>
        /// Works only on siblings under the same parent. The source keeps its values, and siblings
        /// whose CanChangeType is false are never touched.
        /// </summary>
        private void Mi_ClickРаспространить(object sender, RoutedEventArgs e)
        {
            if (Parent is BaseTreeViewItemClass parentNode)
            {
                int currentIndex = parentNode.Items.IndexOf(this);
                // Сохраняем исходные параметры всех затрагиваемых АИ
                var backupStates = new List<(АдресныйИзвещатель device, ПеречислениеТипАИ oldType, ПеречислениеИсполнениеАИ oldExec)>();

                // Текущие параметры (источник)
                var newType = this.Тип;
                var newExec = this.Исполнение;

                // Цикл по всем сиблингам
                for (int i = 0; i < parentNode.Items.Count; i++)
                {
                    if (i == currentIndex) continue;

                    if (parentNode.Items[i] is АдресныйИзвещатель adresD && adresD.CanChangeType)
                    {
                        // Сохраняем только если параметры действительно отличаются
                        if (adresD.Тип != newType || adresD.Исполнение != newExec)
                        {
                            backupStates.Add((adresD, adresD.Тип, adresD.Исполнение));
                        }
                    }
                }

                if (backupStates.Count == 0) return; // Нечего распространять

                // The history name includes the source's address and the number of devices that
                // actually change.
                string cmdName = $"распространения параметров АИ №{this.Адрес} на {backupStates.Count} устр.";

                // Применяем параметры
                foreach (var item in backupStates)
                {
                    // Тип is set before Исполнение on each device, and both setters refresh its
                    // tree text.
                    item.device.Тип = newType;
                    item.device.Исполнение = newExec;
                }

                // Фиксируем в истории с протранслированным бекапом
                ConfigHistoryManager.PlaceCommand(cmdName, () =>
                {
                    // Undo: возвращаем каждому его оригинальные параметры
                    foreach (var item in backupStates)
                    {
                        item.device.Тип = item.oldType;
                        item.device.Исполнение = item.oldExec;
                    }
                }, () =>
                {
                    // Redo: восстанавливаем источник как целевое значение
                    foreach (var item in backupStates)
                    {
                        item.device.Тип = newType;
                        item.device.Исполнение = newExec;
                    }
                }, this.IconImage);
            }
        }

        /// <summary>
        /// The name helper gets Адрес - 1, so address 5 is passed as 4.
        /// </summary>
        void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, Адрес - 1);
        }
    }
}
