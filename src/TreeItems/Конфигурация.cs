/*
 * Holds the root item of the device tree together with header data (author, editor, comment,
 * creation and save times), and writes it to or reads it from a serialized file. Save picks a
 * target path, asking with a dialog when needed, and calls SerializeConfiguration. That method
 * writes the header, every child tree item and the desk collections of the main window, and then
 * Save closes the file. Loading runs the other way: Load passes Deserialize to LoadCfg.ParseFile
 * as the handler for named elements. GetEmptyAddress supplies the address that a newly created
 * ПриборПриемноКонтрольный child takes.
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

    public class Конфигурация : BaseTreeViewItemClass
    {
        /// <summary>
        /// The three text properties default to empty, so a new item triggers the empty-field
        /// warnings of SerializeConfiguration until Author, Editor and Comment are filled.
        /// </summary>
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


        /// <summary>
        /// Highest file version this code accepts: Deserialize throws for a file whose version is
        /// greater, while an equal or lower version passes. SerializeConfiguration writes this
        /// value into every file.
        /// </summary>
        static ushort CfgVersion = 0x100;
        /// <summary>
        /// Header marker written first as a 4-character element; Deserialize compares it in both
        /// the binary and the named form and throws on any other value.
        /// </summary>
        static string Magic = "VRSC";

        /// <summary>
        /// Registered without a default, so FileName starts as null and Save then treats the item
        /// as never saved and shows the dialog.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register(nameof(FileName), typeof(string), typeof(Конфигурация));
        [System.ComponentModel.Bindable(true)]
        public string FileName { get => (string)GetValue(FileNameProperty); set => SetValue(FileNameProperty, value); }


        public static readonly DependencyProperty CreateDateProperty =
            DependencyProperty.Register(nameof(CreateDate), typeof(DateTime), typeof(Конфигурация));
        /// <summary>
        /// The setters write these fields alongside the dependency properties, but the getters read
        /// only the dependency properties.
        /// </summary>
        public DateTime _createDate;
        [System.ComponentModel.Bindable(true)]
        public DateTime CreateDate { get => (DateTime)GetValue(CreateDateProperty); set { _createDate = value; SetValue(CreateDateProperty, value); PropertyNotify(CreateDate); } }


        public static readonly DependencyProperty SaveDateProperty =
            DependencyProperty.Register(nameof(SaveDate), typeof(DateTime), typeof(Конфигурация));
        public DateTime _saveDate;
        [System.ComponentModel.Bindable(true)]
        public DateTime SaveDate { get => (DateTime)GetValue(SaveDateProperty); set { _saveDate = value; SetValue(SaveDateProperty, value); PropertyNotify(SaveDate); } }

        /// <summary>
        /// Tries addresses 1 to 64 and returns the first one that no direct
        /// ПриборПриемноКонтрольный child uses; children of other types are ignored. For such
        /// children at 1, 2 and 4 it returns 3. It returns 0 when all 64 are taken, and
        /// ПриборПриемноКонтрольный.Create stores that result as the new device's address.
        /// </summary>
        public int GetEmptyAddress()
        {
            for (var i = 1; i <= 64; i++)
            {
                var j = 0;
                for (; j < this.Items.Count; j++)
                {
                    if (this.Items[j] is ПриборПриемноКонтрольный pi)
                        if (pi.DeviceAddress == i)
                            break;
                }

                // j reaches Items.Count only when the inner loop finished without a break, that
                // is, when no child held address i.
                if (j == this.Items.Count)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Handler for one parsed element: a known name sets the matching header property and
        /// returns true, the end marker returns true, and an unknown name returns false. A wrong
        /// Magic or a too-new Version throws an Exception with a message instead.
        /// </summary>
        public bool Deserialize(string name, string value)
        {
            // Both arguments null selects the binary form. The header is read as fixed-width
            // fields in the same order and widths that SerializeConfiguration writes them: 4, the
            // version, 128, 128, 256 and two dates.
            if (value == name && name == null)
            {
                string magicString = LoadCfg.ReadString(4);
                if (Magic != magicString)
                    throw new Exception("Неправильный файл конфигурации");
                ushort cfgVersion = LoadCfg.ReadUInt16();
                if (CfgVersion < cfgVersion)
                    throw new Exception("Текущая версия конфигурации не поддерживается");
                AuthorText = LoadCfg.ReadString(128);
                EditorText = LoadCfg.ReadString(128);
                CommentText = LoadCfg.ReadString(256);
                CreateDate = LoadCfg.ReadDate();
                SaveDate = LoadCfg.ReadDate();
                // The returned data is discarded. Only the call on LoadCfg is made here, before
                // Load parses the elements that follow, just as ПриборПриемноКонтрольный.Load
                // does.
                var _ = LoadCfg.ExtractData();

                // Load hands this same method to ParseFile, so the named elements after the binary
                // header come back through the branches below.
                this.Load();
            }
            else if (name == "Magic")
            {
                if (LoadCfg.ParseElement(value) as string != Конфигурация.Magic)
                    throw new Exception("Неправильный файл конфигурации");
            }
            else if (name == "Version")
            {
                // The parsed object is unboxed as int and then narrowed to ushort, so ParseElement
                // must return a boxed int here or the cast throws.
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

        /// <summary>
        /// Parsing goes through Deserialize, which for a binary file first reads the header and
        /// then calls Load again.
        /// </summary>
        public void Load()
        {
            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// InFileName takes priority over FileName. The dialog appears when save_as is set or
        /// neither gives a non-empty path, and cancelling returns before anything is written.
        /// </summary>
        public void Save(bool save_as = false, string InFileName = null)
        {
            string fileName;
            if (InFileName != null)
                fileName = InFileName;
            else
                fileName = FileName;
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
        public byte[] SerializeConfiguration(string fileName = null)
        {
            // With a file name, OpenFile gets that path, and afterwards FileName, the saved mark
            // and the caption are updated. With null, OpenFile gets null, and extra checks report
            // an empty tree, empty author, editor or comment fields and duplicate keys, raising
            // SaveCfg.err_counts or warn_counts. In both modes GetSerialisationData is returned.
            // An exception is only reported as a status message, and an empty array is returned.
            var mw = Window.GetWindow(Application.Current.MainWindow) as MainWindow;
            try
            {
                // Дата сохрнения конфигурации
                SaveDate = DateTime.Now;
                // Запись общей инфы в сериализованный поток
                Constructor.UI.SaveCfg.OpenFile(fileName);
                // Runs on the whole tree after OpenFile and before the root object opens, so
                // anything it sets on the items is in place when they are written.
                Клапан.SetAllValveDepsTiming(this);
                Constructor.UI.SaveCfg.OpenRootObject(this);
                // The widths 4, 128, 128 and 256 match the ReadString widths in Deserialize's
                // binary branch, and the header order here is the order that branch reads.
                Constructor.UI.SaveCfg.PutElement("Magic", Magic, 4);
                Constructor.UI.SaveCfg.PutElement("Version", CfgVersion);
                Constructor.UI.SaveCfg.PutElement("Author", AuthorText, 128);
                Constructor.UI.SaveCfg.PutElement("Editor", EditorText, 128);
                Constructor.UI.SaveCfg.PutElement("Comment", CommentText, 256);
                Constructor.UI.SaveCfg.PutElement("CreateDate", CreateDate);
                Constructor.UI.SaveCfg.PutElement("SaveDate", SaveDate);

                // These checks run only in the null-name mode, so a real file save never adds to
                // the counters from here.
                if (fileName == null)
                {
                    // Предупреждение о пустом проекте.
                    if (this.Items.Count == 0)
                    {
                        // An empty tree counts as an error, while the empty text fields below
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
                    // Tree children are written first, each one recursively through
                    // SaveCfg.SaveRecursive.
                    for (int i = 0; i < this.Items.Count; i++)
                        SaveCfg.SaveRecursive((BaseTreeViewItemClass)this.Items[i]);
                }

                {
                    // The main window's desk collections follow the tree in a fixed order: zones,
                    // directions, chapters, control groups, then IDs. Each element writes itself
                    // through its own Save.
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

                    // Duplicate key check: first gather the distinct keys, then count how many IDs
                    // carry each one.
                    if (fileName == null)
                    {
                        List<char[]> tmlist = new List<char[]>();

                        for (int j = 0; j < devcol.Count; j++)
                        {
                            var currentKey = devcol[j].идентификатор.КлючТМ;

                            // Null keys and keys containing a NUL character are left out of the
                            // check.
                            if (currentKey == null || currentKey.Contains('\0')) continue;

                            // SequenceEqual compares array contents. Arrays compare by reference
                            // by default, so Contains would treat equal keys as different.
                            if (!tmlist.Any(arr => arr.SequenceEqual(currentKey)))
                                tmlist.Add(currentKey);
                        }

                        for (int i = 0; i < tmlist.Count; i++)
                        {
                            // For example, if IDs "A", "B" and "C" exist and A and C share a key,
                            // that key yields res of two. One error naming "A" and "C" is
                            // reported, and err_counts rises by one.
                            var res = devcol.Where(arr => arr.идентификатор.КлючТМ != null && arr.идентификатор.КлючТМ.SequenceEqual(tmlist[i])).ToList();
                            string names = "";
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

                // The root object is closed only after the tree and all five desk sections have
                // been written.
                Constructor.UI.SaveCfg.CloseRootObject();

                // Only a save to a real file updates FileName, the saved mark, the window caption
                // and the status message.
                if (fileName != null)
                {
                    this.FileName = fileName;
                    ConfigHistoryManager.MarkAsSaved();
                    mw.UpdateMainWindowCaption();
                    UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяФайлКонфигурацииСохранен"], -1, -1);
                }

                return SaveCfg.GetSerialisationData();
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so Save still goes on to CloseFile even after a
                // failed write.
                UIHelpers.ReportStatus(ex.Message, -1, -1); ;
            }

            return new byte[0];
        }

        // Десериализация конфигурации из файла
        public bool DeserializeConfiguration(string fileName)
        {
            return true;
        }

        /// <summary>
        /// Both dates start at the moment of construction, and Deserialize overwrites them when a
        /// file is loaded.
        /// </summary>
        public Конфигурация() : base()
        {
            contextType = SerializeContextType.Конфигурация;
            SaveDate = CreateDate = DateTime.Now;
            Header = @"Конфигурация";
            ItemText = (string)Application.Current.Resources["m_имяКонфигурация"];
            FontWeight = FontWeights.Bold;
        }
    }
}
