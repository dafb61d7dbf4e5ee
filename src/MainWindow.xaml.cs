/*
 * Drives the main editor window of the configuration constructor. Ribbon buttons and hotkeys
 * create, open, save, check and export a configuration, a tree and two desk panels show its parts,
 * and selecting a part puts a matching property editor into the properties pane. mainConfig is the
 * shared root that every command reads. Creating or loading replaces it through the same
 * clear-then-fill sequence, then resets the undo history and marks it saved, so the modified flag
 * drives the save buttons, the caption asterisk and the unsaved-changes prompt. A USB HID monitor
 * created on load reports connects and disconnects, which enable the device commands; upload and
 * download move the serialized configuration padded to a multiple of 512 bytes, behind a header
 * with its CRC16 and length. Recent files are kept as numbered keys in the application's own
 * configuration file.
 */
using DockWExtension.Layout;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using Constructor.Desk;
using Constructor.DeskItems;
using Constructor.Property;
using System.Diagnostics.CodeAnalysis;
using Constructor.UIForms;
using Constructor.TreeItems;
using Constructor.UI;
using System.Globalization;
using System.Runtime.InteropServices;
using Constructor.USB;
using System.Windows.Controls.Ribbon;
using Microsoft.Win32;
using System.Configuration;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace Constructor
{
    /// <summary>
    /// Основное главное окно приложения
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Opened once, when the type is initialized, with ConfigurationUserLevel.None, so it is
        /// the executable's own configuration file. Every settings read and write below goes
        /// through this one shared object.
        /// </summary>
        private static Configuration configFile =
             ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// Root of the configuration being edited. Window_Loaded sets it to an empty configuration,
        /// and creating or loading replaces it. Most ribbon handlers dereference it without a null
        /// check, so it must not be null after load.
        /// </summary>
        public TreeItems.Конфигурация mainConfig;

        /// <summary>
        /// Created in Window_Loaded and used by ThreadSafe for marshalling and by the USB commands
        /// for the device handle. Anything that calls ThreadSafe before the window has loaded would
        /// find it null.
        /// </summary>
        public USBHIDWindow m_MonitorWindow;

        /// <summary>
        /// Number of RecentFile keys that GetRecentFilesList scans, RecentFile0 through
        /// RecentFile5.
        /// </summary>
        static int RecentFilesMaxCount = 6;


        public MainWindow()
        {
            // XAML controls must exist before the hotkey handler, the history manager and rtbInfo
            // are touched below.
            InitializeComponent();

            App.LanguageChanged += LanguageChanged;

            App.ThemeChange("Light");

            AddHotKeys();

            // The history manager is given the undo and redo buttons here, before any command can
            // register history entries.
            InitHistory();

            rtbInfo.Document.Blocks.Clear();
        }
        #region менюшки общие

        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutW = new AboutWindow()
            {
                Owner = this
            };
            aboutW.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the recent-files gallery from the stored settings, one menu item per path. The
        /// full path goes into Tag, which GalItem_Click loads, and into ToolTip; only the file name
        /// is shown as the header.
        /// </summary>
        private void RestoreRecentList()
        {
            List<string> RecentFiles = GetRecentFilesList();

            // Clearing first keeps repeated calls from stacking duplicate items, since
            // SetRecentFilesList calls this after every update.
            rgcRecentFiles.Children.Clear();
            for (int i = 0; i < RecentFiles.Count; i++)
            {
                RibbonApplicationMenuItem rami = new RibbonApplicationMenuItem();
                rami.Icon = Application.Current.Resources["m_imgAdd_16x16"];
                rami.Header = Path.GetFileName(RecentFiles[i]);
                rami.ToolTip = RecentFiles[i];
                rami.Tag = RecentFiles[i];
                rami.HorizontalAlignment = HorizontalAlignment.Stretch;
                rami.Background = Brushes.Transparent;
                rami.BorderBrush = Brushes.Transparent;
                rami.Click += GalItem_Click;
                rgcRecentFiles.Children.Add(rami);
            }
        }      

        private void GalItem_Click(object sender, RoutedEventArgs e)
        {
            var s = sender as RibbonApplicationMenuItem;
            // The unsaved-changes prompt runs before loading; if the user cancels it, the current
            // configuration stays.
            if (s != null && CheckUnsavedChangesWorkflow())
            {
                LoadFile((string)s.Tag);
            }
        }

        /// <summary>
        /// Returns the value stored under key, or an empty string when the key is absent or the
        /// configuration file cannot be read. Callers therefore never see null from it.
        /// </summary>
        public static string GetAppSettings(string key)
        {
            try
            {
                var setting = configFile.AppSettings.Settings[key];
                if (setting != null)
                {
                    return configFile.AppSettings.Settings[key].Value;
                }
            }
            catch (ConfigurationErrorsException)
            {

            }
            return "";
        }

        /// <summary>
        /// Adds the key or overwrites its value, then saves only the modified entries back to disk.
        /// RefreshSection makes later ConfigurationManager reads see the new value. Configuration
        /// errors are swallowed, so a failed write leaves the old value in place without any
        /// message.
        /// </summary>
        public static void AddOrUpdateAppSettings(string key, string value)
        {
            try
            {

                var settings = configFile.AppSettings.Settings;
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
            }
        }

        /// <summary>
        /// Writes the list to keys RecentFile0, RecentFile1 and so on, in list order, and refreshes
        /// the gallery. Keys past the end of the list are not removed.
        /// </summary>
        void SetRecentFilesList(List<string> list)
        {
            string key = "RecentFile";
            for (int i = 0; i < list.Count; i++)
            {
                MainWindow.AddOrUpdateAppSettings(key + i.ToString(), list[i]);
            }

            RestoreRecentList();
        }


        /// <summary>
        /// Reads RecentFile0 to RecentFile5. Empty values are skipped, so a gap in the numbering
        /// does not stop the scan, and the result holds at most six paths, most recent first.
        /// </summary>
        List<string> GetRecentFilesList()
        {
            List<string> list = new List<string>();
            string key = "RecentFile";
            for (int i = 0; i < RecentFilesMaxCount; i++)
            {
                string s = MainWindow.GetAppSettings(key + i.ToString());
                if (s != null && s != "")
                {
                    list.Add(s);
                }
            }

            return list;
        }

        /// <summary>
        /// Case-insensitive search, so "A.vrsk" and "a.vrsk" count as the same file and are not
        /// listed twice.
        /// </summary>
        int IndexOf(List<string> list, string FileName)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Equals(FileName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves or inserts FileName at the front, then rewrites the stored list. When the file
        /// does not exist on disk, the list is written back unchanged. With six entries stored and
        /// a new name, the list grows to seven: the seventh goes to RecentFile6, which
        /// GetRecentFilesList never reads, so the gallery keeps showing six.
        /// </summary>
        void RecentFileAdd(string FileName)
        {
            List<string> recentList = GetRecentFilesList();
            if (File.Exists(FileName))
            {
                var index = IndexOf(recentList, FileName);
                if (index >= 0)
                {
                    recentList.RemoveAt(index);
                }
                recentList.Insert(0, FileName);
            }

            SetRecentFilesList(recentList);
        }

        void AddHotKeys()
        {
            // PreviewKeyDown tunnels from the window down, so these shortcuts are seen before the
            // focused control handles the key.
            this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Control modifier is tested; Ctrl+Shift+N still matches, for example.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.N:
                        {
                            // Ctrl+N is always consumed. Ctrl+O and Ctrl+S below are consumed only
                            // when their button is enabled, so a disabled command lets the key
                            // pass on to the focused control.
                            e.Handled = true;
                            BtnCreate_Click(this, new RoutedEventArgs());
                        }
                        break;
                    case Key.O:
                        {
                            if ((btnOpen != null) && btnOpen.IsEnabled)
                            {
                                e.Handled = true;
                                btnOpen_Click(this, new RoutedEventArgs());
                            }
                        }
                        break;
                    case Key.S:
                        {
                            if ((btnSave != null) && btnSave.IsEnabled)
                            {
                                e.Handled = true;
                                btnSave_Click(this, new RoutedEventArgs());
                            }
                        }
                        break;
                }
            }
        }

        private void ChangeLanguageClick(object sender, EventArgs e)
        {
            if (sender is RibbonApplicationMenuItem item)
            {
                // The language menu items carry their CultureInfo in Tag; items without one are
                // ignored.
                var culture = item.Tag as CultureInfo;
                if (culture != null) App.Language = culture;
            }
        }

        private void LanguageChanged(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Deselects the tree's current item unless treeobj is null or is that very item. The
        /// ItemToPropertyWindow overloads pass a fresh TreeViewItem, which never equals the
        /// selection, so the tree selection is dropped. MainTreeView_SelectedItemChanged passes the
        /// newly selected item, which therefore stays selected.
        /// </summary>
        public void ClearTreeSelection(TreeView input, object treeobj)
        {
            TreeViewItem SelectedItem = input.SelectedItem as TreeViewItem;
            // No selected TreeViewItem means there is nothing to clear.
            if (SelectedItem == null) return;
            if ((treeobj != null) && !(treeobj is TreeViewItem))
                SelectedItem.IsSelected = false;

            if ((treeobj != null) && treeobj != SelectedItem && SelectedItem != null)
                SelectedItem.IsSelected = false;
        }

        public void ClearProperties()
        {
            ОкноСвойств.Children.Clear();
        }
               
        /// <summary>
        /// Resets every selection and the properties pane before a new item is shown. The order
        /// matters: focus is cleared first, while the old editor is still in the pane, so its
        /// pending text change is committed before ClearProperties removes it.
        /// </summary>
        public void ClearSelection(bool clear_focus = true, object treeobj = null)
        {
            if (clear_focus)
            {
                // важно сбросить фокус предыдущмй ввод данных, 
                // чтобы сработал обработчик TextChanged_TextChanged
                Keyboard.ClearFocus();
            }

            ClearProperties();
            ClearTreeSelection(mainTreeView, treeobj);
            ClearDeskSelection();
        }

        /// <summary>
        /// Clears the IsSelected flag on every desk element of each kind, collected by type from
        /// the logical tree of the two desks. ldКонфигурация holds zones, directions, chapters and
        /// their contexts; ldУправление holds control groups, identifiers and their contexts. A new
        /// desk element type needs its own pass here, or it keeps its highlight.
        /// </summary>
        private void ClearDeskSelection()
        {
            var zones = this.ldКонфигурация.GetLogicalChildCollection<DeskZone>();
            for (int i = 0; i < zones.Count; i++)
                zones[i].IsSelected = false;

            var contexts = this.ldКонфигурация.GetLogicalChildCollection<DeskContext>();
            for (int i = 0; i < contexts.Count; i++)
                contexts[i].IsSelected = false;

            var dircontext = this.ldКонфигурация.GetLogicalChildCollection<DeskDirectionContext>();
            for (int i = 0; i < dircontext.Count; i++)
                dircontext[i].IsSelected = false;

            var directions = this.ldКонфигурация.GetLogicalChildCollection<DeskDirection>();
            for (int i = 0; i < directions.Count; i++)
                directions[i].IsSelected = false;

            var chaptcont = this.ldКонфигурация.GetLogicalChildCollection<DeskChapterContext>();
            for (int i = 0; i < chaptcont.Count; i++)
                chaptcont[i].IsSelected = false;
                
            var chapters = this.ldКонфигурация.GetLogicalChildCollection<DeskChapter>();
            for (int i = 0; i < chapters.Count; i++)
                chapters[i].IsSelected = false;

            var controlgr = this.ldУправление.GetLogicalChildCollection<DeskControlGroup>();
            for (int i = 0; i < controlgr.Count; i++)
                controlgr[i].IsSelected = false;

            var controlgrcont = this.ldУправление.GetLogicalChildCollection<DeskControlGroupContext>();
            for (int i = 0; i < controlgrcont.Count; i++)
                controlgrcont[i].IsSelected = false;

            var IDs = this.ldУправление.GetLogicalChildCollection<DeskID>();
            for (int i = 0; i < IDs.Count; i++)
                IDs[i].IsSelected = false;

            var IDcont = this.ldУправление.GetLogicalChildCollection<DeskIDContext>();
            for (int i = 0; i < IDcont.Count; i++)
                IDcont[i].IsSelected = false;
        }

        /// <summary>
        /// Shows the editor for a desk-level object in the properties pane. The object is passed by
        /// ref straight into the editor constructor, so the editor works on the caller's variable
        /// rather than on a lookup.
        /// </summary>
        public void ItemToPropertyWindow(ref Идентификатор идентификатор, bool clear_focus = true)
        {
            // A fresh TreeViewItem never matches the tree selection, so the tree is deselected as
            // well.
            ClearSelection(clear_focus, new TreeViewItem());
            СвойстваИДЕНТИФИКАТОРА свойствИдентификатора =
                new СвойстваИДЕНТИФИКАТОРА(ref идентификатор);
            AddToPropertyWindowContext(свойствИдентификатора);
        }

        public void ItemToPropertyWindow(ref ГруппаУправления группаУправления, bool clear_focus = true)
        {
            ClearSelection(clear_focus, new TreeViewItem());
            СвойстваГРУППАУПРАВЛЕНИЯ свойствГруппыУправления =
                new СвойстваГРУППАУПРАВЛЕНИЯ(ref группаУправления);
            AddToPropertyWindowContext(свойствГруппыУправления);
        }

        public void ItemToPropertyWindow(ref ЗонаКонтроля зонаКонтроля, bool clear_focus = true)
        {
            ClearSelection(clear_focus, new TreeViewItem());
            СвойстваЗОНА свойствЗоныКонтроля =
                new СвойстваЗОНА(ref зонаКонтроля);
            AddToPropertyWindowContext(свойствЗоныКонтроля);
        }

        public void ItemToPropertyWindow(ref Раздел раздел, bool clear_focus = true)
        {
            ClearSelection(clear_focus, new TreeViewItem());
            СвойстваРАЗДЕЛ свойствРаздела =
                new СвойстваРАЗДЕЛ(ref раздел);
            AddToPropertyWindowContext(свойствРаздела);
        }

        public void ItemToPropertyWindow(ref Направление направление, bool clear_focus = true)
        {
            ClearSelection(clear_focus, new TreeViewItem());
            СвойстваНАПРАВЛЕНИЕ свойстваНаправления =
                new СвойстваНАПРАВЛЕНИЕ(ref направление);

            AddToPropertyWindowContext(свойстваНаправления);
        }

        /// <summary>
        /// Picks the property editor for a tree object by its runtime type. A null object only
        /// clears the pane. Any exception raised while an editor is built is reported on the status
        /// line, and the pane is left with whatever was added before the failure.
        /// </summary>
        public void ItemToPropertyWindow(BaseTreeViewItemClass cont, bool clear_focus = true)
        {
            try
            {
                ClearSelection(clear_focus, cont);
                if (cont == null) return;

                // Valve contexts show the editor of the device context stored in their Tag; a
                // valve context without one leaves the pane empty.
                if (cont is BaseValveContextClass valveCont)
                {
                    if (valveCont.Tag is BaseDevContextClass devCont)
                        cont = devCont;
                    else
                        return;
                }


                if (cont is Шлейф шл)
                {
                    СвойстваШС свойствШС =
                        new СвойстваШС(ref шл);
                    AddToPropertyWindowContext(свойствШС);
                }
                else
                if (cont is Реле рл)
                {
                    СвойстваРЕЛЕ свойствРЕЛЕ =
                        new СвойстваРЕЛЕ(ref рл);
                    AddToPropertyWindowContext(свойствРЕЛЕ);
                }
                else
                if (cont is Клапан кл)
                {
                    СвойстваКЛАПАН свойствКЛАПАН =
                        new СвойстваКЛАПАН(ref кл);
                    AddToPropertyWindowContext(свойствКЛАПАН);
                }

                // A separate if-chain starts here, so an object handled above is tested again
                // against the types below, down to the BaseDevClass case.
                if (cont is Ключ ключ)
                {
                    СвойстваКЛЮЧ свойствКЛЮЧ =
                        new СвойстваКЛЮЧ(ref ключ);
                    AddToPropertyWindowContext(свойствКЛЮЧ);
                }
                else
                if (cont is Тампер тампер)
                {
                    СвойстваТАМПЕР_ВТС свойствТАМПЕР_ВТС =
                        new СвойстваТАМПЕР_ВТС(ref тампер);
                    AddToPropertyWindowContext(свойствТАМПЕР_ВТС);
                }
                else
                if (cont is ВТС втс)
                {
                    СвойстваТАМПЕР_ВТС свойствВТС =
                        new СвойстваТАМПЕР_ВТС(ref втс);
                    AddToPropertyWindowContext(свойствВТС);
                }
                else
                if (cont is АдреснаяЛиния линия)
                {
                    СвойстваАЛ свойстваАЛ =
                        new СвойстваАЛ(ref линия);
                    AddToPropertyWindowContext(свойстваАЛ);
                }
                else
                if (cont is ПусковаяЦепь пцу)
                {
                    СвойстваПЦ свойстваПЦ =
                        new СвойстваПЦ(ref пцу);
                    AddToPropertyWindowContext(свойстваПЦ);
                } 
                else
                if (cont is АдресныйИзвещатель аи)
                {
                    // This is the only editor built with an extra argument, true.
                    СвойстваАИ свойствАИ =
                        new СвойстваАИ(ref аи, true);
                    AddToPropertyWindowContext(свойствАИ);
                }
                else
                if (cont is Питание pow)
                {
                    СвойстваУзлыПитания свойстваУзлыПитания =
                        new СвойстваУзлыПитания(ref pow);
                    AddToPropertyWindowContext(свойстваУзлыПитания);
                } 
                else 
                if (cont is Вход220В ch220)
                {
                    СвойстваУзлыПитания свойстваУзлыПитания =
                        new СвойстваУзлыПитания(ref ch220);
                    AddToPropertyWindowContext(свойстваУзлыПитания);
                } 
                else
                if (cont is Выход12В ch12)
                {
                    СвойстваУзлыПитания свойстваУзлыПитания =
                        new СвойстваУзлыПитания(ref ch12);
                    AddToPropertyWindowContext(свойстваУзлыПитания);
                }                 
                else
                if (cont is ВходАКБ chakb)
                {
                    СвойстваУзлыПитания свойстваУзлыПитания =
                        new СвойстваУзлыПитания(ref chakb);
                    AddToPropertyWindowContext(свойстваУзлыПитания);
                }
                else
                if (cont is БлокДымоудаления бду)
                {
                    СвойстваБДУ свойтсвБДУ =
                        new СвойстваБДУ(ref бду);
                    AddToPropertyWindowContext(свойтсвБДУ);
                }
                else
                if (cont is Конфигурация конфигурация)
                {
                    СвойстваКОНФИГУРАЦИЯ свойтсвКОНФИГУРАЦИЯ =
                        new СвойстваКОНФИГУРАЦИЯ(ref конфигурация);
                    AddToPropertyWindowContext(свойтсвКОНФИГУРАЦИЯ);
                }
                else
                if (cont is ПриборПриемноКонтрольный ппк)
                {
                    СвойстваППК свойтсвППК =
                        new СвойстваППК(ref ппк);
                    AddToPropertyWindowContext(свойтсвППК);
                }
                else
                if (cont is BaseDevClass dev)
                {
                    СвойстваБлока СвойтсвБлока =
                        new СвойстваБлока(ref dev);
                    AddToPropertyWindowContext(СвойтсвБлока);
                }
            }
            catch (Exception ex)
            {
                UIHelpers.ReportStatus(ex.Message, -1, -1);
                return;
            }

        }

        /// <summary>
        /// Appends to the properties pane and brings it forward. Callers clear the pane first, so
        /// normally it holds one editor.
        /// </summary>
        private void AddToPropertyWindowContext(UIElement obj)
        {
            ОкноСвойств.Children.Add(obj);
            mainProperties.Show();
        }

        private void MainTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Focus is left alone, and the new item itself is passed down, so ClearTreeSelection
            // keeps it selected. A value that is not a BaseTreeViewItemClass becomes null and only
            // clears the pane.
            ItemToPropertyWindow(e.NewValue as BaseTreeViewItemClass, false);
        }
        
        private void MenuSetLightTheme_Click(object sender, RoutedEventArgs e)
        {
            App.ThemeChange("Light");
        }

        private void MenuSetDarkTheme_Click(object sender, RoutedEventArgs e)
        {
            App.ThemeChange("Dark");
        }
 
        /// <summary>
        /// Empties the five desk fields that hold zones, directions, chapters, control groups and
        /// identifiers. The tree and the history are not touched.
        /// </summary>
        private void ClearDesk()
        {
            ldКонфигурация.dfЗоныКонтроля.Clear();
            ldКонфигурация.dfНаправления.Clear();
            ldКонфигурация.dfРазделы.Clear();
            ldУправление.dfГруппыУправления.Clear();
            ldУправление.dfИдентификаторы.Clear();
        }

        /// <summary>
        /// Tears down the whole visible configuration: desk selection flags, desk contents, the
        /// properties pane and the tree. UploadForm performs the same four steps inline.
        /// </summary>
        private void CleadAllConfigForms()
        {
            this.ClearDeskSelection();
            this.ClearDesk();
            this.ОкноСвойств.Children.Clear();
            this.mainTreeView.Items.Clear();
        }

        private void BtnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Создание нового объекта только на панели - без дерева

            if (!CheckUnsavedChangesWorkflow()) return;

            // The dialog fills this object through the ref argument; nothing in the window changes
            // unless the user confirms it.
            Конфигурация config = new Конфигурация();
            CreateConfig createWindow = new CreateConfig(ref config, this);
            if (createWindow.ShowDialog().Value) //Только если пользователь нажал Create на диалоге
            {
                // The old UI is cleared only after confirmation, so cancelling the dialog leaves
                // the current configuration intact.
                CleadAllConfigForms();

                // Each new configuration starts with one control panel already under it, and the
                // blocks chosen in the dialog are attached to that panel.
                ПриборПриемноКонтрольный ppc = new ПриборПриемноКонтрольный(config);
                ppc.IsExpanded = true;

                // ВАЖНО: Подключаем только через класс, так как выделения блоков не синхронизируются
                UIHelpers.AddBlocksToTree(createWindow, ppc);

                mainConfig = config;
                // Assigning CommentText to itself runs its property setter again with the current
                // value.
                config.CommentText = config.CommentText;
                config.Items.Add(ppc);
                config.IsExpanded = true;

                mainTreeView.Items.Add(config);

                // Resetting and then marking as saved means undo cannot reach the previous
                // configuration and the new one counts as unmodified, so no save prompt appears
                // until it is edited.
                ConfigHistoryManager.ResetHistory();
                ConfigHistoryManager.MarkAsSaved();
                UpdateRibbonButtonsEnabling();
                UpdateMainWindowCaption();

            }
            else
            {
                UpdateRibbonButtonsEnabling();
            }
        }

        /// <summary>
        /// Runs method on the thread that owns m_MonitorWindow, invoking synchronously when called
        /// from another thread. It depends on Window_Loaded having created m_MonitorWindow.
        /// </summary>
        public void ThreadSafe(MethodInvoker method)
        {
            if (m_MonitorWindow.InvokeRequired)
                m_MonitorWindow.Invoke(method);
            else
                method();
        }

        /// <summary>
        /// status reflects device connection. Log reading, clock sync and download need only a
        /// device; upload also needs a configuration with at least one item. For example, a
        /// connected device with an empty configuration enables download but not upload.
        /// </summary>
        private void UpdateDeviceAccessForm(bool status)
        {
            eventLogger.btLogFromDevice.IsEnabled = btnUsbSyncTime.IsEnabled = btnUsbDownload.IsEnabled = status;
            btnUsbUpload.IsEnabled = (status && (mainConfig != null) && (mainConfig.Items.Count != 0));
        }

        DeviceSelector deviceSelector;
        /// <summary>
        /// Called by the monitor with the number of connected devices. Zero disables device access;
        /// one or more enables it. With several devices the monitor is asked to select one.
        /// </summary>
        private void MainForm_OnUsbHidConnected(int CountOfConnectedDevices)
        {
            bool Connected = false;
            // An open device selector gets the refreshed device list before the status is
            // reported.
            if (deviceSelector != null)
                deviceSelector.UsbHidListUpdate(m_MonitorWindow.m_sDevicesList);

            if (CountOfConnectedDevices == 0)
                ThreadSafe(delegate { UIHelpers.ReportStatus("Устройство не подключено.", -1, -1); });
            else if (CountOfConnectedDevices == 1)
            {
                ThreadSafe(delegate { UIHelpers.ReportStatus("Устройство подключено.", -1, -1); });
                Connected = true;
            }
            else
            {
                ThreadSafe(delegate { UIHelpers.ReportStatus("Подключено несколько устройств.", -1, -1); });
                m_MonitorWindow.SelectDevice(false, -1);
                Connected = true;
            }

            ThreadSafe(delegate { UpdateDeviceAccessForm(Connected); });
        }

        private void MainForm_OnUsbHidDisConnected(int CountOfConnectedDevices, bool discActive)
        {
            // No device left, or a disconnect that discActive marks as the active device, always
            // disables access, even if other devices are still connected.
            if ((CountOfConnectedDevices == 0) | discActive)
            {
                // This branch returns early, so the shared update at the end runs only while
                // devices remain and the lost one was not the active device.
                ThreadSafe(delegate { UIHelpers.ReportStatus("Устройство не подключено.", -1, -1); });
                ThreadSafe(delegate { UpdateDeviceAccessForm(false); });
                return;
            }
            else if (CountOfConnectedDevices == 1)
                ThreadSafe(delegate { UIHelpers.ReportStatus("Устройство подключено.", -1, -1); });
            else
            {
                ThreadSafe(delegate { UIHelpers.ReportStatus("Подключено несколько устройств.", -1, -1); });
                m_MonitorWindow.SelectDevice(false, -1);
            }

            ThreadSafe(delegate 
            {  
                // The early return above means discActive is always false here, so device access
                // is enabled.
                UpdateDeviceAccessForm(!discActive);
            });
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached before the first scan, so connect events raised by
            // FindHidDevices reach them.
            m_MonitorWindow = new USBHIDWindow();
            m_MonitorWindow.OnUsbHidConnected += MainForm_OnUsbHidConnected;
            m_MonitorWindow.OnUsbHidDisConnected += MainForm_OnUsbHidDisConnected;
            m_MonitorWindow.FindHidDevices();

            mainInfo.Hide();
            eventLoggerPane.Hide();
            historyPane.Hide();

            // Starts with an empty configuration so mainConfig is never null; with no items, most
            // ribbon commands stay disabled.
            mainConfig = new Конфигурация();

            mainTreeView.Items.Add(mainConfig);
            UpdateRibbonButtonsEnabling();
            UpdateMainWindowCaption();
            RestoreRecentList();
        }

        private void BtnЗоныКонтроля_Click(object sender, RoutedEventArgs e)
        {
            // Adds a new zone to the configuration desk and brings that desk forward.
            DeskZone zone = new DeskZone();
            ldКонфигурация.dfЗоныКонтроля.AddUIElement(zone);            
            mainDesk.IsSelected = true;
            mainDesk.Show();
            
            // Регистрация в History
            var visualState = ConfigHistoryManager.BackupVisualPosition(zone);
            // The icon is read only when the resource exists and is an Image; otherwise the
            // history entry gets no icon.
            var rootImage = Application.Current.Resources.Contains("m_imgZone_16x16") ? (Application.Current.Resources["m_imgZone_16x16"] as Image)?.Source : null;
            // The visual state is captured after the element is placed on the desk, so the history
            // entry records where it landed. The callback brings the desk forward again when the
            // entry is replayed.
            ConfigHistoryManager.RegisterRootElementCommand(visualState, "добавления зоны контроля на панель", rootImage, () => 
            {
                mainDesk.IsSelected = true; mainDesk.Show();
            });
        }

        private void btnНаправления_Click(object sender, RoutedEventArgs e)
        {
            DeskDirection direction = new DeskDirection();
            ldКонфигурация.dfНаправления.AddUIElement(direction);            
            mainDesk.IsSelected = true;
            mainDesk.Show();            

            // Регистрация в History
            var visualState = ConfigHistoryManager.BackupVisualPosition(direction);
            // The icon comes from the element's own object, and is null when that object is
            // missing.
            ConfigHistoryManager.RegisterRootElementCommand(visualState, "добавления направления на панель", direction.направление?.IconImage, () => 
            {
                mainDesk.IsSelected = true; mainDesk.Show();
            });
        }

        private void btnРаздел_Click(object sender, RoutedEventArgs e)
        {
            DeskChapter chapter = new DeskChapter();
            ldКонфигурация.dfРазделы.AddUIElement(chapter);
            mainDesk.IsSelected = true;
            mainDesk.Show();

            // Регистрация в History
            var visualState = ConfigHistoryManager.BackupVisualPosition(chapter);
            ConfigHistoryManager.RegisterRootElementCommand(visualState, "добавления раздела на панель", chapter.раздел?.IconImage, () => 
            {
                mainDesk.IsSelected = true; mainDesk.Show();
            });
        }

        private void btnГруппаУправления_Click(object sender, RoutedEventArgs e)
        {
            // Control groups and identifiers belong to the second desk, which is why these two
            // handlers show additionalDesk instead of mainDesk.
            DeskControlGroup controlGroup = new DeskControlGroup();
            ldУправление.dfГруппыУправления.AddUIElement(controlGroup);
            additionalDesk.IsSelected = true;
            additionalDesk.Show();            

            // Регистрация в History
            var visualState = ConfigHistoryManager.BackupVisualPosition(controlGroup);
            ConfigHistoryManager.RegisterRootElementCommand(visualState, "добавления группы управления на панель", controlGroup.группаУправления?.IconImage, () => 
            {
                additionalDesk.IsSelected = true; additionalDesk.Show();
            });
        }

        private void btnИдентификатор_Click(object sender, RoutedEventArgs e)
        {
            DeskID id = new DeskID();
            ldУправление.dfИдентификаторы.AddUIElement(id);
            additionalDesk.IsSelected = true;
            additionalDesk.Show();

            // Регистрация в History
            var visualState = ConfigHistoryManager.BackupVisualPosition(id);
            ConfigHistoryManager.RegisterRootElementCommand(visualState, "добавления идентификатора на панель", id.идентификатор?.IconImage, () => 
            {
                additionalDesk.IsSelected = true; additionalDesk.Show();
            });
        }

        private void RamiExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void mainTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Right-clicking a tree item selects it first, so the context menu and the properties
            // pane refer to the same object.
            if (e.Source is BaseTreeViewItemClass bt)
            {
                bt.IsSelected = true;
            }
        }

        private void btnAddБлоки_Click(object sender, RoutedEventArgs e)
        {
            // After blocks are added, the button states are recomputed, because the device count
            // affects whether more blocks may be added.
            UIHelpers.AddBlocks(null);
            UpdateRibbonButtonsEnabling();
            mainTree.IsSelected = true;
            mainTree.Show();
        }

        /// <summary>
        /// Recomputes every ribbon button from mainConfig and the history state. It must run after
        /// any change to the configuration's items or to the modified flag.
        /// </summary>
        public void UpdateRibbonButtonsEnabling()
        {
            //Проверяем, разрешено ли добавлять ППК
            btnAddППК.IsEnabled = mainConfig.Items.Count < 1; //Не больше 1 - ограничение на уровне прошивки

            // en becomes true when at least one control panel exists and the whole configuration
            // holds at most 64 BaseDevClass objects. The count is taken over mainConfig, not per
            // panel, so every iteration performs the same test.
            var lppk = UIHelpers.EnumTvObjects<ПриборПриемноКонтрольный>(mainConfig);
            bool en = false;
            for (int i = 0; i < lppk.Count; i++)
            {
                if (UIHelpers.EnumTvObjects<BaseDevClass>(mainConfig).Count() <= 64)
                {
                    en = true;
                    break;
                }
            }
            //Проверяем, разрешено ли добавлять блоки
            btnAddБлоки.IsEnabled = mainConfig.Items.Count > 0 & en;

            //Проверяем, разрешено ли сохранять конфигурацию
            bool isModified = ConfigHistoryManager.IsModified;
            // Save is enabled only while there are unsaved changes; Save As below depends only on
            // the configuration having items.
            if (btnSave != null) btnSave.IsEnabled = isModified;
            if (ramiSave != null) ramiSave.IsEnabled = isModified;
            //Проверяем, разрешено ли добавлять зоны контроля
            btnConfigTest.IsEnabled = btnSerialize.IsEnabled =
            btnSaveAs.IsEnabled = ramiSaveAs.IsEnabled =
            btnИдентификатор.IsEnabled = btnГруппаУправления.IsEnabled =
            btnРаздел.IsEnabled = btnНаправления.IsEnabled = btnЗоныКонтроля.IsEnabled = mainConfig.Items.Count != 0;

            // The download button's current state is used as the connection flag, so the upload
            // button is recomputed against the new configuration without querying the device.
            UpdateDeviceAccessForm(btnUsbDownload.IsEnabled);

        }

        private void btnAddППК_Click(object sender, RoutedEventArgs e)
        {
            // With no configuration items, the create dialog runs instead of adding a bare control
            // panel.
            if (mainConfig.Items.Count == 0)
            {
                BtnCreate_Click(sender, e);
                return;
            }
            ПриборПриемноКонтрольный ppc = new ПриборПриемноКонтрольный(mainConfig);
            mainConfig.Items.Add(ppc);
            UpdateRibbonButtonsEnabling();
            mainTree.IsSelected = true;
        }

        private void combNodesTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void combNodesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ItemToPropertyWindow(e.NewValue as BaseTreeViewItemClass, false);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when the configuration is empty or unchanged.
            if ((mainConfig == null) || (mainConfig.Items.Count <= 0))
                return;

            // Если конфигурция не была изменена -  не предлагааем сохранять
            if (!ConfigHistoryManager.IsModified) return;

            mainConfig.Save(false);
        }

        /// <summary>
        /// Builds the caption from the file name, or the new-configuration text when there is none,
        /// with "* " in front while modified. It also makes mainConfig the DataContext. Each call
        /// with a file name moves that file to the front of the recent list, which rewrites the
        /// settings file.
        /// </summary>
        public void UpdateMainWindowCaption()
        {
            string caption = "Новая конфигурация";
            if (mainConfig.FileName != null)
            {
                caption = Path.GetFileNameWithoutExtension(mainConfig.FileName);
                RecentFileAdd(mainConfig.FileName);
            }

            if (ConfigHistoryManager.IsModified) caption = "* " + caption; // Звездочка для модифицированного проекта
            
            Title = caption + " - ПО \"WELVOVIO- ЛЕОН2.0 Конструктор\"";
            DataContext = mainConfig;
            mainTree.Show();
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Save As is followed by a caption refresh, which also records the chosen file in the
            // recent list.
            mainConfig.Save(true);
            UpdateMainWindowCaption();
        }

        /// <summary>
        /// Moves the desk elements the loader collected into a desk field, then empties the
        /// loader's list so the next load starts clean. Each entry is cast to UIElement, so an
        /// entry of another type throws here.
        /// </summary>
        void UploadDesk(DeskFiled dfto, List<object> wpfrom)
        {
            for (int i = 0; i < wpfrom.Count; i++)
                dfto.AddUIElement((UIElement)wpfrom[i]);

            wpfrom.Clear();
        }

        /// <summary>
        /// Replaces the displayed configuration with cfg. The old UI is torn down first, then cfg
        /// is installed in the tree and the loader's desk elements are moved onto the desks.
        /// ClearSelection drops the selection flags the loaded items carry, and the root is
        /// selected. Setting FileName before the history reset and caption update makes the title
        /// and recent list show the new file, with the configuration marked unmodified.
        /// </summary>
        void UploadForm(Конфигурация cfg, string FileName)
        {
            this.ClearDeskSelection();
            this.ClearDesk();
            this.ОкноСвойств.Children.Clear();
            this.mainTreeView.Items.Clear();

            mainConfig = cfg;
            cfg.CommentText = cfg.CommentText;
            cfg.IsExpanded = true;
            mainTreeView.Items.Add(cfg);

            // The loader's lists are static and filled by the last OpenFile call, so this must
            // follow the OpenFile call that produced cfg.
            UploadDesk(ldКонфигурация.dfЗоныКонтроля, LoadCfg.wpZones);
            UploadDesk(ldКонфигурация.dfНаправления, LoadCfg.wpDirections);
            UploadDesk(ldКонфигурация.dfРазделы, LoadCfg.wpChapters);

            UploadDesk(ldУправление.dfГруппыУправления, LoadCfg.wpControlGroups);
            UploadDesk(ldУправление.dfИдентификаторы, LoadCfg.wpIDs);

            ClearSelection();
            mainConfig.IsSelected = true;

            mainTree.Show();
            mainConfig.FileName = FileName;
            ConfigHistoryManager.ResetHistory();
            ConfigHistoryManager.MarkAsSaved();
            UpdateRibbonButtonsEnabling();
            UpdateMainWindowCaption();
        }
                
        /// <summary>
        /// Loads and displays a file. When OpenFile throws, UploadForm is not reached and the
        /// current configuration stays on screen; the error is reported with the line the loader
        /// had reached. CloseFile runs whether loading succeeded or not.
        /// </summary>
        private void LoadFile(string FileName)
        {
            try
            {
                Конфигурация cfg = LoadCfg.OpenFile(FileName);

                UploadForm(cfg, FileName);

                ThreadSafe(delegate
                {
                    UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяФайлКонфигурацииЗагружен"], -1, -1);
                });
            }
            catch (Exception ex)
            {
                ThreadSafe(delegate
                {
                    UIHelpers.ReportStatus(String.Format("Строка: {0}, - ", LoadCfg.CurrentLine) + ex.Message, -1, -1);
                });
            }
            finally
            {
                LoadCfg.CloseFile();
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckUnsavedChangesWorkflow()) return;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filters are file type descriptions from resources plus an all-files entry.
            // FilterIndex is 1-based, so .vrsk is preselected.
            openFileDialog.Filter = Application.Current.Resources["m_textVRSKComment"] + " (*.vrsk)|*.vrsk|" + Application.Current.Resources["m_textTORROROComment"] + " (*.torroro)|*.torroro|" + "All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == true)
            {
                LoadFile(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Serializes the configuration into leoncfg.bin in the current directory, overwriting any
        /// existing file. The file holds the header structure (the payload's CRC16 and length)
        /// followed by the payload bytes. An empty or null buffer writes nothing and reports
        /// nothing.
        /// </summary>
        private void btnSerialize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var buf = mainConfig.SerializeConfiguration();

                if ((buf != null) && (buf.Length > 0))
                {
                    using (BinaryWriter writer = new BinaryWriter(File.Open("leoncfg.bin", FileMode.Create, FileAccess.Write)))
                    {
                        writer.Write(FileHelper.StructureToByteArray(new UsbCfgHeader(FileHelper.CaclCRC16(buf), buf.Length)));
                        writer.Write(buf, 0, buf.Length);
                    }

                    // Текущий каталог программы
                    string path = Directory.GetCurrentDirectory();
                    ThreadSafe(delegate
                    { UIHelpers.ReportStatus(String.Format("Файл конфигурации выгружен: \"{0}\".", Path.Combine(path, "leoncfg.bin")),
                    -1, -1);});
                }
            }
            catch (Exception ex)
            {
                // Errors are reported with the loader's position, as in the other serialization
                // handlers.
                ThreadSafe(delegate
                { UIHelpers.ReportStatus(String.Format("Позиция в данных: {0}, - ", LoadCfg.CurrentLine.ToString()) + ex.Message,
                -1, -1); });
            }
        }

        private void btnTest2_Click(object sender, RoutedEventArgs e)
        {
            //ТЕСТ УМНОЙ ПЕРЕДАЧИ 64 БИТ
            BitField64 bf64 = new BitField64();
            bf64.Pack(17, 8);
            bf64.Pack(34, 8);
            bf64.Pack(51, 8);
            bf64.Pack(68, 8);

            var r1 = bf64.Unpack(8);
            var r2 = bf64.Unpack(8);
            var r3 = bf64.Unpack(8);
            var r4 = bf64.Unpack(8);
        }

        /// <summary>
        /// Sends the current local time to the device and reads the device clock back. Success
        /// requires the returned time to match the sent one exactly, down to the tick.
        /// </summary>
        private void btnUsbSyncTime_Click(object sender, RoutedEventArgs e)
        {
            bool operation_status = true;

            // Flushing first discards queued input reports, so GetRequest reads the reply to this
            // request and not a stale one.
            Hid.HidD_FlushQueue(m_MonitorWindow.USBHandle);

            DateTime sentTime = DateTime.Now;


            if (USBCommands.SetRequest(m_MonitorWindow.USBHandle, sentTime))
            {
                DateTime deviceTime = USBCommands.GetRequest(m_MonitorWindow.USBHandle);
                operation_status = (sentTime.Ticks == deviceTime.Ticks);
            }
            else
                operation_status = false;

            if (operation_status)
                UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяЧасыСинхронизированы"],
                    -1, -1);
            else
                UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяЧасыНеСинхронизированы"],
                    -1, -1);
        }

        /// <summary>
        /// Uploads the configuration in four stages: send the header, write the padded data to
        /// device RAM in pages, read it all back and compare byte by byte, then command the device
        /// to store it and wait for its acknowledgement. Any failed stage makes every later stage
        /// skip, and one failure message is shown at the end.
        /// </summary>
        private void btnUsbUpload_Click(object sender, RoutedEventArgs e)
        {
            bool operation_status = true;
            byte[] buf = mainConfig.SerializeConfiguration();
            if (buf.Length == 0) return;

            // The header announces the CRC16 and the unpadded length. Both are computed here,
            // before the buffer is padded.
            if (USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.UCH_CFG, Marshal.SizeOf(typeof(UsbCfgHeader))))
            {
                if (!USBCommands.WriteData(m_MonitorWindow.USBHandle, 
                    FileHelper.StructureToByteArray(new UsbCfgHeader(FileHelper.CaclCRC16(buf), buf.Length)), 0))
                    operation_status = false;
            }
            else
                operation_status = false;

            // Pads with zeros to the next multiple of 512, always adding at least one byte. For
            // example 1000 | 511 = 1023, plus one gives 1024; a 1024-byte buffer becomes 1535 + 1
            // = 1536.
            Array.Resize(ref buf, ((buf.Length | 511) + 1));
            if ((operation_status) && USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.UCH_RAM, buf.Length))
            {
                //Обмен данными
                int Offset = 0;
                while ((Offset < buf.Length) & operation_status)
                {
                   if (!USBCommands.WriteData(m_MonitorWindow.USBHandle, buf, Offset))
                     {
                        operation_status = false;
                        break;
                     }
                    Offset = Offset + USBCommands.PAGE_OUT_SIZE;
                }

                // The read-back buffer has the padded length, so the comparison below also checks
                // the zero padding.
                byte[] fbuf = new byte[buf.Length];
                Offset = 0;
                while ((Offset < buf.Length) & operation_status)
                {
                    if (!USBCommands.ReadData(m_MonitorWindow.USBHandle, fbuf, Offset))
                    {
                        operation_status = false;
                        break;
                    }
                    Offset = Offset + USBCommands.PAGE_IN_SIZE;
                }

                for (int i = 0; i < buf.Length; i++)
                {
                    if (buf[i] != fbuf[i])
                    {
                        operation_status = false;
                        break;
                    }
                }

                //Запись конфигурации в память идентификационного модуля (IIC).
                if (operation_status && USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.UCH_CFG_W, Marshal.SizeOf(typeof(UsbCfgHeader))))
                {
                    if (USBCommands.WriteData(m_MonitorWindow.USBHandle, new byte[0], 0))
                    {
                        byte[] rdp = USBCommands.WaitInterfaceData(m_MonitorWindow.USBHandle);
                        if (rdp != null)
                        {
                            var ctr = rdp.ToStructure<VtsCtr>(0);
                            if (ctr.CMD != UchCmds.W_CFG) // команда не выполнилась 
                                operation_status = false;
                        }
                        else
                            operation_status = false;
                    }
                    else
                        operation_status = false;
                }
                else
                    operation_status = false;

                if (operation_status)
                    ThreadSafe(delegate 
                    { UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяКонфигурацияЗаписана"],
                        -1, -1); });
            }
            // Reached for failures in any stage, including a failed header request that skips the
            // RAM stage entirely.
            if (!operation_status)
                ThreadSafe(delegate 
                { UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяНеУдалосьЗаписать"],
                    -1, -1); });

        }

        /// <summary>
        /// Downloads the configuration. The header is read first and its length must be between 1
        /// and 262144 bytes. The padded data is then read from device RAM in pages, trimmed back to
        /// the header length, checked against the header CRC16, parsed and installed through
        /// UploadForm.
        /// </summary>
        private void btnUsbDownload_Click(object sender, RoutedEventArgs e)
        {
            bool operation_status = true;
            int fileSize = 0;
            int padSize = 0;

            Hid.HidD_FlushQueue(m_MonitorWindow.USBHandle);

            UsbCfgHeader hdr = new UsbCfgHeader();
            if (USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.UCH_CFG_R, Marshal.SizeOf(typeof(UsbCfgHeader))))
            {
                // Zeroing the CRC before reading means a failed header read leaves no leftover
                // value.
                hdr.wCRC16 = 0;
                byte[] rdpHdr = new byte[USBCommands.PAGE_IN_SIZE];
                if (!USBCommands.ReadData(m_MonitorWindow.USBHandle, rdpHdr, 0))
                    operation_status = false;
                else
                { //заголовок считан
                    hdr = FileHelper.ByteArrayToStructure<UsbCfgHeader>(rdpHdr);
                    // With a zero or oversized length, the range check below skips the data stage
                    // and the failure message is shown.
                    fileSize = (int)hdr.dwSize;
                }

                if ((fileSize == 0)||(fileSize > 262144))
                    operation_status = false;
            }
            else
                operation_status = false;

            if ((fileSize <= 262144) && (fileSize > 0))
            {
                // Same padding rule as upload: 262144 bytes becomes 262144 + 512 = 262656.
                padSize = (fileSize | 511) + 1;
                byte[] buf = new byte[padSize];

                if (operation_status && (padSize > 0) && USBCommands.SetRequest(m_MonitorWindow.USBHandle, UsbCmd.UCH_RAM_R, padSize))
                {
                    int Offset = 0;
                    while ((Offset < buf.Length)&(operation_status))
                    {
                        if (!USBCommands.ReadData(m_MonitorWindow.USBHandle, buf, Offset))
                        {
                            operation_status = false;
                            break;
                        }
                        Offset = Offset + USBCommands.PAGE_IN_SIZE;
                    }

                    try
                    {
                        // Trimming to the header length drops the padding, so the CRC covers
                        // exactly the bytes that were uploaded.
                        Array.Resize(ref buf, fileSize);

                        //проверяем crc
                        if (hdr.wCRC16 != FileHelper.CaclCRC16(buf))
                        {
                            operation_status = false;

                            ThreadSafe(delegate 
                            { UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяОшибкаКонтрСуммы"], 
                                -1, -1); });
                        }
                        else
                        {
                            Конфигурация cfg = LoadCfg.OpenFile(buf);
                                                        
                            // ВАЖНО !!! Обновляем визуальное дерево специально тут, а не в функции загрузке, т.к. в функции загрузки файла также грузятся другие объекты
                            UploadForm(cfg, mainConfig.FileName);
                        }
                    }
                    catch (Exception err)
                    {
                        ThreadSafe(delegate 
                        { UIHelpers.ReportStatus(String.Format("Позиция в данных: {0}, - ", LoadCfg.CurrentLine.ToString()) + err.Message,
                            -1, -1); });
                        // The parse error was already reported, so returning here avoids also
                        // showing the generic failure message.
                        operation_status = false;
                        return;
                    }

                    if (operation_status)
                        ThreadSafe(delegate 
                        { UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяКонфигурацияВыгружена"],
                            -1, -1); });
                }
            }
            else operation_status = false;

            if (!operation_status)
                ThreadSafe(delegate { UIHelpers.ReportStatus((string)Application.Current.Resources["m_имяНеУдалосьВыгрузить"],
                    -1, -1); });
        }

        /// <summary>
        /// Each pane button below toggles its pane: a visible pane is hidden, a hidden one is
        /// shown.
        /// </summary>
        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            if (!mainProperties.IsHidden)
            {
                mainProperties.Hide();
                return;
            }
            mainProperties.Show();
        }
        private void btnMainTree_Click(object sender, RoutedEventArgs e)
        {
            if (!mainTree.IsHidden)
            {
                mainTree.Hide();
                return;
            }
            mainTree.Show();
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            if (!mainDesk.IsHidden)
            {
                mainDesk.Hide();
                return;
            }
            mainDesk.Show();
        }

        private void btnControl_Click(object sender, RoutedEventArgs e)
        {
            if (!additionalDesk.IsHidden)
            {
                additionalDesk.Hide();
                return;
            }
            additionalDesk.Show();
        }

        private void btnOutput_Click(object sender, RoutedEventArgs e)
        {
            if (!mainInfo.IsHidden)
            {
                mainInfo.Hide();
                return;
            }
            mainInfo.Show();
        }

        private void btnShowEventLog_Click(object sender, RoutedEventArgs e)
        {
            if (!eventLoggerPane.IsHidden)
            {
                eventLoggerPane.Hide();
                return;
            }
            eventLoggerPane.Show();
        }

        private void btnShowHistoryLog_Click(object sender, RoutedEventArgs e)
        {
            // The history pane is the only one checked for null before toggling.
            if (historyPane == null) return;
            if (!historyPane.IsHidden)
            {
                historyPane.Hide();
                return;
            }
            historyPane.Show();
        }

        #region менюшки Ribbon
        /// <summary>
        /// The check runs the serializer, then parses the result again and clears the selection
        /// the parsed copy's desk items take while loading. The error and warning counters grow
        /// with every run and are never reset here.
        /// </summary>
        private void btnConfigTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The parsed copy is not installed in the window; mainConfig stays as it was, and
                // the run only adds to the counters and the status output.
                byte[] buf = mainConfig.SerializeConfiguration();
                if (buf != null)
                    LoadCfg.OpenFile(buf);
            }
            catch (Exception err)
            {
                ThreadSafe(delegate
                {
                    UIHelpers.ReportStatus(String.Format("Позиция в данных: {0}, - ", LoadCfg.CurrentLine.ToString()) + err.Message,
                        -1, -1);
                });
                // A parse exception counts as one more error alongside the errors the serializer
                // counted.
                Constructor.UI.SaveCfg.err_counts++;
            }
            ClearSelection();

            ThreadSafe(delegate
            {
                UIHelpers.ReportStatus(String.Format("Проверка закончена. Ошибок: {0}, предупреждений: {1}",
                    Constructor.UI.SaveCfg.err_counts, Constructor.UI.SaveCfg.warn_counts),
                    -1, -1);
            });
        }
        #endregion

        private void MenuItem_InfoClear(object sender, RoutedEventArgs e)
        {
            rtbInfo.Document.Blocks.Clear();
        }

        /// <summary>
        /// With no selection, the whole log is copied as plain text; otherwise RichTextBox.Copy
        /// copies just the selection.
        /// </summary>
        private void MenuItem_InfoCopy(object sender, RoutedEventArgs e)
        {
            if (rtbInfo.Selection.IsEmpty)
            {
                TextRange text = new TextRange(rtbInfo.Document.ContentStart, rtbInfo.Document.ContentEnd);
                Clipboard.SetText(text.Text);
            }
            else
                rtbInfo.Copy();
        }

        private void btnUsbUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The update form is modal and owned by this window, and it gets the monitor window so
            // it can use the connected device.
            var updateForm = new UIForms.UpdateForm(m_MonitorWindow)
            {
                Owner = this
            };
            updateForm.ShowDialog();
        }

        public void InitHistory()
        {
            ConfigHistoryManager.Initialize(btnUndo, btnRedo, historyLogger, this);
        }

        private void BtnUndo_Click(object sender, RoutedEventArgs e)
        {
            ConfigHistoryManager.Undo();
        }

        private void BtnRedo_Click(object sender, RoutedEventArgs e)
        {
            ConfigHistoryManager.Redo();
        }

        /// <summary>
        /// Returns true when the caller may go on to discard the current configuration. That
        /// happens when nothing changed, when the user chose Yes (save first) or when the user
        /// chose No. Closing or cancelling the dialog, or any other result, returns false. Create,
        /// open, the recent-file items and window closing all go through here.
        /// </summary>
        public bool CheckUnsavedChangesWorkflow()
        {
            if (!ConfigHistoryManager.IsModified) return true; // Нет изменений - продолжаем

            var отдельноеОкноСпросаСохранения = new ConfirmSaveWindow();
            отдельноеОкноСпросаСохранения.Owner = this;
            if (отдельноеОкноСпросаСохранения.ShowDialog() == true)
            {
                if (отдельноеОкноСпросаСохранения.Result == MessageBoxResult.Yes)
                {
                    // Saving runs through the normal save handler, so it is skipped when the
                    // configuration has no items.
                    btnSave_Click(this, new RoutedEventArgs());
                    return true; // После Save продолжаем
                }
                else if (отдельноеОкноСпросаСохранения.Result == MessageBoxResult.No)
                {
                    return true; // Выбор Нет - продолжаем без сохранения
                }
            }
            return false; // Отмена - продолжаем работу в программе

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!CheckUnsavedChangesWorkflow())
            {
                // Cancelling the close keeps the window open with the configuration unchanged.
                e.Cancel = true;
            }
        }
    }
}
