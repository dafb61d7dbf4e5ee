using Constructor.Desk;
using Constructor.DeskItems;
using Constructor.TreeItems;
using Constructor.UIForms;
using DockWExtension.Layout;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Constructor.UI
{
    public static class UIHelpers
    {
        /// <summary>
        /// Добавление блоков в контекстном меню прибора
        /// </summary>
        /// <param name="ппк"></param>
        public static void AddBlocks(ПриборПриемноКонтрольный ппк = null)
        {
            MainWindow mw = Application.Current.MainWindow as MainWindow;
            AddBlocks dialog = new AddBlocks(mw.mainConfig, mw, ппк);
            if (dialog.ShowDialog().Value)
            {
                if (dialog.ппк != null)
                {
                    dialog.ппк.IsExpanded = true;
                    mw.mainConfig.Focus();
                    AddBlocksToTree(dialog, dialog.ппк);
                }
            }
        }
        /// <summary>
        /// Возвращает имя текущего пользователя Windows максимально человекочитаемо.
        /// Приоритет: DisplayName из AD/локального реестра -> Windows username -> fallback.
        /// </summary>
        public static string GetUserIdentityRobust()
        {
            try
            {
                var up = UserPrincipal.Current;
                string displayName = up?.DisplayName;
                if (!string.IsNullOrWhiteSpace(displayName))
                    return displayName;
            }
            catch
            {
                // Нет доступа к AD или другие ошибки - продолжаем
            }

            // Пробуем получить имя пользователя разными способами
            string userName = Environment.UserName;
            if (!string.IsNullOrWhiteSpace(userName))
                return userName;

            // Альтернативный способ через WindowsIdentity
            try
            {
                var identity = WindowsIdentity.GetCurrent();
                if (identity != null && !string.IsNullOrWhiteSpace(identity.Name))
                {
                    var parts = identity.Name.Split('\\');
                    string name = (parts.Length > 1) ? parts[1] : parts[0];
                    if (!string.IsNullOrWhiteSpace(name))
                        return name;
                }
            }
            catch
            {
                // Игнорируем ошибки
            }

            // Дополнительный fallback - через переменные окружения
            try
            {
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (!string.IsNullOrWhiteSpace(userProfile))
                {
                    string folderName = Path.GetFileName(userProfile);
                    if (!string.IsNullOrWhiteSpace(folderName))
                        return folderName;
                }
            }
            catch
            {
                // Игнорируем ошибки
            }

            return "Пользователь Windows";
        }
        public static void AddBlocksToTree(object dialog, ПриборПриемноКонтрольный ппк)
        {
            var mainWnd = Application.Current.MainWindow as MainWindow;
            var addBlocksDialog = dialog as AddBlocks;

            // The last item is taken before any block is added, so it refers to the block that was
            // last before this call, or null when the device had no children.
            var lastChild = ппк.Items.Cast<object>().LastOrDefault() as BaseTreeViewItemClass;
            BaseAddFormsClass values;
            // Values come either from the AddBlocks dialog or from a CreateConfig form. Any other
            // type of dialog leads to a NullReferenceException here.
            if (addBlocksDialog == null) values = (dialog as CreateConfig).Values; 
            else values = addBlocksDialog.Values;
            var addedBlocks = new List<object>();

            // Every created block goes both into the tree and into addedBlocks, so that undo
            // removes exactly the items this call added.
            void addBlock(object block)
            {
                ппк.Items.Add(block);
                addedBlocks.Add(block);
            }
            // The loops run in a fixed order (loops, keys, control, relays, smoke removal,
            // firefighting, backup power, addressed line), and that order is the order of the new
            // children under the device. A count of zero or less adds nothing of that kind.
            for (var i = 0; i < values.бш; i++) addBlock(new БлокШлейфов(ппк));
            for (var i = 0; i < values.бк; i++) addBlock(new БлокКлючей(ппк));
            for (var i = 0; i < values.бу; i++) addBlock(new БлокУправления(ппк));
            for (var i = 0; i < values.бр; i++) addBlock(new БлокРеле(ппк));
            for (var i = 0; i < values.бду; i++) addBlock(new БлокДымоудаления(ппк));
            for (var i = 0; i < values.бпт; i++) addBlock(new БлокПожаротушения(ппк));
            for (var i = 0; i < values.рип; i++) addBlock(new БлокРезервированногоПитания(ппк));
            for (var i = 0; i < values.бал; i++) addBlock(new БлокАдреснойЛинии(ппк));

            // Если добавлены блоки, отслеживаем это действие
            if (addedBlocks.Count > 0)
            {
                // Добавляем все блоки в одно действие для корректной отмены
                if (addedBlocks.Count == 1)
                {
                    ConfigHistoryManager.PlaceCommand($"добавления блока в дерево оборудования",
                        () =>
                        {
                            // Отмена: удаляем блок
                            foreach (var item in addedBlocks)
                            {
                                ппк.Items.Remove(item);
                            }
                            mainWnd.UpdateRibbonButtonsEnabling();
                        },
                        () =>
                        {
                            // Повтор: добавляем блок обратно
                            foreach (var item in addedBlocks) { ппк.Items.Add(item); }
                            ппк.IsExpanded = true;
                            // Активируем вкладку "Состав оборудования" в MainWindow
                            mainWnd.mainTree.IsSelected = true;
                            mainWnd.mainTree.Show();
                            mainWnd.UpdateRibbonButtonsEnabling();
                        }, ппк?.IconImage);
                }
                else
                {
                    // Для множественных блоков группируем их
                    ConfigHistoryManager.PlaceCommand($"добавления блоков оборудования ({addedBlocks.Count} шт.)",
                        () =>
                        {
                            // Отмена: удаляем все блоки
                            foreach (var item in addedBlocks)
                            {
                                ппк.Items.Remove(item);
                            }
                            mainWnd.UpdateRibbonButtonsEnabling();
                        },
                        () =>
                        {
                            // Повтор: добавляем все блоки обратно
                            foreach (var item in addedBlocks)
                            {
                                ппк.Items.Add(item);
                            }
                            ппк.IsExpanded = true;
                            // Активируем вкладку "Состав оборудования" в MainWindow
                            mainWnd.mainTree.IsSelected = true;
                            mainWnd.mainTree.Show();
                            mainWnd.UpdateRibbonButtonsEnabling();
                        }, ппк?.IconImage);
                }
            }
            if (lastChild != null)
            {
                // Toggling IsExpanded twice leaves the previous last block in its original
                // expanded state, but makes the tree re-read its Items so the newly appended
                // blocks show under it. Removing one toggle would flip the visible state.
                lastChild.IsExpanded = !lastChild.IsExpanded; // чтобы обновить items
                lastChild.IsExpanded = !lastChild.IsExpanded; // чтобы обновить items
            }
        }
        /// <summary>
        /// Убираем символ \\n, он появляется после заимствования файла конфигурации
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveInvalidSlashes(string text)
        {
            return text.Replace("\\n", "\n");
        }
        /// <summary>
        /// Устанавливает комментарий для выбранного элемента
        /// </summary>
        /// <param name="control"></param>
        /// <param name="text"></param>
        public static void TrySetHelpText(DependencyObject control, string text)
        {
            TextBlock helpWindow = GetHelpWindow(control); 

            // Literal backslash-n sequences become real line breaks before markup parsing. A null
            // text is kept as null and nothing is shown.
            if (text != null) text = RemoveInvalidSlashes(text);
            
            try
            {
                if (helpWindow != null && text != null && text != "")
                {
                    if (text.Contains("[b]") && text.Contains("[/b]"))
                    {
                        var blocks = text.Split(new string[] { "[b]" }, StringSplitOptions.None);

                        // Setting Text clears the inlines, so runs left over from the previous
                        // help text do not pile up.
                        helpWindow.Text = "";

                        string last = "";
                        for (int i = 0; i < blocks.Length - 1; i++)
                        {
                            // Each pass searches the shortened remainder for the first [b] and
                            // [/b] pair and then cuts the text after [/b]. For example
                            // "a[b]x[/b]b[b]y[/b]c" gives "a", bold "x", then "b", bold "y", and
                            // finally "c". The number of passes is set by the count of [b]
                            // markers.
                            int open = text.IndexOf("[b]");
                            int close = text.IndexOf("[/b]");

                            string before = text.Substring(0, open);
                            string bold_text = text.Substring(open + 3, close - (open + 3));
                            last = text.Substring(close + 4);

                            helpWindow.Inlines.Add(new Run(before));
                            helpWindow.Inlines.Add(new Bold(new Run(bold_text)));
                            text = last;
                        }

                        helpWindow.Inlines.Add(new Run(last));
                    }
                    else helpWindow.Text = text;
                }
            }
            catch { }
        }
        /// <summary>
        /// Находит TextBlock с комментариями для контекстного меню выбранного объекта
        /// </summary>
        public static TextBlock GetHelpWindow(DependencyObject child)
        {
            // The search walks the visual parents, starting from the parent rather than the
            // control itself, and takes the first StackPanel whose name scope resolves
            // "ПолеКомментария". It returns null at the root of the visual tree.
            do
            {
                child = VisualTreeHelper.GetParent(child);
                if (child == null) return null;
                if (child is StackPanel)
                {
                    var tx = (TextBlock)(child as StackPanel).FindName("ПолеКомментария");
                    if (tx != null) return tx;
                }
            }
            while (true);
        }
        /// <summary>
        /// Возвращает список логических потомков указанного типа
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(this DependencyObject parent) where T : DependencyObject
        {
            var logicalCollection = new List<T>();
            GetLogicalChildCollection(parent, logicalCollection);
            return logicalCollection;
        }

        // Should be called in GetLogicalChildCollection<T>(DependencyObject parent);
        // another method needed to fix scoping issues
        // Is called by GetLogicalChildCollection<T>(DependencyObject parent)
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            // The logical tree is walked depth-first. A match is added before its own descendants,
            // and non-matching elements are still searched through. Children that are not
            // DependencyObjects, such as plain strings, are skipped.
            var children = LogicalTreeHelper.GetChildren(parent);

            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    var depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Удаляет идентификатор из списка
        /// </summary>
        /// <param name="didlist"></param>
        /// <param name="did"></param>
        public static void RemoveFromList(List<DeskID> didlist, DeskID did)
        {
            // List.Remove drops only the first occurrence per call, so it is repeated once for
            // each entry the list had, which removes every copy of did.
            for (var i = didlist.Count; i > 0; i--)
            {
                didlist.Remove(did);
            }
        }
        /// <summary>
        /// Находит идентификаторы по ключу ТМ
        /// </summary>
        public static List<DeskID> FindDeskIDListByTMKey(char[] TMKey)
        {
            var didlist = new List<DeskID>(); // список идентификаторов которым принадлежит ключ ТМ
            var alldidlist = (Application.Current.MainWindow as MainWindow).ldУправление.dfИдентификаторы.GetLogicalChildCollection<DeskID>(); // список всех идентификаторов
            // The key comparison is ordinal and ignores case. Two keys that differ only in letter
            // case count as the same.
            var tmkey = new string(TMKey);

            for (var i = 0; i < alldidlist.Count; i++)
            {
                var indexedtmkey = new string(alldidlist[i].идентификатор.КлючТМ);
                if (indexedtmkey.Equals(tmkey, StringComparison.OrdinalIgnoreCase))
                {
                    didlist.Add(alldidlist[i]);

                }
            }

            return didlist;
        }
        /// <summary>
        /// Находит идентификатор по ключу ТМ
        /// </summary>
        /// <param name="TMKey"></param>
        /// <returns></returns>
        public static DeskID FindDeskIDByTMKey(char[] TMKey, Идентификатор идентификатор)
        {
            var alldidlist = (Application.Current.MainWindow as MainWindow).ldУправление.dfИдентификаторы.GetLogicalChildCollection<DeskID>();

            var tmkey = new string(TMKey);
            for (var i = 0; i < alldidlist.Count; i++)
            {
                var indexedtmkey = new string(alldidlist[i].идентификатор.КлючТМ); 
                // The reference check skips the identifier being edited, so it does not find
                // itself as a duplicate of its own key.
                if (indexedtmkey.Equals(tmkey, StringComparison.OrdinalIgnoreCase) && идентификатор != alldidlist[i].идентификатор)
                {
                    return alldidlist[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Проверят возможность быть привязанным к охранной зоне контроля.
        /// Разрешает только активные БУ.
        /// Запрещает неактивные блоки и их компоненты.
        /// </summary>
        public static bool IsValidAlarmByZone(object obj)
        {
            // Of these three types, only a loop is also required to be Visible. Tampers and VTS
            // inputs pass on type and on having no ParentAccessor.
            if (obj is Шлейф шлейф && шлейф.Visibility == Visibility.Visible &&
                шлейф.Тип == ПеречислениеТипШлейфа.Охранный && шлейф.ParentAccessor == null)
                return true;
            else if (obj is Тампер тампер && (тампер.Тип == ПеречислениеТипТампера.ОхранныйТампер && тампер.ParentAccessor == null))
                return true;
            else if (obj is ВТС втс && (втс.Тип == ПеречислениеТипВТС.ОхранныйВТС && втс.ParentAccessor == null))
                return true;
            return false;
        }
        /// <summary>
        /// Проверят возможность быть привязанным к пожарной зоне контроля.
        /// Разрешает только активные БУ.
        /// Запрещает неактивные блоки и их компоненты.
        /// </summary>
        public static bool IsValidFireByZone(object obj)
        {
            // A visible, unbound fire loop is accepted for a fire zone only when it is not УДП.
            // УДП fire loops are instead accepted by IsValidTechByZone, so the two filters never
            // offer the same loop.
            if (obj is Шлейф шлейф && шлейф.Visibility == Visibility.Visible && шлейф.ParentAccessor == null)
                return (шлейф.Тип == ПеречислениеТипШлейфа.Пожарный && !шлейф.УДП);
            else if (obj is АдресныйИзвещатель аи && аи.Тип == ПеречислениеТипАИ.Пожарный && аи.ParentAccessor == null)
                return true;
            return false;
        }
        /// <summary>
        /// Проверят возможность быть привязанным к технологической зоне контроля
        /// Разрешает только активные БУ.
        /// Запрещает неактивные блоки и их компоненты.
        /// </summary>
        public static bool IsValidTechByZone(object obj)
        {
            // Throughout these filters, ParentAccessor == null means the element is not yet bound
            // to anything, so an element bound elsewhere is never offered again.
            if (obj is АдресныйИзвещатель аи && аи.Тип == ПеречислениеТипАИ.Технологический && аи.ParentAccessor == null)
                return true;
            else if (obj is АдреснаяЛиния ал && ал.ParentAccessor == null)
                return true;
            else if (obj is Шлейф шлейф && шлейф.Visibility == Visibility.Visible && шлейф.ParentAccessor == null)
            {
                // Технологические шлейфы разрешены всегда (для управления оборудованием)
                if (шлейф.Тип == ПеречислениеТипШлейфа.Технологический)
                    return true;
                
                // Пожарные шлейфы разрешены только если они определены как УДП (устройства дымоудаления)
                // Они добавляются как исполнительные устройства для управления
                if (шлейф.Тип == ПеречислениеТипШлейфа.Пожарный && шлейф.УДП)
                    return true;
                
                // Остальные типы шлейфов (Пожарный, Охранный и т.д.) не разрешены
                return false;
            }
            else if (obj is Питание питание && питание.Тип != ПеречислениеТипПитание.Отключен && питание.ParentAccessor == null)
                return true;
            else if (obj is Вход220В вход220в && вход220в.Тип != ПеречислениеТипВход220В.Отключен && вход220в.ParentAccessor == null)
                return true;
            else if (obj is Выход12В выход12в && выход12в.Тип != ПеречислениеТипВыход12В.Отключен && выход12в.ParentAccessor == null)
                return true;
            else if (obj is ВходАКБ входАкб && входАкб.Тип != ПеречислениеТипВходАКБ.Отключен && входАкб.ParentAccessor == null)
                return true;
            else if (obj is ПусковаяЦепь пц && пц.Тип == ПеречислениеТипПЦ.Пожаротушение && пц.ParentAccessor == null)
                return true;
            else if (obj is Тампер тампер && (тампер.Тип == ПеречислениеТипТампера.Технологический && тампер.ParentAccessor == null))
                return true;
            else if (obj is ВТС втс && (втс.Тип == ПеречислениеТипВТС.Технологический || втс.Тип == ПеречислениеТипВТС.ПожарныйВТС) && втс.ParentAccessor == null)
                return true;

            return false;
        }
        /// <summary>
        /// Проверяет возможность быть привязанным к разделу оповещения
        /// </summary>
        public static bool IsValidAlertsByDirection(DeskDirection deskDirection, object obj)
        {
            if (obj is Реле реле && (реле.ParentAccessor == null) && реле.Тип != ПеречислениеТипРеле.Отключен)
            {
                // Any other purpose, as well as relay or key types not listed, falls out of the
                // switch and yields false. A technological relay or key is accepted for both fire
                // and security purposes.
                switch (deskDirection.направление.Назначение)
                {
                    case ПеречислениеНазначениеНаправления.ПожарнаяCигнализация:
                        return (реле.Тип == ПеречислениеТипРеле.РелеПожаротушения ||
                                реле.Тип == ПеречислениеТипРеле.ПожарноеРеле ||
                                реле.Тип == ПеречислениеТипРеле.ТехнологическоеРеле);
                    case ПеречислениеНазначениеНаправления.ОхраннаяCигнализация:
                        return (реле.Тип == ПеречислениеТипРеле.ОхранноеРеле ||
                                реле.Тип == ПеречислениеТипРеле.ТехнологическоеРеле);
                }
            }
            else if (obj is Ключ ключ && ключ.Тип != ПеречислениеТипКлюча.Отключен && ключ.ParentAccessor == null)
            {
                switch (deskDirection.направление.Назначение)
                {
                    case ПеречислениеНазначениеНаправления.ПожарнаяCигнализация:
                        return (ключ.Тип == ПеречислениеТипКлюча.ПожарныйКлюч ||
                                ключ.Тип == ПеречислениеТипКлюча.ТехнологическоеУпр);
                    case ПеречислениеНазначениеНаправления.ОхраннаяCигнализация:
                        return (ключ.Тип == ПеречислениеТипКлюча.ОхранныйКлюч ||
                                ключ.Тип == ПеречислениеТипКлюча.ТехнологическоеУпр);
                }
            }
            return false;
        }
        /// <summary>
        /// Проверяет возможность привязки прибора приемного контрольного к клапану пожаротушения
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsValidFirefightingByDirection(object obj)
        {
            if (obj is ПусковаяЦепь пц && пц.Тип != ПеречислениеТипПЦ.Отключена && пц.ParentAccessor == null)
                return true;
            return false;
        }
        /// <summary>
        /// Проверяет возможность привязки прибора приемного контрольного к клапану дымоудаления
        /// </summary>
        public static bool IsValidSmokeRemovalByDirection(object obj, ПеречислениеОпцииДУ ОпцииДУ)
        {
            if (obj is Клапан кл && кл.Тип != ПеречислениеТипКлапана.Отключен && кл.ParentAccessor == null)
            {
                // && binds tighter than ||, so each line is one pair of valve type and smoke
                // option: a floor valve needs the Этаж option, and every Тех* valve needs ТехЭтаж.
                if (кл.Тип == ПеречислениеТипКлапана.Этажный && ОпцииДУ == ПеречислениеОпцииДУ.Этаж ||
                    кл.Тип == ПеречислениеТипКлапана.ТехВытяжной && ОпцииДУ == ПеречислениеОпцииДУ.ТехЭтаж ||
                    кл.Тип == ПеречислениеТипКлапана.ТехПриточный && ОпцииДУ == ПеречислениеОпцииДУ.ТехЭтаж ||
                    кл.Тип == ПеречислениеТипКлапана.ТехНагрев && ОпцииДУ == ПеречислениеОпцииДУ.ТехЭтаж ||
                    кл.Тип == ПеречислениеТипКлапана.ТехВент && ОпцииДУ == ПеречислениеОпцииДУ.ТехЭтаж)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Проверяет возможность привязки рассматриваемого блока к контексту объекта (зоны/раздела)
        /// </summary>
        private static bool IsAccesableContextObjectByDirection(DeskDirection deskDirection, object obj)
        {
            // Only alert, firefighting and smoke-removal directions accept hardware. Any other
            // direction type gets an empty selection.
            switch (deskDirection.направление.Тип)
            {
                case ПеречислениеТипыНаправлений.Оповещения: return IsValidAlertsByDirection(deskDirection, obj);
                case ПеречислениеТипыНаправлений.Пожаротушение: return IsValidFirefightingByDirection(obj);
                case ПеречислениеТипыНаправлений.Дымоудаление: return IsValidSmokeRemovalByDirection(obj, deskDirection.направление.ОпцииДУ);
                default: return false;
            }
        }
        /// <summary>
        /// Проверяет возможность привязки рассматриваемого блока к контексту объекта (зоны/раздела)
        /// </summary>
        private static bool IsAccesableContextObjectByZone(DeskZone deskZone, object obj)
        {
            switch (deskZone.зона.Тип)
            {
                case ПеречислениеТипыЗонКонтроля.Охранная: return IsValidAlarmByZone(obj);
                case ПеречислениеТипыЗонКонтроля.Пожарная: return IsValidFireByZone(obj);
                case ПеречислениеТипыЗонКонтроля.Технологическая: return IsValidTechByZone(obj);
                default: return false;
            }
        }
        /// <summary>
        /// Выявляет все открытые объекты в дереве оборудования
        /// </summary>
        public static List<T> EnumTvObjects<T>(TreeViewItem ic)
        {
            var lst = new List<T>();
            if (ic != null)
            {
                // Recursion descends only through items that are themselves T. A branch whose item
                // is not T is skipped along with all its descendants.
                for (var k = 0; k < ic.Items.Count; k++) // if наняли ребёнка
                {
                    if (ic.Items[k] is T child)
                    {
                        lst.Add(child);
                        lst.AddRange(EnumTvObjects<T>(child as TreeViewItem));
                    }
                }
            }
            return lst;
        }
        private static List<BaseDevContextClass> EnumTvObjects(DeskDirection accessorObject, object ic)
        {
            var lst = new List<BaseDevContextClass>();
            var item = ic as TreeViewItem;
            if (item != null)
            {
                for (var k = 0; k < item.Items.Count; k++) // if наняли ребёнка
                {
                    // Items that are not BaseDevContextClass arrive as null, and every filter
                    // rejects null. The recursion still continues into every TreeViewItem child,
                    // whether or not it matched.
                    var child = item.Items[k] as BaseDevContextClass; // присваиваем его 
                    if (IsAccesableContextObjectByDirection(accessorObject, child))
                    {
                        lst.Add(child);
                    }
                    lst.AddRange(EnumTvObjects(accessorObject, item.Items[k] as TreeViewItem));
                }
            }
            return lst;
        }
        private static List<BaseDevContextClass> EnumTvObjects(DeskZone accessorObject, object ic)
        {
            var lst = new List<BaseDevContextClass>();
            var item = ic as TreeViewItem;
            if (item != null)
            {
                for (var k = 0; k < item.Items.Count; k++) // if наняли ребёнка
                {
                    var child = item.Items[k] as BaseDevContextClass; // присваиваем его 
                    if (IsAccesableContextObjectByZone(accessorObject, child))
                    {
                        lst.Add(child);
                    }
                    lst.AddRange(EnumTvObjects(accessorObject, item.Items[k] as TreeViewItem));
                }
            }
            return lst;
        }
        private static bool IsChildOfAccessor(DeskID accessor, object candidate)
        {

            // The DeskIDContext children of the identifier record which control groups it is
            // already bound to. The comparison is by reference.
            var cglist = accessor.GetLogicalChildCollection<DeskIDContext>(); // группа управления, которой принадлежит идентификатор
            for (var k = 0; k < cglist.Count; k++)
                if (cglist[k].deskControlGroup == candidate) return true;

            return false;
        }
        private static bool IsHasParent(DeskDirection dd, Enum targetEnum)
        {
            // Получаем список родительских аксессоров
            var parentAccessorsList = dd?.направление?.ParentAccessorsList;
            if (parentAccessorsList == null)
            {
                return false;
            }
            
            // A match needs both the same enum type on the parent's "Тип" property and an equal
            // value, so a parent whose enum type differs but whose numeric value is the same is
            // not counted. A DeskChapter parent has no "Тип"; it is read from its раздел.
            var targetEnumType = targetEnum.GetType();        

            foreach (var parentAccessor in parentAccessorsList.Select(a => (a as DeskChapter)?.раздел ?? a))
            {
                if (parentAccessor == null) continue;

                // Получаем свойство "Тип" через рефлексию
                var typeProperty = parentAccessor.GetType().GetProperty("Тип");
                if (typeProperty == null) continue;

                // Проверяем тип перечисления на совпадение
                if (typeProperty.PropertyType != targetEnumType) continue;

                // Получаем значение свойства
                var parentEnumValue = typeProperty.GetValue(parentAccessor);
                
                // Проверяем еквивалентность с targetEnum
                if (Equals(parentEnumValue, targetEnum))
                {
                    return true;
                }
            }
            return false;
        }
        private static bool IsChildOfAccessor(DeskChapter accessor, object candidate)
        {

            var dcclist = accessor.GetLogicalChildCollection<DeskChapterContext>(); // раздел, которому принадлежит направление
            for (var k = 0; k < dcclist.Count; k++)
                if (dcclist[k].direction == candidate) return true;

            return false;
        }
        private static bool IsChildOfAccessor(DeskControlGroup accessorObject, DeskDirection dd)
        {
            // A direction counts as belonging to the group either indirectly, through a chapter
            // bound to the group that holds the direction, or directly, through its
            // ParentAccessorsList.
            for (var k = 0; k < accessorObject.spDependenciesContent.Children.Count; k++)
            {
                var cgctx = accessorObject.spDependenciesContent.Children[k] as DeskControlGroupContext; // перебираем все контексты группы

                if (cgctx != null)
                {
                    var child = cgctx.contextObject as DeskChapter; // если группа управления связана с разделом
                    if (child != null && IsChildOfAccessor(child, dd)) //child - раздел, dd - направление, проверяем, что дочернее направление принадлежит разделу
                    {
                        return true;
                    }
                }

            }
            for (var i = 0; i < dd.направление.ParentAccessorsList.Count; i++) // перебираем все родительские очереди разделов
            {
                if (dd.направление.ParentAccessorsList[i] == accessorObject) // сравнивает идентичность объекта - передаваемой группы с очередью раздела 
                    return true;
            }
            return false;
        }
        private static bool IsChildOfAccessor(DeskControlGroup accessorObject, DeskChapter dc)
        {
            for (var i = 0; i < dc.раздел.ParentAccessorsList.Count; i++) // перебираем все родительские очереди разделов
            {
                if (dc.раздел.ParentAccessorsList[i] == accessorObject) // сравнивает идентичность объекта - передаваемой группы с очередью раздела 
                    return true;
            }
            for (var k = 0; k < accessorObject.spDependenciesContent.Children.Count; k++)
            {
                var cgctx = accessorObject.spDependenciesContent.Children[k] as DeskControlGroupContext; // перебираем все контексты группы

                if (cgctx != null)
                {
                    var child = cgctx.contextObject as DeskDirection; // если группа управления связана с направлением
                    if (child != null && IsChildOfAccessor(dc, child)) //child - направление, dc - раздел, проверяем, что дочернее направление принадлежит разделу
                        return true;
                }
            }
            return false;
        }
        private static bool IsChildOfAccessor(DeskControlGroup accessorObject, DeskZone dz)
        {
            for (var i = 0; i < dz.зона.ParentAccessorsList.Count; i++) // перебираем все родительские очереди разделов
            {
                if (dz.зона.ParentAccessorsList[i] == accessorObject) // сравнивает идентичность объекта - передаваемой группы с очередью раздела 
                    return true;
            }
            return false;
        }
        private static bool IsChildOfAccessor(DeskDirection accessorObject, DeskZone dz)
        {
            for (var i = 0; i < dz.зона.ParentAccessorsList.Count; i++) // перебираем все родительские очереди разделов
            {
                if (dz.зона.ParentAccessorsList[i] == accessorObject) // сравнивает идентичность объекта - передаваемой группы с очередью раздела 
                    return true;
            }
            return false;
        }
        private static bool IsDirectionTypeFire(DeskDirection deskDirection)
        {
            // && binds tighter than ||, so the Оповещения check applies only together with the
            // fire-alarm purpose. Firefighting and smoke removal count as fire whatever their
            // purpose.
            if (deskDirection.направление.Тип == ПеречислениеТипыНаправлений.Пожаротушение 
                || deskDirection.направление.Тип == ПеречислениеТипыНаправлений.Дымоудаление 
                || deskDirection.направление.Тип == ПеречислениеТипыНаправлений.Оповещения && deskDirection.направление.Назначение == ПеречислениеНазначениеНаправления.ПожарнаяCигнализация)
                return true;
            return false;
        }
        private static bool IsDirectionTypeAlarm(DeskDirection deskDirection)
        {
            if (deskDirection.направление.Тип == ПеречислениеТипыНаправлений.Оповещения && deskDirection.направление.Назначение == ПеречислениеНазначениеНаправления.ОхраннаяCигнализация)
                return true;
            return false;
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих идентификатору
        /// </summary>
        public static List<object> GetIDAccessableObjects(DeskID deskID)
        { 
            var lst = new List<object>();
            var alldglist = ((Application.Current.MainWindow as MainWindow).ldУправление.dfГруппыУправления).GetLogicalChildCollection<DeskControlGroup>(); // список всех групп управления
            for (var i = 0; i < alldglist.Count; i++)
            {
                // Only control groups the identifier is not yet bound to are offered.
                if (!IsChildOfAccessor(deskID, alldglist[i]))
                    lst.Add(alldglist[i]);
            }
            return lst;
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих группе управления
        /// </summary>
        public static List<object> GetControlGroupAccessableObjects(DeskControlGroup deskControlGroup, AddFromDeskControlGroupsFilters type)
        {
            var lst = new List<object>();
            if (type == AddFromDeskControlGroupsFilters.AddToZones)
            {
                var allzlist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskZone>(); // список всех зон
                for (var i = 0; i < allzlist.Count; i++)
                {
                    if (!IsChildOfAccessor(deskControlGroup, allzlist[i]))
                        lst.Add(allzlist[i]);
                }
            }

            if (type == AddFromDeskControlGroupsFilters.AddToDirections)
            {
                var alldlist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskDirection>(); // список всех направлений
                for (var i = 0; i < alldlist.Count; i++)
                {
                    if (!IsChildOfAccessor(deskControlGroup, alldlist[i]))
                        lst.Add(alldlist[i]);
                }
                
                var allclist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskChapter>(); // список всех разделов
                for (var i = 0; i < allclist.Count; i++)
                {
                    if (!IsChildOfAccessor(deskControlGroup, allclist[i]))
                    {
                        lst.Add(allclist[i]);
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// Выводим информационную строку
        /// </summary>
        public static void AddInfoText(string regularText)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            var richTextBox = mainWindow.rtbInfo;
            var paragraph = new System.Windows.Documents.Paragraph();
            paragraph.LineHeight = 1;
            paragraph.Inlines.Add(regularText);

            // Color depends on whether the text contains the localized error or warning word taken
            // from the resources. Error is checked first, so a text that contains both is shown in
            // red.
            if (regularText.Contains((string)Application.Current.Resources["m_имяОшибка"]))
                paragraph.Foreground = Brushes.Red;
            else if (regularText.Contains((string)Application.Current.Resources["m_имяПредупреждение"]))
                paragraph.Foreground = Brushes.Blue;

            richTextBox.Document.Blocks.Add(paragraph);
            richTextBox.ScrollToEnd();
            mainWindow.mainInfo.Show();
        }

        /// <summary>
        /// Рефреш состояния программы
        /// </summary>
        public static void ReportStatus(string status = null, int max_progress = -1, int progress = -1)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;

            if (status != null)
            {
                mainWindow.tbStatus.Text = status;
                AddInfoText(status);
            }

            // Zero or a negative maximum hides the progress bar; a positive maximum shows it.
            if (max_progress <= 0) mainWindow.pbStatus.Visibility = Visibility.Collapsed;
            else
            {
                mainWindow.pbStatus.Visibility = Visibility.Visible;
                mainWindow.pbStatus.Minimum = 0;
                mainWindow.pbStatus.Maximum = max_progress;
                mainWindow.pbStatus.Value = progress;
            }
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих разделу
        /// </summary>
        public static List<object> GetChapterAccessableObjects(DeskChapter deskChapter, AddFromDeskChapterFilters type)
        {
            var lst = new List<object>();

            var alldirs = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskDirection>(); // список всех направлений
            for (var i = 0; i < alldirs.Count; i++)
            {
                if (IsChildOfAccessor(deskChapter, alldirs[i])) continue;

                switch (deskChapter.раздел.Тип)
                {
                    case ПеречислениеТипРаздела.РазделПС:
                        // Если родитель уже привязан - запрещаем дополнительные привязки
                        if (alldirs[i].направление.Тип != ПеречислениеТипыНаправлений.Оповещения ||
                            alldirs[i].направление.Назначение != ПеречислениеНазначениеНаправления.ПожарнаяCигнализация ||
                            IsHasParent(alldirs[i], deskChapter.раздел.Тип))
                            break;
                        lst.Add(alldirs[i]);
                        break;
                    case ПеречислениеТипРаздела.РазделОС:
                        // Если родитель уже привязан - запрещаем дополнительные привязки
                        if (IsHasParent(alldirs[i], deskChapter.раздел.Тип)) break;
                        if (alldirs[i].направление.Тип != ПеречислениеТипыНаправлений.Оповещения ||
                            alldirs[i].направление.Назначение != ПеречислениеНазначениеНаправления.ОхраннаяCигнализация)
                            break;
                        lst.Add(alldirs[i]);
                        break;
                    case ПеречислениеТипРаздела.РазделПТ:
                        // A firefighting chapter takes every firefighting direction that is not
                        // already in it, without the parent check that the other chapter types
                        // use.
                        if (alldirs[i].направление.Тип != ПеречислениеТипыНаправлений.Пожаротушение)
                            break;
                        lst.Add(alldirs[i]);
                        break;
                    case ПеречислениеТипРаздела.РазделДымоудаления:
                        // Если родитель уже привязан - запрещаем дополнительные привязки
                        if (IsHasParent(alldirs[i], deskChapter.раздел.Тип)) break;
                        if ((alldirs[i].направление.Тип == ПеречислениеТипыНаправлений.Оповещения &&
                             alldirs[i].направление.Назначение == ПеречислениеНазначениеНаправления.ПожарнаяCигнализация)
                            || alldirs[i].направление.Тип == ПеречислениеТипыНаправлений.Дымоудаление)
                        {
                            switch (type)
                            {
                                case AddFromDeskChapterFilters.AddToTechFlors:
                                    // && binds tighter than ||, so for technical floors a fire-alarm
                                    // Оповещения direction passes whatever its option. A smoke-removal
                                    // direction passes only with the ТехЭтаж option.
                                    if (alldirs[i].направление.ОпцииДУ == ПеречислениеОпцииДУ.ТехЭтаж &&
                                        alldirs[i].направление.Тип == ПеречислениеТипыНаправлений.Дымоудаление ||
                                        alldirs[i].направление.Тип == ПеречислениеТипыНаправлений.Оповещения)
                                        lst.Add(alldirs[i]);
                                    break;
                                case AddFromDeskChapterFilters.AddToFlors:
                                    if (alldirs[i].направление.ОпцииДУ == ПеречислениеОпцииДУ.Этаж &&
                                        alldirs[i].направление.Тип == ПеречислениеТипыНаправлений.Дымоудаление)
                                        lst.Add(alldirs[i]);
                                    break;
                                case AddFromDeskChapterFilters.AddToDirections:
                                    lst.Add(alldirs[i]);
                                    break;
                            }
                        }
                        break;
                }
            }
            return lst;
        }
        /// <summary>
        /// Проверяет, разрешена ли привязка реле к клапану
        /// </summary>
        private static bool IsReleValidForValve(Клапан accessorObject, AddFromValveFilters filter, ПеречислениеТипРеле type, object obj)
        {
            if (obj is Реле реле && реле.Тип != ПеречислениеТипРеле.Отключен)
            {
                if (реле.Тип == type)
                {
                    // && binds tighter than ||, so each line pairs a relay tactic with a valve
                    // type. Heating and ventilation also require the matching filter. An allowed
                    // pair still needs the relay to be Visible.
                    if (реле.Тду == ПеречислениеТактикиРелеДУ.Клапан && accessorObject.Тип == ПеречислениеТипКлапана.Этажный ||
                        реле.Тду == ПеречислениеТактикиРелеДУ.ГлКлапан && (accessorObject.Тип == ПеречислениеТипКлапана.ТехВытяжной || accessorObject.Тип == ПеречислениеТипКлапана.ТехПриточный) ||
                        реле.Тду == ПеречислениеТактикиРелеДУ.Нагрев && accessorObject.Тип == ПеречислениеТипКлапана.ТехНагрев && filter == AddFromValveFilters.AddToHeatCtrl ||
                        реле.Тду == ПеречислениеТактикиРелеДУ.Вент && accessorObject.Тип == ПеречислениеТипКлапана.ТехВент && filter == AddFromValveFilters.AddToVentilationCtrl)
                        return реле.Visibility == Visibility.Visible;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Проверяет, разрешена ли привязка ключа к клапану
        /// </summary>
        private static bool IsKeyValidForValve(Клапан accessorObject, AddFromValveFilters filter, ПеречислениеТипКлюча type, object obj)
        {
            if (obj is Ключ ключ && ключ.Тип != ПеречислениеТипКлюча.Отключен)
            {
                if (ключ.Тип == type)
                {
                    if (ключ.Тду == ПеречислениеТактикиКлючДУ.Клапан && accessorObject.Тип == ПеречислениеТипКлапана.Этажный ||
                        ключ.Тду == ПеречислениеТактикиКлючДУ.ГлКлапан && (accessorObject.Тип == ПеречислениеТипКлапана.ТехВытяжной || accessorObject.Тип == ПеречислениеТипКлапана.ТехПриточный) ||
                        ключ.Тду == ПеречислениеТактикиКлючДУ.Нагрев && accessorObject.Тип == ПеречислениеТипКлапана.ТехНагрев && filter == AddFromValveFilters.AddToHeatCtrl ||
                        ключ.Тду == ПеречислениеТактикиКлючДУ.Вент && accessorObject.Тип == ПеречислениеТипКлапана.ТехВент && filter == AddFromValveFilters.AddToVentilationCtrl)
                        return ключ.Visibility == Visibility.Visible;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Проверяет, разрешена ли привязка шлейфа к клапану
        /// </summary>
        private static bool IsShValidForValve(ПеречислениеКонтрольПоложенияШСТ type, object obj)
        {
            return obj is Шлейф шлейф && шлейф.Тип == ПеречислениеТипШлейфа.Технологический && 
                   шлейф.Тшст == ПеречислениеТактикиШСТ.КонтрольПоложения && 
                   шлейф.КонтрольПоложенияШСТ == type && 
                   шлейф.Visibility == Visibility.Visible;
        }
        /// <summary>
        /// Выявляет все открытые объекты в дереве оборудования
        /// </summary>
        private static List<BaseDevContextClass> EnumTvObjects(Клапан accessorObject, AddFromValveFilters type, object ic)
        {
            var lst = new List<BaseDevContextClass>();
            var item = ic as TreeViewItem;
            if (item != null)
            {
                for (var k = 0; k < item.Items.Count; k++) // if наняли ребёнка
                {
                    var child = item.Items[k] as BaseDevContextClass; // присваиваем его 

                    // Descendants are gathered before the node itself is checked, so each child
                    // comes after its own subtree in the result.
                    lst.AddRange(EnumTvObjects(accessorObject, type, item.Items[k] as TreeViewItem));

                    if (child != null && child.ParentAccessor == null)
                    {
                        switch (type)
                        {
                            case AddFromValveFilters.AddToOpenCtrl:
                            case AddFromValveFilters.AddToCloseCtrl:
                            case AddFromValveFilters.AddToHeatCtrl:
                            case AddFromValveFilters.AddToVentilationCtrl:
                                if (IsKeyValidForValve(accessorObject, type, ПеречислениеТипКлюча.КлючДымоудаления, child) ||
                                    IsReleValidForValve(accessorObject, type, ПеречислениеТипРеле.РелеДымоудаления, child))
                                {
                                    lst.Add(child);
                                }
                                break;
                            case AddFromValveFilters.AddToOpenMonitor:
                                if (IsShValidForValve(ПеречислениеКонтрольПоложенияШСТ.Открытия, child))
                                {
                                    lst.Add(child);
                                }
                                break;
                            case AddFromValveFilters.AddToCloseMonitor:
                                if (IsShValidForValve(ПеречислениеКонтрольПоложенияШСТ.Закрытия, child))
                                {
                                    lst.Add(child);
                                }
                                break;
                        }
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих клапану
        /// </summary>
        public static List<object> GetValveAccessableObjects(Клапан accessorObject, AddFromValveFilters type)
        {
            var lst = new List<object>();
            var mainTree = (Application.Current.MainWindow as MainWindow).mainConfig;

            for (var k = 0; k < mainTree.Items.Count; k++) // if наняли ребёнка
                lst.AddRange(EnumTvObjects(accessorObject, type, mainTree.Items[k] as TreeViewItem));

            return lst;
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих направлению
        /// </summary>
        public static List<object> GetDirectionAccessableObjects(DeskDirection accessorObject)
        {
            var lst = new List<object>();
            var mainTree = (Application.Current.MainWindow as MainWindow).mainConfig;

            for (var k = 0; k < mainTree.Items.Count; k++) // if наняли ребёнка
                lst.AddRange(EnumTvObjects(accessorObject, mainTree.Items[k] as TreeViewItem));

            var allalist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskZone>(); // список всех зон
            for (var i = 0; i < allalist.Count; i++)
            {
                // Technological zones are always offered. Fire zones are offered only to
                // fire-type directions, and security zones only to security-alarm directions.
                // Zones already bound to this direction are excluded.
                if (allalist[i].зона.Тип == ПеречислениеТипыЗонКонтроля.Технологическая ||
                    IsDirectionTypeFire(accessorObject) && allalist[i].зона.Тип == ПеречислениеТипыЗонКонтроля.Пожарная ||
                    IsDirectionTypeAlarm(accessorObject) && allalist[i].зона.Тип == ПеречислениеТипыЗонКонтроля.Охранная
                    )
                    if (!IsChildOfAccessor(accessorObject, allalist[i]))
                        lst.Add(allalist[i]);
            }

            return lst;
        }
        /// <summary>
        /// Метод для фильтрации объектов, принадлежащих зоне
        /// </summary>
        public static List<object> GetZoneAccessableObjects(DeskZone accessorObject)
        {
            var lst = new List<object>();
            var mainTree = (Application.Current.MainWindow as MainWindow).mainConfig;

            for (var k = 0; k < mainTree.Items.Count; k++) // if наняли ребёнка
                lst.AddRange(EnumTvObjects(accessorObject, mainTree.Items[k] as TreeViewItem));

            return lst;
        }
        /// <summary>
        /// Возвращает свободный идентификатор
        /// </summary>
        public static int GetValidIDID()
        {
            var didlist = ((Application.Current.MainWindow as MainWindow).ldУправление.dfИдентификаторы).GetLogicalChildCollection<DeskID>(); // список всех задействованных идентиикаторов
            // The smallest free ID in 1..64 is returned, so gaps left by deleted identifiers are
            // reused first. -1 means all 64 are taken. Each candidate scans the whole list, which
            // is at most 64 × n comparisons.
            var i = 1;
            for (; i <= 64; i++)
            {
                var j = 0;
                for (; j < didlist.Count; j++)
                {
                    if (didlist[j].идентификатор.ID == i) break;
                }
                if (j == didlist.Count)
                    return i;
            }
            return -1; // 64 зануляем
        }
        /// <summary>
        /// Возвращает свободный раздел
        /// </summary>
        public static int GetValidChapterID()
        {
            var dclist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskChapter>(); // список всех разделов
            // The smallest free number in 1..512 is returned, and -1 when every number is used.
            // For example, with used numbers {1, 2, 4} the result is 3.
            var i = 1;
            for (; i <= 512; i++) // 512 разделов
            {
                int j = 0;
                for (; j < dclist.Count; j++)
                {
                    if (dclist[j].раздел.ChapterID == i) break;
                }
                if (j == dclist.Count)
                    return i;
            }
            return -1; // 512 разделов зануляем
        }
        /// <summary>
        /// Возвращает свободное направление
        /// </summary>
        public static int GetValidDirectionID()
        {
            var dclist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskDirection>(); // список всех направлений
            var i = 1;
            for (; i <= 512; i++) // 512 направлений
            {
                int j = 0;
                for (; j < dclist.Count; j++)
                {
                    if (dclist[j].направление.DirectionID == i) break;
                }
                if (j == dclist.Count)
                    return i;
            }
            return -1; // 512 направлений зануляем
        }
        /// <summary>
        /// Возвращает свободную группу управления
        /// </summary>
        public static int GetValidControlGroupID()
        {
            var dclist = ((Application.Current.MainWindow as MainWindow).ldУправление.dfГруппыУправления).GetLogicalChildCollection<DeskControlGroup>(); // список всех групп управления
            var i = 1;
            for (; i <= 512; i++) // 512 групп управления
            {
                int j = 0;
                for (; j < dclist.Count; j++)
                {
                    if (dclist[j].группаУправления.ControlGroupID == i) break;
                }
                if (j == dclist.Count)
                    return i;
            }
            return -1; // 512 групп управления зануляем
        }

        /// <summary>
        /// Возвращает свободную зону контроля
        /// </summary>
        public static int GetValidZoneID()
        {
            var dclist = ((Application.Current.MainWindow as MainWindow).ldКонфигурация).GetLogicalChildCollection<DeskZone>(); // список всех зон
            var i = 1;
            for (; i <= 512; i++) // 512 зон контроля
            {
                int j = 0;
                for (; j < dclist.Count; j++)
                {
                    if (dclist[j].зона.ZoneID == i) break;
                }
                if (j == dclist.Count)
                    return i;
            }
            return -1; // 512 зон зануляем
        }
        /// <summary>
        /// Очистить свойства
        /// </summary>
        public static void ClearProperties()
        {
            (Application.Current.MainWindow as MainWindow).ClearProperties();
        }
        /// <summary>
        /// Очистить выделение
        /// </summary>
        public static void ClearSelection()
        {
            (Application.Current.MainWindow as MainWindow).ClearSelection(true, null);
        }
        
        /// <summary>
        /// Выделяет родительский блок в дереве системы ППКУП при клике на направления или группы управления в окне разделов
        /// и активирует соответствующую вкладку дока
        /// </summary>
        /// <param name="targetObject">Объект направления или группы управления</param>
        public static void SelectParentAccessor(object targetObject)
        {
            if (targetObject == null) return;

            var target = targetObject;

            // Проверяем, если объект является потомком BaseValveContextClass,
            // то берем его родительский клапан
            if (target is BaseValveContextClass baseValveContext)
            {
                var parentValve = baseValveContext.Parent as Клапан;
                if (parentValve != null)
                {
                    parentValve.IsSelected = true;
                    // НЕ вызываем ClearSelection, так как это снимет выделение
                    return;
                }
            }

            // Используем рефлексию для безопасной работы с любыми объектами,
            // содержащими свойства IsSelected и IsMinimized
            var isSelectedProperty = target.GetType().GetProperty("IsSelected");
            var isMinimizedProperty = target.GetType().GetProperty("IsMinimized");
            
            // Если объект сам не содержит свойства IsSelected,
            // пробуем найти его в DataContext элемента
            if (isSelectedProperty == null)
            {
                if (target is FrameworkElement fe)
                {
                    // Получаем DataContext элемента
                    target = fe.DataContext;
                    if (target != null)
                    {
                        isSelectedProperty = target.GetType().GetProperty("IsSelected");
                        isMinimizedProperty = target.GetType().GetProperty("IsMinimized");
                    }
                }
            }
            
            // Если свойство IsSelected найдено и доступно для записи,
            // устанавливаем его в true
            if (isSelectedProperty != null && isSelectedProperty.CanWrite)
            {
                isSelectedProperty.SetValue(target, true);
            }
            
            // Если свойство IsMinimized найдено и доступно для записи,
            // устанавливаем его в false
            if (target != null && isMinimizedProperty != null && isMinimizedProperty.CanWrite)
            {
                isMinimizedProperty.SetValue(target, false);
            }
            
            // Активируем вкладку в доке, где находится элемент
            if (targetObject is FrameworkElement element)
            {
                element.Focus();
                element.BringIntoView();
                ActivateDockTab(element);
            }
        }
        
        /// <summary>
        /// Активирует вкладку в доке, содержащую указанный элемент
        /// </summary>
        /// <param name="element">Элемент, для которого нужно активировать вкладку</param>
        private static void ActivateDockTab(FrameworkElement element)
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow == null) return;
            
            // Ищем дом элемент в визуальном дереве
            DependencyObject current = element;
            bool isMainDomElement = false;
            bool isAdditionalConfigElement = false;
            
            // The nearest MainDesk or AdditionalDesk ancestor in the visual tree decides which
            // dock tab is activated. When neither is found, no tab changes.
            while (current != null)
            {
                if (current is MainDesk)
                {
                    isMainDomElement = true;
                    break;
                }
                else if (current is AdditionalDesk)
                {
                    isAdditionalConfigElement = true;
                    break;
                }
                
                current = VisualTreeHelper.GetParent(current);
            }
            
            // Активируем соответствующую вкладку
            if (isMainDomElement)
            {
                // Пытаемся активировать mainDesk
                var mainDeskAnchorable = mainWindow.FindName("mainDesk") as LayoutAnchorable;
                if (mainDeskAnchorable != null)
                {
                    mainDeskAnchorable.IsActive = true;
                }
            }
            else if (isAdditionalConfigElement)
            {
                // Пытаемся активировать additionalDesk
                var additionalDeskAnchorable = mainWindow.FindName("additionalDesk") as LayoutAnchorable;
                if (additionalDeskAnchorable != null)
                {
                    additionalDeskAnchorable.IsActive = true;
                }
            }
        }

        /// <summary>
        /// These static instances are created once, when UIHelpers is first used, and are shared by
        /// every caller. int_aunit depends on int_aline, so int_aline has to be declared first.
        /// </summary>
        public static АдреснаяЛиния int_aline = new АдреснаяЛиния(null);
        public static АдресныйИзвещатель int_aunit = new АдресныйИзвещатель(int_aline, 0, // 0 это id
            ПеречислениеТипАИ.Отключен, ПеречислениеИсполнениеАИ.Дымовой); // значения передать можно
    }
}
