/*
 * Defines a key node in a WPF configuration tree, holding a type, delay and work values, an
 * integrity-check flag, five tactic settings and a hidden floor-hold flag. Every public setter
 * refreshes the node's tree caption. Load reads an optional binary header and then hands each
 * named element to Deserialize. Save derives the floor-hold flag from the grandparent valve, then
 * writes fields and child items in a fixed order. The context menu's distribute command copies
 * this key's parameters onto differing sibling keys and registers undo and redo with the history
 * manager, using KeyStateSnapshot to hold the prior values.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using Constructor.UI;
using Constructor.UIForms;

namespace Constructor.TreeItems
{
    [DisplayName("m_имяКлюч")]
    public class Ключ : BaseDevContextClass
    {
        public int inum;

        public int _inum
        {
            get { return inum; }
        }

        /// <summary>
        /// The caption is refreshed only when the type is assigned through this CLR setter; a
        /// SetValue call on ТипProperty made elsewhere skips this setter, so TreeNameUpdate would
        /// not run.
        /// </summary>
        public ПеречислениеТипКлюча Тип
        {
            get { return (ПеречислениеТипКлюча)GetValue(ТипProperty); }
            set
            {
                SetValue(ТипProperty, value);
                TreeNameUpdate();
            }
        }
        public static readonly DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипКлюча), typeof(Ключ));

        /// <summary>
        /// Every backing field below follows the same pattern: store the value, then rebuild the
        /// caption. Restoring or loading several fields therefore rebuilds the caption once per
        /// field.
        /// </summary>
        private int _Задержка;
        [Description("m_текстКлючЗадержка")]
        [Display(Name = "m_имяКлючЗадержка")]
        public int Задержка
        {
            get { return _Задержка; }
            set
            {
                _Задержка = value;
                TreeNameUpdate();
            }
        }

        private int _Работа;
        [Description("m_текстКлючРабота")]
        [Display(Name = "m_имяКлючРабота")]
        public int Работа
        {
            get { return _Работа; }
            set
            {
                _Работа = value;
                TreeNameUpdate();
            }
        }

        private bool _КонтрольЦелостности;
        [Description("m_текстКлючКонтрольЦелостности")]
        [Display(Name = "m_имяКлючКонтрольЦелостности")]
        public bool КонтрольЦелостности
        {
            get { return _КонтрольЦелостности; }
            set
            {
                _КонтрольЦелостности = value;
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиКлючПТ _Тпт;
        public ПеречислениеТактикиКлючПТ Тпт
        {
            get { return _Тпт; }
            set
            {
                _Тпт = value;
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиКлючПС _Тпс;
        public ПеречислениеТактикиКлючПС Тпс
        {
            get { return _Тпс; }
            set
            {
                _Тпс = value;
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиКлючТехн _Ттехн;
        public ПеречислениеТактикиКлючТехн Ттехн
        {
            get { return _Ттехн; }
            set
            {
                _Ттехн = value;
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиКлючДУ _Тду;
        public ПеречислениеТактикиКлючДУ Тду
        {
            get { return _Тду; }
            set
            {
                _Тду = value;
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Not a public property, so nothing outside this class sets it directly. Save recomputes
        /// it in one parent layout, and the distribute command and snapshots copy it between keys.
        /// </summary>
        private bool bFlorHold;

        private ПеречислениеТактикиКлючОС _Тос;
        public ПеречислениеТактикиКлючОС Тос
        {
            get { return _Тос; }
            set
            {
                _Тос = value;
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Callback for LoadCfg.ParseFile. It returns true when the element name is recognised and
        /// false otherwise. Values go through the property setters, so each one also refreshes the
        /// caption.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
            {
                Наименование = (string)LoadCfg.ParseElement(value);
            }
            else if (name == "inum")
            {
                inum = (int)LoadCfg.ParseElement(value);
            }
            else if (name == "Тип")
            {
                Тип = (ПеречислениеТипКлюча)LoadCfg.ParseElement(value);
            }
            else if (name == "Задержка")
            {
                Задержка = (int)LoadCfg.ParseElement(value);
            }
            else if (name == "Работа")
            {
                Работа = (int)LoadCfg.ParseElement(value);
            }
            else if (name == "КонтрольЦелостности")
            {
                КонтрольЦелостности = bool.Parse(LoadCfg.ParseElement(value) as string);
            }
            else if (name == "Тпт")
            {
                Тпт = (ПеречислениеТактикиКлючПТ)LoadCfg.ParseElement(value);
            }
            else if (name == "Тпс")
            {
                Тпс = (ПеречислениеТактикиКлючПС)LoadCfg.ParseElement(value);
            }
            else if (name == "Ттехн")
            {
                Ттехн = (ПеречислениеТактикиКлючТехн)LoadCfg.ParseElement(value);
            }
            else if (name == "Тду")
            {
                Тду = (ПеречислениеТактикиКлючДУ)LoadCfg.ParseElement(value);
            }
            else if (name == "Тос")
            {
                Тос = (ПеречислениеТактикиКлючОС)LoadCfg.ParseElement(value);
            }
            else if (name == "ЭтажныйНаУдержание")
            {
                // Stored straight into the field, so loading this element does not refresh the
                // caption.
                bFlorHold = bool.Parse(LoadCfg.ParseElement(value) as string);
            }
            else if (FieldNameHelper.GetEnumName(contextType) == name
                || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла ) == name )
            {
                TreeNameUpdate();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clearing Items first means reloading an existing node does not keep children from an
        /// earlier load. ParseFile runs in both modes, so named elements can still override values
        /// taken from the binary header.
        /// </summary>
        public void Load(bool binSerialize)
        {
            Items.Clear();

            if (binSerialize)
            {
                // Read in the same order as the PutElement calls in Save, with the same widths of
                // 16, 4, 9, 9 and 1. Keep this sequence and these widths in step with Save.
                Наименование = LoadCfg.ReadString(16);
                BitField64 bitField = LoadCfg.ExtractData();
                inum = bitField.Unpack(4);
                Тип = bitField.Unpack<ПеречислениеТипКлюча>();
                Задержка = bitField.Unpack(9);
                Работа = bitField.Unpack(9);
                КонтрольЦелостности = bitField.Unpack(1) != 0;
                Тпт = bitField.Unpack<ПеречислениеТактикиКлючПТ>();
                Тпс = bitField.Unpack<ПеречислениеТактикиКлючПС>();
                Ттехн = bitField.Unpack<ПеречислениеТактикиКлючТехн>();
                Тду = bitField.Unpack<ПеречислениеТактикиКлючДУ>();
                Тос = bitField.Unpack<ПеречислениеТактикиКлючОС>();
                bFlorHold = bitField.Unpack(1) != 0;
            }
            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// Everything up to OpenRootObject only decides the floor-hold flag; the rest writes
        /// elements and then recursively saves every child item before closing the object.
        /// </summary>
        public void Save()
        {
            // The flag is recomputed only for a smoke-exhaust key whose parent is a valve context
            // whose own parent is a Клапан. For any other type or parent chain, the value already
            // in bFlorHold is written unchanged.
            if (Тип == ПеречислениеТипКлюча.КлючДымоудаления && ParentAccessor != null)
            {
                var valveContext = ParentAccessor as BaseValveContextClass;
                if (valveContext != null)
                {
                    var parentValve = valveContext.ParentAccessor as Клапан;
                    if (parentValve != null)
                    {
                        // Cleared first, so a valve whose type or tactic has changed since the
                        // last save drops a stale true. For example, a floor valve with the hold
                        // tactic gives true; the same valve with any other tactic gives false.
                        bFlorHold = false;

                        if (parentValve.Тип == ПеречислениеТипКлапана.Этажный &&
                                parentValve.Тактика == ПеречислениеТактикиКлапана.НаУдержание)
                        {
                            bFlorHold = true;
                        }
                    }                    
                }
            }

            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("inum", inum, 4);
            SaveCfg.PutElement("Тип", Тип);
            SaveCfg.PutElement("Задержка", Задержка, 9);
            SaveCfg.PutElement("Работа", Работа, 9);
            SaveCfg.PutElement("КонтрольЦелостности", КонтрольЦелостности);
            SaveCfg.PutElement("Тпт", Тпт);
            SaveCfg.PutElement("Тпс", Тпс);
            SaveCfg.PutElement("Ттехн", Ттехн);
            SaveCfg.PutElement("Тду", Тду);
            SaveCfg.PutElement("Тос", Тос);
            SaveCfg.PutElement("ЭтажныйНаУдержание", bFlorHold);

            for (int i = 0; i < Items.Count; i++)
            {
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
            }
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// Delegates Save as the node's serializer and sets contextType, which Deserialize compares
        /// against element names. inum is assigned before TreeNameUpdate so the first caption
        /// already includes the number.
        /// </summary>
        public Ключ(BaseTreeViewItemClass parent_node, int inum) : base(EnaStatus.Включен, null)
        {
            serialize = Save;
            contextType = SerializeContextType.Ключ;

            Parent_item = parent_node;

            this.inum = inum;
            Tag = this;
            IconImage = ImageHelper.GetResourceImageSource("m_imgKey16x16");
            TreeNameUpdate();
            FontWeight = FontWeights.Normal;

            ContextMenu = new ContextMenu();

            MenuItem mi = new MenuItem();
            mi.Icon = Application.Current.Resources["m_imgDistribute_16x16"];
            mi.Header = Application.Current.Resources["m_имяРаспространить"];
            mi.Click += Mi_ClickРаспространить;
            // Opening the menu selects this node, so the right-clicked key becomes the selected
            // item.
            ContextMenuOpening += Ключ_ContextMenuOpening;
            ContextMenu.Items.Add(mi);
        }

        private void Ключ_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// Returns early when the visual parent is not a tree item. Only sibling keys that allow a
        /// type change and differ from this key in at least one copied field are snapshotted and
        /// changed. Name and inum are never copied.
        /// </summary>
        private void Mi_ClickРаспространить(object sender, RoutedEventArgs e)
        {
            if (!(Parent is BaseTreeViewItemClass parentnode))
            {
                return;
            }

            int indexOfSelf = parentnode.Items.IndexOf(this);

            List<KeyStateSnapshot> backupStates = new List<KeyStateSnapshot>();
            for (int i = 0; i < parentnode.Items.Count; i++)
            {
                if (i == indexOfSelf)
                {
                    continue;
                }

                if (parentnode.Items[i] is Ключ key && key.CanChangeType)
                {
                    if (key.Тос != Тос || key.Тду != Тду || key.Ттехн != Ттехн ||
                        key.Тпс != Тпс || key.Тпт != Тпт || key.КонтрольЦелостности != КонтрольЦелостности ||
                        key.Работа != Работа || key.Задержка != Задержка || key.Тип != Тип ||
                        key.bFlorHold != bFlorHold)
                    {
                        backupStates.Add(new KeyStateSnapshot(key));
                    }
                }
            }

            // When no sibling differs, nothing is applied and no history entry is placed, so an
            // empty undo step cannot appear.
            if (backupStates.Count == 0)
            {
                return;
            }

            int iKeyNumber = 0;
            try
            {
                // Read through dynamic binding. If the member is missing at runtime, is null or
                // cannot convert to int, the exception is swallowed and the caption shows number
                // 0.
                iKeyNumber = (int)((dynamic)this).Адрес;
            }
            catch
            {
            }

            // For example, with a parent holding this key and three siblings of which two differ,
            // the caption ends with "на 2 устр." and only those two keys change.
            string undoCaption = $"распространения параметров ключа №{iKeyNumber} на {backupStates.Count} устр.";

            // The change is applied here directly, before the command is placed, and the snapshots
            // taken above hold the values from before it.
            ApplyKeyParameters(backupStates, this);

            Ключ currentSource = this;

            Action restoreAction = () =>
            {
                foreach (var snap in backupStates)
                {
                    snap.Restore();
                }
            };
            
            // Redo reads the source key's properties at the moment it runs, not the values present
            // when the command was created. If the source is edited after distributing, redo
            // copies the newer values.
            Action actionRedo = () =>
            {
                ApplyKeyParameters(backupStates, currentSource);
            };
            
            ConfigHistoryManager.PlaceCommand(undoCaption, restoreAction, actionRedo, IconImage);
        }

        /// <summary>
        /// Assigns every copied field through the setters, so each target refreshes its caption.
        /// The bFlorHold field is reachable on other instances because private access in C# is per
        /// class, not per object.
        /// </summary>
        private static void ApplyKeyParameters(List<KeyStateSnapshot> targets, Ключ source)
        {
            foreach (var snap in targets)
            {
                snap.TargetKey.Тос = source.Тос;
                snap.TargetKey.Тду = source.Тду;
                snap.TargetKey.Ттехн = source.Ттехн;
                snap.TargetKey.Тпс = source.Тпс;
                snap.TargetKey.Тпт = source.Тпт;
                snap.TargetKey.КонтрольЦелостности = source.КонтрольЦелостности;
                snap.TargetKey.Работа = source.Работа;
                snap.TargetKey.Задержка = source.Задержка;
                snap.TargetKey.Тип = source.Тип;
                snap.TargetKey.bFlorHold = source.bFlorHold;
            }
        }

        /// <summary>
        /// The caption is built from the node, its type and inum, which is why each setter that can
        /// change one of these calls this method.
        /// </summary>
        private void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, inum);
        }

        /// <summary>
        /// Параметры состояния ключа.
        /// </summary>
        public class KeyStateSnapshot
        {
            /// <summary>
            /// Values are kept boxed as object and cast back to their enum, bool or int type in
            /// Restore, so each cast must match the type of the matching property.
            /// </summary>
            private readonly object _тос;
            private readonly object _тду;
            private readonly object _ттехн;
            private readonly object _тпс;
            private readonly object _тпт;
            private readonly object _контрольЦелостности;
            private readonly object _работа;
            private readonly object _задержка;
            private readonly object _тип;
            private readonly bool _bFlorHold;

            public Ключ TargetKey
            {
                get;
            }

            public KeyStateSnapshot(Ключ ключ)
            {
                TargetKey = ключ;
                _тос = ключ.Тос;
                _тду = ключ.Тду;
                _ттехн = ключ.Ттехн;
                _тпс = ключ.Тпс;
                _тпт = ключ.Тпт;
                _контрольЦелостности = ключ.КонтрольЦелостности;
                _работа = ключ.Работа;
                _задержка = ключ.Задержка;
                _тип = ключ.Тип;
                _bFlorHold = ключ.bFlorHold;
            }

            /// <summary>
            /// Writes all captured values back through the setters in one pass, which undoes a
            /// distribute for this key no matter which fields actually differed.
            /// </summary>
            public void Restore()
            {
                TargetKey.Тос = (ПеречислениеТактикиКлючОС)_тос;
                TargetKey.Тду = (ПеречислениеТактикиКлючДУ)_тду;
                TargetKey.Ттехн = (ПеречислениеТактикиКлючТехн)_ттехн;
                TargetKey.Тпс = (ПеречислениеТактикиКлючПС)_тпс;
                TargetKey.Тпт = (ПеречислениеТактикиКлючПТ)_тпт;
                TargetKey.КонтрольЦелостности = (bool)_контрольЦелостности;
                TargetKey.Работа = (int)_работа;
                TargetKey.Задержка = (int)_задержка;
                TargetKey.Тип = (ПеречислениеТипКлюча)_тип;
                TargetKey.bFlorHold = _bFlorHold;
            }
        }
    }
}
