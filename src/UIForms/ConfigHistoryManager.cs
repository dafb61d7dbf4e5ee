using Constructor.Desk;
using Constructor.UI;
using Constructor.TreeItems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


namespace Constructor.UIForms
{
    /// <summary>
    /// Global undo/redo store for the whole application. Index 0 of each list is always the most
    /// recent entry, so an undo pops from the front of UndoList and pushes onto the front of
    /// RedoList, and a redo does the reverse.
    /// </summary>
    public static class ConfigHistoryManager
    {
        // История действий
        public static ObservableCollection<HistoryItem> UndoList { get; } = new ObservableCollection<HistoryItem>();
        public static ObservableCollection<HistoryItem> RedoList { get; } = new ObservableCollection<HistoryItem>();

        /// <summary>
        /// Cap on UndoList only. PlaceCommand drops the oldest entry, the last index, once the
        /// count passes this value. RedoList is never trimmed, but it is cleared on every new
        /// command.
        /// </summary>
        private static readonly int _maxHistory = 40;
        /// <summary>
        /// While this is true, PlaceCommand and PlacePropertyCommand record nothing.
        /// ExecuteHistoryAction sets it so that the model edits done inside undo and redo actions
        /// do not record commands of their own.
        /// </summary>
        private static bool _isHistoryDisabled = false;

        // Ссылки на UI кнопки
        private static RibbonButton _undoButton;
        private static RibbonButton _redoButton;


        // Маркер: указывает на запись в истории, которая соответствует текущему файлу
        private static HistoryItem _lastSavedCommandMarker = null;

        // Флаг: было ли сохранение на пустой истории команд
        private static bool _isSavedAtEmptyHistory = false;

        /// <summary>
        /// Помечает текущее состояние доски как сохраненное.
        /// Если история пуста — запоминает исходное пустое состояние.
        /// Если есть записи — запоминает последнюю как маркер.
        /// </summary>
        public static void MarkAsSaved()
        {
            // Saving with an empty history is tracked by a flag instead of the marker, because
            // there is no entry to point at.
            if (UndoList.Count == 0)
            {
                // Был создан новый проект без изменений → запоминаем "пустое состояние"
                _isSavedAtEmptyHistory = true;
                _lastSavedCommandMarker = null;
            }
            else
            {
                // Будем знать, что после сохранения конфигурации не было ни одной команды
                _isSavedAtEmptyHistory = false;
                // Есть команды → сохраняем первый в списке как маркер
                _lastSavedCommandMarker = UndoList.FirstOrDefault();
            }
            // Refreshes the caption and ribbon so the modified indicator clears right after a
            // save.
            UpdateMainWindowTitle();
        }

        /// <summary>
        /// Проверяет, была ли доска изменена с момента последнего сохранения.
        /// </summary>
        public static bool IsModified
        {
            // Checks run in order, and each one returns early. A missing window, a missing config
            // or a config with zero items always counts as unmodified, even before the FileName
            // check.
            get
            {
                // Новый проект, но есть элементы → всегда изменён
                MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                // During startup or shutdown MainWindow may not be a MainWindow. In that case the
                // project reports as unmodified, so nothing prompts to save.
                if (mainWindow == null) return false;
                if (mainWindow.mainConfig == null) return false;
                // An empty project is never reported as modified, even when it was never saved.
                if (mainWindow.mainConfig.Items.Count == 0) return false;
                // Новый проект?
                if (mainWindow.mainConfig.FileName == null)
                    return true;

                // История команд была пустой на момент сохранения?
                if (UndoList.Count == 0)
                    return !_isSavedAtEmptyHistory;
                // Маркер не задан? Нет сохранённой точки отсчета
                if (_lastSavedCommandMarker == null)
                    return true;
                // Маркер существует, но пропал из истории? Изменено
                if (!UndoList.Contains(_lastSavedCommandMarker))
                    return true;
                // Маркер все еще есть в истории, но поверх него появились новые записи (Redo)
                if (_lastSavedCommandMarker != UndoList.FirstOrDefault())
                    return true;

                // Если последняя команда = маркер → считаем, что состояние сохранённое
                return false;
            }
        }

        /// <summary>
        /// Обновляет title окна, отображая '*', если есть изменения.
        /// </summary>
        public static void UpdateMainWindowTitle()
        {
            // The pattern match means nothing is refreshed while Application.Current.MainWindow is
            // some other window type.
            if (Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.UpdateMainWindowCaption();
                mainWindow.UpdateRibbonButtonsEnabling();
            }
        }
        /// <summary>
        /// Clears both lists and the save state. After this, IsModified with an empty UndoList
        /// returns true until MarkAsSaved is called again.
        /// </summary>
        public static void ResetHistory()
        {
            UndoList.Clear();
            RedoList.Clear();
            UpdateRibbonUI();
            _lastSavedCommandMarker = null;
            _isSavedAtEmptyHistory = false;
        }
        /// <summary>
        /// This must be called before Undo or Redo to turn on drawing suspension. Before it runs,
        /// the ribbon buttons are null and are skipped.
        /// </summary>
        public static void Initialize(RibbonButton undoButton, RibbonButton rbnRedoButton, dynamic historyLogger, Window ownerWindow)
        {
            _undoButton = undoButton;
            _redoButton = rbnRedoButton;
            _ownerWindow = ownerWindow;

            // Связываем с ItemsSource панели ЕДиного для UI вывода истории (ListBox с действиями)
            if (historyLogger != null)
                historyLogger.BindHistory(UndoList);
            // Sets the buttons' enabled state to match any history that already exists.
            UpdateRibbonUI();
        }


        public static void DisableHistory(bool disable)
        {
            _isHistoryDisabled = disable;
        }

        /// <summary>
        /// Записывает действие в историю (undo/redo).
        /// </summary>
        /// <param name="icon">Иконка действия (из ресурсов).</param>
        /// <param name="description">Описание команды (для debug).</param>
        /// <param name="undo">Функция отмены.</param>
        /// <param name="redo">Функция повтора.</param>
        public static void PlaceCommand(string description, Action undo, Action redo, ImageSource icon = null)
        {
            // Checked before the icon lookup and before the list is touched, so commands issued
            // during undo or redo leave both lists unchanged.
            if (_isHistoryDisabled) return;

            // Вычисляем значение для icon
            ImageSource effectiveIcon = icon;

            // The fallback icon is used only when the resource key exists and its value is an
            // Image. Otherwise the entry keeps a null icon.
            if (effectiveIcon == null)
            {
                // Пытаемся получить из ресурсов
                if (Application.Current.Resources.Contains("m_imgCamd16x16"))
                {
                    effectiveIcon = (Application.Current.Resources["m_imgCamd16x16"] as System.Windows.Controls.Image)?.Source;
                }
            }

            // Создаем и добавляем элемент
            var item = new HistoryItem(description, undo, redo, effectiveIcon);
            // The newest entry goes to index 0, which is the position MarkAsSaved and IsModified
            // compare the marker against.
            UndoList.Insert(0, item);

            // 🔑 Если маркер был на старой записи, которая ушла за maxHistory → сбрасываем
            if (_lastSavedCommandMarker != null && !UndoList.Contains(_lastSavedCommandMarker))
            {
                _lastSavedCommandMarker = null;
            }

            // A new command makes the redo branch invalid, so Redo can no longer step forward past
            // the diverged history.
            RedoList.Clear();
            // The count can exceed the cap by at most one, because it grows by one per call. For
            // example, with 40 entries, inserting a 41st removes the entry at index 40.
            if (UndoList.Count > _maxHistory)
            {
                // If the saved marker is the oldest entry and it gets trimmed, the marker is
                // cleared. IsModified then reports the document as changed for good, until the
                // next save.
                var removedItem = UndoList[UndoList.Count - 1];

                // Если удаляем маркер → "якорь потерян"
                if (_lastSavedCommandMarker == removedItem)
                    _lastSavedCommandMarker = null;

                UndoList.RemoveAt(UndoList.Count - 1);
            }
            UpdateRibbonUI();
            UpdateMainWindowTitle(); 
        }

        /// <summary>
        /// Регистрирует изменение свойства объекта (текстового поля) в истории действий.
        /// </summary>
        /// <param name="textBox">Текстовое поле (может быть null при вызове из дерева).</param>
        /// <param name="oldValue">Значение до изменения.</param>
        /// <param name="newValue">Значение после изменения.</param>
        /// <param name="description">Описание для лога (например, "Расчетный расход").</param>
        /// <param name="actionIcon">Иконка действия (из ресурсов).</param>
        /// <param name="updateModelAction">Действие вида: newValue => { model.Prop = newValue; }</param>
        public static void PlacePropertyCommand(
            TextBox textBox,
            string oldValue,
            string newValue,
            string description,
            ImageSource actionIcon,
            Action<string> updateModelAction)
        {
            // Не записываем пустые изменения и если история выключена
            if (_isHistoryDisabled) return;
            // An edit that leaves the value the same produces no history entry. The comparison is
            // ordinal string equality.
            if (oldValue == newValue) return;
           

            // The closures capture oldValue and newValue at this moment, so repeated undo and redo
            // always toggle between these exact two strings.
            PlaceCommand(
                "Изменение " + description + ": '" + oldValue + "' -> '" + newValue + "'",
                () =>
                {
                    // The model is updated before the TextBox. Setting Text may fire handlers, but
                    // these run with history disabled, so they record nothing.
                    updateModelAction(oldValue);
                    if (textBox != null)
                    {
                        textBox.Text = oldValue;
                    }
                    
                },
                () =>
                {
                    updateModelAction(newValue);
                    if (textBox != null)
                    {
                        textBox.Text = newValue;
                    }                   
                },
                actionIcon
            );
        }

        /// <summary>
        /// Снимает фокус с активного элемента (если это TextBox, применяет биндинг)
        /// </summary>
        private static void MoveFocusFromActiveElement()
        {
            // Pushes any pending text into its binding source before the focus moves, so an
            // in-progress edit reaches the model.
            if (Keyboard.FocusedElement is FrameworkElement focusedElement)
            {
                // Если это TextBox, принудительно обновляем биндинг
                if (focusedElement is System.Windows.Controls.TextBox textBox)
                {
                    // Применяем биндинг
                    var bindingExpression = BindingOperations.GetBindingExpression(
                        textBox,
                        System.Windows.Controls.TextBox.TextProperty);
                    bindingExpression?.UpdateSource();
                }

                // Перемещаем фокус — лучше перевести на само окно или на следующий элемент
                var window = Window.GetWindow(focusedElement);
                window?.Focus();
            }
        }
        public static void Undo()
        {
            // Both the count check and the list move happen inside ExecuteHistoryAction, where
            // history is disabled, so the undo action cannot insert new entries.
            if (UndoList.Count == 0) return;

            // The entry is removed before its action runs. If the action throws, the exception is
            // caught and reported, and the entry is lost from both lists.
            ExecuteHistoryAction(() =>
            {
                var item = UndoList[0];
                UndoList.RemoveAt(0);
                item.UndoAction?.Invoke();
                RedoList.Insert(0, item); 
            });
            
            // The title is refreshed outside the wrapper, after drawing resumes, so IsModified
            // sees the moved entry.
            UpdateMainWindowTitle();
        }

        /// <summary>
        /// This mirrors Undo. The entry moves from the front of RedoList to the front of UndoList,
        /// and if it matches the saved marker, IsModified returns false.
        /// </summary>
        public static void Redo()
        {
            if (RedoList.Count == 0) return;

            ExecuteHistoryAction(() =>
            {
                var item = RedoList[0];
                RedoList.RemoveAt(0);
                item.RedoAction?.Invoke();
                UndoList.Insert(0, item);
            });
            
            UpdateMainWindowTitle();
        }


        /// <summary>
        /// Buttons that were never supplied through Initialize are skipped.
        /// </summary>
        private static void UpdateRibbonUI()
        {
            if (_undoButton != null) _undoButton.IsEnabled = UndoList.Count > 0;
            if (_redoButton != null) _redoButton.IsEnabled = RedoList.Count > 0;

        }

        private static Window _ownerWindow;

        /// <summary>
        /// Disables history, suspends drawing, runs the action, then always resumes drawing and
        /// re-enables history in finally. Errors are reported rather than rethrown, so a failing
        /// undo does not crash the UI.
        /// </summary>
        private static void ExecuteHistoryAction(Action historyAction)
        {
            DisableHistory(true);
            if (_ownerWindow != null)
                WindowDrawingControl.SuspendDrawing(_ownerWindow);
            try
            {
                historyAction();
            }
            catch (Exception ex)
            {
                // Логирование ошибки
                Constructor.UI.UIHelpers.ReportStatus("Ошибка отмены/повтора: " + ex.Message, -1, -1);
            }
            finally
            {
                if (_ownerWindow != null)
                    WindowDrawingControl.ResumeDrawing(_ownerWindow);
                DisableHistory(false);
                UpdateRibbonUI();
            }
        }

        /// <summary>
        /// Аккуратно восстанавливает элементы в UI-панели в их исходных позициях.
        /// </summary>
        public static void RestoreInternalPanel(List<(UIElementCollection parentChildren, UIElement element, int oldIndex, Action onRestored)> backups)
        {
            // Backups are restored in list order. Entries that share a parent should be listed in
            // ascending index order so that earlier inserts do not shift later ones.
            foreach (var (parent, child, index, onRestored) in backups)
            {
                // The index is clamped to the current count, because siblings may have been
                // removed since the backup was taken. An index past the end would make Insert
                // throw.
                int safeIndex = System.Math.Min(index, parent.Count);
                parent.Insert(safeIndex, child);
                onRestored?.Invoke();
            }
        }   

        /// <summary>
        /// Создает снимок текущего состояния ВСЕХ логических и вкладочных коннекторов для указанного объекта.
        /// </summary>
        public static List<(UIElementCollection parentList, UIElement element, int index, Action onRestored)> BackupConnections(List<object> ParentAccessorsList, object tagObject)
        {
            var backups = new List<(UIElementCollection, UIElement, int, Action)>();

            // Only the first matching child in each panel is captured. Parent types that are not
            // listed are ignored.
            foreach (var parentObj in ParentAccessorsList)
            {
                if (parentObj is DeskChapter chapter)
                {
                    // Вспомогательный локальный метод для устранения дублирования кода внутри
                    void BackupFromChapterPanel(UIElementCollection children)
                    {
                        var match = children.Cast<UIElement>()
                                        .Select((child, idx) => new { child, idx })
                                        .FirstOrDefault(x => x.child is DeskChapterContext context && context.direction == tagObject);
                        if (match != null)
                        {
                            // Для вкладок сохраняем специфичный для них колбэк
                            backups.Add((children, match.child, match.idx, () =>
                            {
                                // The chapter's counters are refreshed and the chapter is
                                // expanded, so the restored connector can be seen.
                                chapter.InvalidateCounters();
                                chapter.IsMinimized = false;
                            }));
                        }
                    }

                    BackupFromChapterPanel(chapter.spDirectionsContent.Children);
                    BackupFromChapterPanel(chapter.spFlorsContent.Children);
                    BackupFromChapterPanel(chapter.spTechFlorsContent.Children);
                }
                else if (parentObj is DeskControlGroup group)
                {
                    var children = group.spDependenciesContent.Children;
                    var match = children.Cast<UIElement>()
                                    .Select((child, idx) => new { child, idx })
                                    .FirstOrDefault(x => x.child is DeskControlGroupContext context && context.contextObject == tagObject);
                    if (match != null)
                    {
                        // Сохраняем также колбэк для обновления счетчиков
                        backups.Add((children, match.child, match.idx, () => group.InvalidateCounters()));
                    }
                }
                else if (parentObj is DeskDirection direction)
                {
                    var children = direction.spDependenciesContent.Children;
                    var match = children.Cast<UIElement>()
                                    .Select((child, idx) => new { child, idx })
                                    .FirstOrDefault(x => x.child is DeskDirectionContext context && context.zone == tagObject);
                    if (match != null)
                    {
                        backups.Add((children, match.child, match.idx, () => direction.InvalidateCounters()));
                    }
                }
                else if (parentObj is DeskID userid)
                {
                    var children = userid.spDependenciesContent.Children;
                    var match = children.Cast<UIElement>()
                                    .Select((child, idx) => new { child, idx })
                                    .FirstOrDefault(x => x.child is DeskIDContext context && context.deskControlGroup == tagObject);
                    if (match != null)
                    {
                        backups.Add((children, match.child, match.idx, () => userid.InvalidateCounters()));
                    }
                }
            }
            return backups;
        }

        /// <summary>
        /// Мягко восстанавливает внешние грани-коннекторы в линиях при отмене удаления.
        /// </summary>
        public static void RestoreConnections(List<(UIElementCollection parentList, UIElement element, int index, Action onRestored)> backups)
        {
            foreach (var (parentList, child, index, onRestored) in backups)
            {
                int safeIndex = System.Math.Min(index, parentList.Count);
                parentList.Insert(safeIndex, child);
                onRestored?.Invoke();
            }
        }

        /// <summary>
        /// Очищает внутреннюю панель UI содержимого узла перед полной его очисткой.
        /// </summary>
        public static void CleanUpInternalPanel(List<(UIElementCollection parentList, UIElement element, int index, Action onRestored, Action onDeleted)> backups)
        {
            // Only onDeleted runs. The panel's collection, element and index are not used here.
            foreach (var (_, _, _, _, onDeleted) in backups)
            {
                onDeleted?.Invoke();
            }
        }

        /// <summary>
        /// Records each matching context's position along with a rollback. If the target is an
        /// IList, the rollback reinserts currentThis at its old index in the list the selector
        /// returns when the rollback runs, since RemoveFromAccessors replaces such lists. Otherwise
        /// it writes currentThis back to a public writable ParentAccessor property.
        /// </summary>
        public static List<(UIElementCollection panelChildren, UIElement element, int index, Action onRestored)> BackupInternalPanel<TContext>(
            UIElementCollection children,
            Func<TContext, bool> predicate,
            Func<TContext, object> targetSelector,
            object currentThis) where TContext : UIElement
        {
            var backups = new List<(UIElementCollection, UIElement, int, Action)>();

            // Приводим к строго типизированному списку: (Контекст, Индекс)
            var matchedElements = children.Cast<UIElement>()
                                          .Select((child, idx) => new { child, idx })
                                          .Where(x => x.child is TContext context && predicate(context))
                                          .Select(x => (context: (TContext)x.child, idx: x.idx))
                                          .ToList();

            foreach (var match in matchedElements)
            {
                var target = targetSelector(match.context);
                Action rollbackAction = null;

                // Сценарий 1: Коллекция (List<T>)
                if (target is IList list)
                {
                    int oldIndex = list.IndexOf(currentThis);
                    // When currentThis is not in the list, the rollback stays null. The entry is
                    // still added so the visual element can be restored.
                    if (oldIndex >= 0)
                    {
                        rollbackAction = () =>
                        {
                            // The index is clamped at undo time because the list may have shrunk.
                            // For example, oldIndex 5 with 3 items gives an insert at index 3.
                            var current = (IList)targetSelector(match.context);
                            int safeIdx = System.Math.Min(oldIndex, current.Count);
                            current.Insert(safeIdx, currentThis);
                        };
                    }
                }
                // Сценарий 2: Одиночное свойство
                else if (target != null)
                {
                    var prop = target.GetType().GetProperty("ParentAccessor", BindingFlags.Public | BindingFlags.Instance);
                    if (prop != null && prop.CanWrite)
                    {
                        rollbackAction = () => prop.SetValue(target, currentThis);
                    }
                }

                // Добавляем в пакет откатов
                backups.Add((children, match.context, match.idx, rollbackAction));
            }

            return backups;
        }
        /// <summary>
        /// Полностью заменяет содержимое списка (ICollection) новой последовательностью требуемого типа.
        /// </summary>
        /// <typeparam name="T">Тип элементов коллекции.</typeparam>
        /// <param name="destination">Целевая коллекция (например, backup.DeviceRelations).</param>
        /// <param name="source">Новая коллекция (например, DeviceRelations).</param>
        public static void ReplaceWith<T>(this ICollection<T> destination, IEnumerable<T> source)
        {
            // A null destination does nothing. A null source still clears the destination, which
            // leaves it empty.
            if (destination == null) return;
            destination.Clear();
            if (source == null) return;

            foreach (var item in source)
            {
                destination.Add(item);
            }
        }

        /// <summary>
        /// Создает снимок визуального положения элемента в родительской панели.
        /// </summary>
        public static (Panel parentPanel, UIElement element, int index) BackupVisualPosition(UIElement element)
        {
            var parentPanel = LogicalTreeHelper.GetParent(element) as Panel;
            // The index is -1 when the element has no Panel logical parent. RestoreVisualPosition
            // then skips the element if the parent is null, or appends it otherwise.
            int index = parentPanel?.Children.IndexOf(element) ?? -1;
            return (parentPanel, element, index);
        }

        /// <summary>
        /// Мягко восстанавливает элемент на его исходное место в UI.
        /// </summary>
        public static void RestoreVisualPosition((Panel parentPanel, UIElement element, int index) visualBackup)
        {
            if (visualBackup.parentPanel == null) return;

            // An index equal to Count is allowed, because Insert at Count appends.
            if (visualBackup.index != -1 && visualBackup.index <= visualBackup.parentPanel.Children.Count)
            {
                visualBackup.parentPanel.Children.Insert(visualBackup.index, visualBackup.element);
            }
            else
            {
                visualBackup.parentPanel.Children.Add(visualBackup.element);
            }
        }

        /// <summary>
        /// Records an add of a root element. Undo detaches the element from its panel, and redo
        /// puts it back at the recorded index and then shows its tab.
        /// </summary>
        public static void RegisterRootElementCommand(
            (Panel parentPanel, UIElement element, int index) visualBackup,
            string description,
            ImageSource icon,
            Action showTabAction)
        {
            PlaceCommand(
                description,
                undo: () =>
                {
                    // Отмена добавления = Убираем корневой элемент со вкладки
                    if (visualBackup.parentPanel != null)
                        visualBackup.parentPanel.Children.Remove(visualBackup.element);
                },
                redo: () =>
                {
                    // Повтор добавления = Возвращаем корневой элемент на вкладку
                    RestoreVisualPosition(visualBackup);
                    // The tab is shown only after the element has been reattached.
                    showTabAction?.Invoke();
                },
                icon: icon
            );
        }

        /// <summary>
        /// Рекурсивно собирает внутренние родственные связи (Items и ParentAccessor) для поддерева.
        /// </summary>
        public static TreeBlockRelationsBackup BackupTreeBlockRelations(BaseTreeViewItemClass targetBlock)
        {
            // ParentNode is read from Parent_item. If it is null, OldVisualIndex is not set and
            // restoring skips the tree reinsert.
            var backup = new TreeBlockRelationsBackup
            {
                TargetBlock = targetBlock,
                ParentNode = targetBlock.Parent_item
            };

            // Walks the whole subtree depth-first and records every device's current
            // ParentAccessor before removal.
            void CollectDeviceRelations(object treeItem)
            {
                if (treeItem is BaseDevContextClass device)
                {
                    backup.DeviceRelations.Add((device, device.ParentAccessor));
                }

                if (treeItem is BaseTreeViewItemClass current)
                {
                    foreach (var child in current.Items)
                    {
                        CollectDeviceRelations(child);
                    }
                }
            }

            if (backup.ParentNode != null)
            {
                backup.OldVisualIndex = backup.ParentNode.Items.IndexOf(targetBlock);
            }
            CollectDeviceRelations(targetBlock);
            return backup;
        }

        /// <summary>
        /// Мягко восстанавливает старые связи и перебрасывает устройства обратно в их дома по типам.
        /// </summary>
        public static void RestoreTreeBlockRelations(TreeBlockRelationsBackup backup)
        {
            if (backup == null) return;

            // 1. Возврат блока куда TREE
            if (backup.ParentNode != null)
            {
                // A recorded index of -1, meaning the block was not found, falls through to Add.
                int safeIndex = System.Math.Min(backup.OldVisualIndex, backup.ParentNode.Items.Count);
                if (safeIndex >= 0)
                    backup.ParentNode.Items.Insert(safeIndex, backup.TargetBlock);
                else
                    backup.ParentNode.Items.Add(backup.TargetBlock);

                // The parent is expanded so the restored block can be seen.
                backup.ParentNode.IsExpanded = true;
            }

            // 2. Возвращение устройств по старым связям
            foreach (var pair in backup.DeviceRelations)
            {
                var device = pair.device;
                var parentAccessor = pair.oldParent;

                // Only DeskDirection and DeskZone parents are reattached. Devices with any other
                // or a null parent are skipped.
                if (parentAccessor is DeskDirection directionParent)
                {
                    directionParent.AddControlNodeElenemt(device);
                    // ParentAccessor is assigned after AddControlNodeElenemt, so the old link wins
                    // over whatever the add method set.
                    device.ParentAccessor = directionParent;     // Устанавливаем старую связь
                }
                else if (parentAccessor is DeskZone zoneParent)
                {
                    zoneParent.AddElenemt(device);
                    device.ParentAccessor = zoneParent;            // Устанавливаем старую связь
                }
            }
        }
    }


}
