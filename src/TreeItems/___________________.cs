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


    [System.ComponentModel.DisplayName("m_имяВТС")]
    public class ВТС : BaseDevContextClass
    {
        ПеречислениеТипВТС _тип;
        public ПеречислениеТипВТС Тип { get => _тип; set { _тип = value; TreeNameUpdate(); } }

        /// <summary>
        /// Returns false for names it does not handle so the parser can deal with them.
        /// </summary>
        bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "Тип")
                Тип = (ПеречислениеТипВТС)LoadCfg.ParseElement(value);
            else if (contextType.GetEnumName() == name || SerializeContextType.КонецУзла.GetEnumName() == name)
                TreeNameUpdate();
            else
                return false;
            return true;
        }

        /// <summary>
        /// In binary mode the name and type are read first; ParseFile then reads the remaining
        /// elements and child nodes.
        /// </summary>
        public void Load(bool binSerialize)
        {
            this.Items.Clear();

            if (binSerialize)
            {
                Наименование = LoadCfg.ReadString(16);
                BitField64 bitfieled = LoadCfg.ExtractData();
                Тип = (ПеречислениеТипВТС)bitfieled.Unpack<ПеречислениеТипВТС>();
            }
            LoadCfg.ParseFile(Deserialize);
        }

        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("Тип", Тип);

            for (int i = 0; i < this.Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)this.Items[i]);

            SaveCfg.CloseRootObject();
        }

        public ВТС(BaseTreeViewItemClass parent_node) : base(EnaStatus.Включен)
        {
            // Save is hooked as the serialize delegate used when the tree is written recursively.
            this.serialize = this.Save;
            contextType = SerializeContextType.ВТС;

            this.Parent_item = parent_node;
            this.Tag = this;
            this.IconImage = ImageHelper.GetResourceImageSource("m_imgDiscon1_16x16");

            TreeNameUpdate();
            this.FontWeight = FontWeights.Normal;
            this.ContextMenu = new ContextMenu();
            // The menu itself is hidden, but opening it still selects the node.
            this.ContextMenu.Visibility = Visibility.Collapsed;
            this.ContextMenuOpening += ВТС_ContextMenuOpening;
        }

        private void ВТС_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Right-clicking selects the node so later actions apply to it.
            this.IsSelected = true;
        }

        void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип);
        }
    }

    public class Конфигурация : BaseTreeViewItemClass
    {
        public static readonly DependencyProperty CommentTextProperty =
            DependencyProperty.Register(nameof(CommentText), typeof(string), typeof(Конфигурация),
                new PropertyMetadata(""));
        public string CommentText
        {
            get => (string)GetValue(CommentTextProperty);
            set => SetValue(CommentTextProperty, value);
        }

        public static readonly DependencyProperty EditorTextProperty =
            DependencyProperty.Register(nameof(EditorText), typeof(string), typeof(Конфигурация),
                new PropertyMetadata(""));
        [System.ComponentModel.Bindable(true)]
        public string EditorText
        {
            get => (string)GetValue(EditorTextProperty);
            set => SetValue(EditorTextProperty, value);
        }

        public static readonly DependencyProperty AuthorTextProperty =
            DependencyProperty.Register(nameof(AuthorText), typeof(string), typeof(Конфигурация),
                new PropertyMetadata(""));
        [System.ComponentModel.Bindable(true)]
        public string AuthorText
        {
            get => (string)GetValue(AuthorTextProperty);
            set => SetValue(AuthorTextProperty, value);
        }


        static ushort CfgVersion = 0x100;
        static string Magic = "VRSC";

        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register(nameof(FileName), typeof(string), typeof(Конфигурация));
        [System.ComponentModel.Bindable(true)]
        public string FileName { get => (string)GetValue(FileNameProperty); set => SetValue(FileNameProperty, value); }


        public static readonly DependencyProperty CreateDateProperty =
            DependencyProperty.Register(nameof(CreateDate), typeof(DateTime), typeof(Конфигурация));
        public DateTime _createDate;
        [System.ComponentModel.Bindable(true)]
        public DateTime CreateDate { get => (DateTime)GetValue(CreateDateProperty); set { _createDate = value; SetValue(CreateDateProperty, value); PropertyNotify(CreateDate); } }


        public static readonly DependencyProperty SaveDateProperty =
            DependencyProperty.Register(nameof(SaveDate), typeof(DateTime), typeof(Конфигурация));
        public DateTime _saveDate;
        [System.ComponentModel.Bindable(true)]
        public DateTime SaveDate { get => (DateTime)GetValue(SaveDateProperty); set { _saveDate = value; SetValue(SaveDateProperty, value); PropertyNotify(SaveDate); } }

        public int GetEmptyAddress()
        {
            // Returns the lowest panel address in 1..64 not used by any child panel, e.g. panels
            // at 1, 2 and 4 give 3. Returns 0 when all 64 are taken, so callers must treat 0 as
            // "no free address".
            for (var i = 1; i <= 64; i++)
            {
                var j = 0;
                for (; j < this.Items.Count; j++)
                {
                    if (this.Items[j] is ПриборПриемноКонтрольный pi)
                        if (pi.DeviceAddress == i)
                            break;
                }

                // The inner loop ran to the end without a break, so no panel has address i.
                if (j == this.Items.Count)
                    return i;
            }

            return 0;
        }

        public bool Deserialize(string name, string value)
        {
            // A call with both name and value null is the binary path: the header is read as raw
            // fixed-width fields in the same order and widths that SerializeConfiguration writes
            // them (4, version, 128, 128, 256, two dates), so any change to one side must be
            // mirrored in the other.
            if (value == name && name == null)
            {
                string magicString = LoadCfg.ReadString(4);
                if (Magic != magicString)
                    throw new Exception("Неправильный файл конфигурации");
                ushort cfgVersion = LoadCfg.ReadUInt16();
                // Only files with a newer version than CfgVersion are rejected; older or equal
                // versions are accepted and read with the current layout.
                if (CfgVersion < cfgVersion)
                    throw new Exception("Текущая версия конфигурации не поддерживается");
                AuthorText = LoadCfg.ReadString(128);
                EditorText = LoadCfg.ReadString(128);
                CommentText = LoadCfg.ReadString(256);
                CreateDate = LoadCfg.ReadDate();
                SaveDate = LoadCfg.ReadDate();
                // The bit field is read and discarded so the stream moves past it before the child
                // nodes are parsed.
                var _ = LoadCfg.ExtractData();

                this.Load();
            }
            else if (name == "Magic")
            {
                if (LoadCfg.ParseElement(value) as string != Конфигурация.Magic)
                    throw new Exception("Неправильный файл конфигурации");
            }
            else if (name == "Version")
            {
                // ParseElement returns a boxed int here, so it must be unboxed to int before
                // narrowing to ushort; a direct cast to ushort from object would throw.
                ushort cfgVersion = (ushort)(int)LoadCfg.ParseElement(value);
                if (Конфигурация.CfgVersion < cfgVersion)
                    throw new Exception("Текущая версия конфигурации не поддерживается");
            }
            else if (name == "Author")
                AuthorText = LoadCfg.ParseElement(value) as string;
            else if (name == "Editor")
                EditorText = LoadCfg.ParseElement(value) as string;
            else if (name == "Comment")
                CommentText = LoadCfg.ParseElement(value) as string;
            else if (name == "CreateDate")
                CreateDate = DateTime.ParseExact(LoadCfg.ParseElement(value) as string, "yy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            else if (name == "SaveDate")
                SaveDate = DateTime.ParseExact(LoadCfg.ParseElement(value) as string, "yy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            else if (contextType.GetEnumName() == name)
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
            else if (SerializeContextType.КонецУзла.GetEnumName() == name)
                return true;
            else
                return false;

            return true;
        }

        public void Load()
        {
            LoadCfg.ParseFile(Deserialize);
        }

        public void Save(bool save_as = false, string InFileName = null)
        {
            string fileName;
            if (InFileName != null)
                fileName = InFileName;
            else
                fileName = FileName;
            // Save As, or a configuration that has never had a file name, asks for a path;
            // cancelling the dialog leaves everything unchanged.
            if (save_as || fileName == null || fileName == "")
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = Application.Current.Resources["m_textVRSKComment"] + " (*.vrsk)|*.vrsk|All files (*.*)|*.*";
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog().GetValueOrDefault())
                    fileName = dialog.FileName;
                else
                    return;
            }

            // SerializeConfiguration marks the history as saved only when it wrote the file; the
            // file is closed after it.
            this.SerializeConfiguration(fileName);
            Constructor.UI.SaveCfg.CloseFile();
        }


        // Сериализация конфигурации в файл
        public byte[] SerializeConfiguration(string tmpFileName = null)
        {
            var mw = Window.GetWindow(Application.Current.MainWindow) as MainWindow;
            try
            {
                // Дата сохрнения конфигурации
                SaveDate = DateTime.Now;
                // Запись общей инфы в сериализованный поток
                Constructor.UI.SaveCfg.OpenFile(tmpFileName);
                Клапан.SetAllValveDepsTiming(this);
                Constructor.UI.SaveCfg.OpenRootObject(this);
                Constructor.UI.SaveCfg.PutElement("Magic", Magic, 4);
                Constructor.UI.SaveCfg.PutElement("Version", CfgVersion);
                Constructor.UI.SaveCfg.PutElement("Author", AuthorText, 128);
                Constructor.UI.SaveCfg.PutElement("Editor", EditorText, 128);
                Constructor.UI.SaveCfg.PutElement("Comment", CommentText, 256);
                Constructor.UI.SaveCfg.PutElement("CreateDate", CreateDate);
                Constructor.UI.SaveCfg.PutElement("SaveDate", SaveDate);

                // A null file name means the configuration is serialized to memory only; the
                // empty-project, missing-field and duplicate-key checks are reported only in that
                // case.
                if (tmpFileName == null)
                {
                    // Предупреждение о пустом проекте.
                    if (this.Items.Count == 0)
                    {
                        // An empty project counts as an error, while the missing text fields below
                        // count only as warnings.
                        SaveCfg.err_counts++;
                        // Добавить эту запись в сообщения
                        UIHelpers.ReportStatus(Application.Current.Resources["m_имяОшибка"] + (string)Application.Current.Resources["m_textErrПустойПроект"], -1, -1);
                    }

                    if (AuthorText == null || AuthorText == "")
                    {
                        SaveCfg.warn_counts++;
                        UIHelpers.ReportStatus(Application.Current.Resources["m_имяПредупреждение"] + "Не заполнено поле \"Автор\"", -1, -1);
                    }
                    if (EditorText == null || EditorText == "")
                    {
                        SaveCfg.warn_counts++;
                        UIHelpers.ReportStatus(Application.Current.Resources["m_имяПредупреждение"] + "Не заполнено поле \"Редактировал\"", -1, -1);
                    }
                    if (CommentText == null || CommentText == "")
                    {
                        SaveCfg.warn_counts++;
                        UIHelpers.ReportStatus(Application.Current.Resources["m_имяПредупреждение"] + "Не заполнено поле \"Пояснение\"", -1, -1);
                    }
                }

                {
                    // Tree nodes are written first, then zones, directions, chapters, control
                    // groups and identifiers in this fixed order, which defines the layout of the
                    // stream.
                    for (int i = 0; i < this.Items.Count; i++)
                        SaveCfg.SaveRecursive((BaseTreeViewItemClass)this.Items[i]);
                }

                {
                    var devcol = mw.ldКонфигурация.dfЗоныКонтроля.GetLogicalChildCollection<DeskZone>();

                    for (int j = 0; j < devcol.Count; j++)
                        devcol[j].Save();
                }

                {
                    var devcol = mw.ldКонфигурация.dfНаправления.GetLogicalChildCollection<DeskDirection>();
                    for (int j = 0; j < devcol.Count; j++)
                        devcol[j].Save();
                }

                {
                    var devcol = mw.ldКонфигурация.dfРазделы.GetLogicalChildCollection<DeskChapter>();
                    for (int j = 0; j < devcol.Count; j++)
                        devcol[j].Save();
                }

                {
                    var devcol = mw.ldУправление.dfГруппыУправления.GetLogicalChildCollection<DeskControlGroup>();
                    for (int j = 0; j < devcol.Count; j++)
                        devcol[j].Save();
                }

                {
                    var devcol = mw.ldУправление.dfИдентификаторы.GetLogicalChildCollection<DeskID>();
                    for (int j = 0; j < devcol.Count; j++)
                        devcol[j].Save();

                    if (tmpFileName == null)
                    {
                        List<char[]> tmlist = new List<char[]>();

                        for (int j = 0; j < devcol.Count; j++)
                        {
                            var currentKey = devcol[j].идентификатор.КлючТМ;

                            // Keys that are null or contain a zero character are skipped, so
                            // unfilled keys are never reported as duplicates.
                            if (currentKey == null || currentKey.Contains('\0')) continue;

                            // char[] compares by reference, so SequenceEqual is needed to collect
                            // each distinct key once.
                            if (!tmlist.Any(arr => arr.SequenceEqual(currentKey)))
                                tmlist.Add(currentKey);
                        }

                        for (int i = 0; i < tmlist.Count; i++)
                        {
                            var res = devcol.Where(arr => arr.идентификатор.КлючТМ != null && arr.идентификатор.КлючТМ.SequenceEqual(tmlist[i])).ToList();
                            string names = "";
                            // An error is raised only when two or more identifiers share the same
                            // key; all of their names are listed in one message.
                            if (res.Count > 1)
                            {
                                foreach (DeskID id in res)
                                    names += "\"" + id.идентификатор.DisplayName + "\" ";
                                SaveCfg.err_counts++;
                                UIHelpers.ReportStatus(string.Format(
                                    (string)Application.Current.Resources["m_имяОшибка"] +
                                    (string)Application.Current.Resources["m_textErrКлючУжеСодержиться"],
                                    new string(tmlist[i]), 
                                    names), -1, -1);
                            }
                        }
                    }
                }

                Constructor.UI.SaveCfg.CloseRootObject();

                // Only a save to a real file updates FileName, the saved mark, the window caption
                // and the status message.
                if (tmpFileName != null)
                {
                    this.FileName = tmpFileName;
                    ConfigHistoryManager.MarkAsSaved();
                    mw.UpdateMainWindowCaption();
                    UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяФайлКонфигурацииСохранен"], -1, -1);
                }

                // On success the bytes gathered by SaveCfg are returned; on any exception the
                // message is shown in the status line and an empty array is returned instead.
                return SaveCfg.GetSerialisationData();
            }
            catch (Exception ex)
            {
                UIHelpers.ReportStatus(ex.Message, -1, -1); ;
            }

            return new byte[0];
        }

        // Десериализация конфигурации из файла
        public bool DeserializeConfiguration(string tmpFileName)
        {
            return true;
        }

        public Конфигурация() : base()
        {
            contextType = SerializeContextType.Конфигурация;
            // A new configuration starts with creation and save times equal to now.
            SaveDate = CreateDate = DateTime.Now;
            Header = @"Конфигурация";
            ItemText = (string)Application.Current.Resources["m_имяКонфигурация"];
            FontWeight = FontWeights.Bold;
        }
    }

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

        public ПеречислениеИсполнениеАИ Исполнение { get => _исполнение; set { _исполнение = value; switch (_исполнение) { case ПеречислениеИсполнениеАИ.Ручной: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetA_16x16"); break; case ПеречислениеИсполнениеАИ.Дымовой: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetB_16x16"); break; case ПеречислениеИсполнениеАИ.Тепловой: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetC_16x16"); break; case ПеречислениеИсполнениеАИ.Комбинированный: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetD_16x16"); break; case ПеречислениеИсполнениеАИ.УДП: this.IconImage = ImageHelper.GetResourceImageSource("m_imgAddrDetE_16x16"); break; } TreeNameUpdate(); PropertyNotify("Исполнение"); } }

        public int Адрес { get => _адрес; set { _адрес = value; TreeNameUpdate(); } }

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
        /// In binary mode the fixed fields are read first; ParseFile then reads the remaining
        /// elements and child nodes.
        /// </summary>
        public void Load(bool binSerialize)
        {
            this.Items.Clear();

            if (binSerialize)
            {
                this.Items.Clear();

                // The name is read as 16 characters, matching the width in Save.
                Наименование = LoadCfg.ReadString(16);
                BitField64 bitfieled = LoadCfg.ExtractData();
                Тип = (ПеречислениеТипАИ)bitfieled.Unpack<ПеречислениеТипАИ>();
                Исполнение = (ПеречислениеИсполнениеАИ)bitfieled.Unpack<ПеречислениеИсполнениеАИ>();
                // The address takes 9 bits, matching the width used in Save, so it stays within
                // 0..511.
                Адрес = bitfieled.Unpack(9);
            }
            LoadCfg.ParseFile(Deserialize);
        }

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

        MenuItem miDelete = new MenuItem();
        Separator miDeleteSeparator = new Separator();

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

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.Parent is АдреснаяЛиния al)
            {
                var itemToRemove = this;
                var oldIndex = al.Items.IndexOf(itemToRemove);
                // If the detector is no longer among the line's items, nothing is deleted and no
                // history entry is made.
                if (oldIndex == -1) return;
                string cmdName = $"удаления АИ №{itemToRemove.Адрес} '{itemToRemove.Наименование}'";
                al.Delete(itemToRemove);
                // The deletion is performed first, and the command recorded afterwards; redo
                // deletes the same instance again.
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

        private void АдресныйИзвещатель_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsSelected = true;
            // The delete entry and its separator are hidden whenever ParentAccessor is set.
            miDeleteSeparator.Visibility = miDelete.Visibility =
                    this.ParentAccessor != null ? Visibility.Collapsed : Visibility.Visible;
        }

        public АдресныйИзвещатель Clone(АдреснаяЛиния base_line)
        {
            // The clone takes the first free address on the target line rather than this
            // detector's address; type, execution and name are copied.
            АдресныйИзвещатель result = new АдресныйИзвещатель(base_line, base_line.GetEmptyAddress())
            {
                Исполнение = this.Исполнение,
                Тип = this.Тип,
                Наименование = this.Наименование
            };

            return result;
        }

        private void Mi_ClickРаспространить(object sender, RoutedEventArgs e)
        {
            if (Parent as BaseTreeViewItemClass is BaseTreeViewItemClass parentNode)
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
                    // The source detector itself is skipped; only siblings that are detectors with
                    // CanChangeType set are considered.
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

                // When no sibling differs, no change is applied and no history entry is created.
                if (backupStates.Count == 0) return; // Нечего распространять

                string cmdName = $"распространения параметров АИ №{this.Адрес} на {backupStates.Count} устр.";

                // Применяем параметры
                foreach (var item in backupStates)
                {
                    // The new values are applied once here before the command is placed; redo
                    // reapplies the same captured values.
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

        void TreeNameUpdate()
        {
            // The tree name is built from one less than the stored address.
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, Адрес - 1);
        }
    }

    public class BaseValveContextClass : BaseDevContextClass
    {
        string _basename = "";
        public string BaseName { get => this._basename; set { this._basename = value; } }
        private AddFromValveFilters _vfilter;
        public AddFromValveFilters VFilter => _vfilter;
        public BaseValveContextClass(string _baseName, AddFromValveFilters vfilter) : base()
        {
            _vfilter = vfilter;
            contextType = SerializeContextType.Клапан;
            BaseName = Application.Current.Resources[_baseName] as string;

            this.ContextMenuOpening += BaseValveContextClass_ContextMenuOpening;
        }

        private void BaseValveContextClass_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// The back-link on the tagged device is cleared first, then this node detaches itself from
        /// its valve parent.
        /// </summary>
        public void RemoveSelf()
        {
            if (this.Tag != null)
            {
                if (this.Tag is BaseDevContextClass bdc)
                    bdc.ParentAccessor = null;
            }
            this.Tag = null;
            if (this.ParentAccessor != null)
            {
                // Removal from the parent happens only when that parent is a Клапан.
                if (this.ParentAccessor is Клапан к)
                {
                    this.ParentAccessor = null;
                    к.Items.Remove(this);
                }
            }
        }
    }
}
