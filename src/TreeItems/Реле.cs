/*
 * Represents one relay node of a configuration tree. It holds a type, two timing values, five
 * tactic enums and a hold flag, and rebuilds its tree label after each property change. Load fills
 * the fields either by unpacking a binary record or through ParseFile with Deserialize as the
 * per-element callback. Save writes them back in the same order and widths, after copying timings
 * from an enclosing Клапан. A context-menu command copies this relay's settings onto differing
 * sibling relays and records undo/redo through ConfigHistoryManager using per-relay snapshots.
 */
using Constructor.UI;
using Constructor.UIForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using static Constructor.UI.LoadCfg;
using static Constructor.UI.SaveCfg;

namespace Constructor.TreeItems
{
    /// <summary>
    /// Tree node for a single relay. Each setter below calls TreeNameUpdate, so a change to any
    /// setting refreshes the visible label.
    /// </summary>
    [DisplayName("m_имяРеле")]
    public class Реле : BaseDevContextClass
    {
        /// <summary>
        /// Relay index shown in the label and saved with 4 bits, so the binary branch of Load can
        /// only return values 0..15.
        /// </summary>
        public int inum;

        #region Реле
        /// <summary>
        /// Тип is kept in a dependency property rather than a field. Its CLR setter still calls
        /// TreeNameUpdate, but a binding that writes through SetValue directly skips that call.
        /// </summary>
        public readonly static DependencyProperty ТипProperty = DependencyProperty.Register("Тип", typeof(ПеречислениеТипРеле), typeof(Реле));

        /// <summary>
        /// Read-only view of inum.
        /// </summary>
        public int _inum
        {
            get => inum;
        }

        /// <summary>
        /// Saved with 9 bits, so values 0..511 survive the binary round trip.
        /// </summary>
        private int _Задержка;
        [Description("m_текстРелеЗадержка")]
        [Display(Name = "m_имяРелеЗадержка")]
        public int Задержка
        {
            get => _Задержка; set
            {
                _Задержка = value;
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Saved with 9 bits like Задержка. Save overwrites it for smoke-removal relays under a
        /// Клапан.
        /// </summary>
        private int _Работа;
        [Description("m_текстРелеРабота")]
        [Display(Name = "m_имяРелеРабота")]
        public int Работа
        {
            get => _Работа; set
            {
                _Работа = value;
                TreeNameUpdate();
            }
        }

        public ПеречислениеТипРеле Тип
        {
            get => (ПеречислениеТипРеле)GetValue(ТипProperty);
            set
            {
                SetValue(ТипProperty, value);
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиРелеПТ _Тпт;
        public ПеречислениеТактикиРелеПТ Тпт
        {
            get => _Тпт; set
            {
                _Тпт = value;
                TreeNameUpdate();
            }
        }

        public ПеречислениеТактикиРелеПС _Тпс;
        public ПеречислениеТактикиРелеПС Тпс
        {
            get => _Тпс; set
            {
                _Тпс = value;
                TreeNameUpdate();
            }
        }

        public ПеречислениеТактикиРелеТехн _Ттехн;
        public ПеречислениеТактикиРелеТехн Ттехн
        {
            get => _Ттехн; set
            {
                _Ттехн = value;
                TreeNameUpdate();
            }
        }

        public ПеречислениеТактикиРелеДУ _Тду;
        public ПеречислениеТактикиРелеДУ Тду
        {
            get => _Тду; set
            {
                _Тду = value;
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Has no property. Only Load, Save, the distribute command and snapshot restore change it,
        /// and it is stored under the key ЭтажныйНаУдержание.
        /// </summary>
        private bool bFlorHold;

        public ПеречислениеТактикиРелеОС _Тос;
        public ПеречислениеТактикиРелеОС Тос
        {
            get => _Тос; set
            {
                _Тос = value;
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Callback for ParseFile that maps one element name to a field, casting the parsed value
        /// directly to the field's type. The hold flag is instead parsed from a string. The
        /// context-type name or the end-node marker only refreshes the label.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = (string)LoadCfg.ParseElement(value);

            else if (name == "Тип")
                Тип = (ПеречислениеТипРеле)LoadCfg.ParseElement(value);

            else if (name == "inum")
                inum = (int)(LoadCfg.ParseElement(value));

            else if (name == "Задержка")
                Задержка = (int)(LoadCfg.ParseElement(value));

            else if (name == "Работа")
                Работа = (int)(LoadCfg.ParseElement(value));

            else if (name == "Тпт")
                Тпт = (ПеречислениеТактикиРелеПТ)(LoadCfg.ParseElement(value));

            else if (name == "Тпс")
                Тпс = (ПеречислениеТактикиРелеПС)(LoadCfg.ParseElement(value));

            else if (name == "Ттехн")
                Ттехн = (ПеречислениеТактикиРелеТехн)(LoadCfg.ParseElement(value));

            else if (name == "Тду")
                Тду = (ПеречислениеТактикиРелеДУ)(LoadCfg.ParseElement(value));

            else if (name == "Тос")
                Тос = (ПеречислениеТактикиРелеОС)(LoadCfg.ParseElement(value));

            else if (name == "ЭтажныйНаУдержание")
                bFlorHold = bool.Parse(LoadCfg.ParseElement(value) as String);

            else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
                TreeNameUpdate();

            else return false;
            // Reached for every recognised name. False above tells the caller the name was not
            // handled.
            return true;
        }

        /// <summary>
        /// Items is cleared first so that children read again by ParseFile are not added on top of
        /// the old ones. ParseFile runs whether or not the binary record was read.
        /// </summary>
        public void Load(bool binSerialize)
        {
            Items.Clear();
            if (binSerialize)
            {
                // The 16-character name and the bit widths below follow the order and widths
                // passed to PutElement in Save.
                Наименование = LoadCfg.ReadString(16);
                BitField64 data = LoadCfg.ExtractData();
                inum = data.Unpack(4);
                Тип = data.Unpack<ПеречислениеТипРеле>();
                Задержка = data.Unpack(9);
                Работа = data.Unpack(9);
                Тпт = data.Unpack<ПеречислениеТактикиРелеПТ>();
                Тпс = data.Unpack<ПеречислениеТактикиРелеПС>();
                Ттехн = data.Unpack<ПеречислениеТактикиРелеТехн>();
                Тду = data.Unpack<ПеречислениеТактикиРелеДУ>();
                Тос = data.Unpack<ПеречислениеТактикиРелеОС>();
                bFlorHold = data.Unpack(1) != 0;
            }
            ParseFile(Deserialize);
        }

        /// <summary>
        /// Before writing, a smoke-removal relay whose parent is a valve context under a Клапан
        /// takes its timings from that valve. Example: an Этажный valve with ВремяРаботы 30 and
        /// tactic НаУдержание gives Работа 30, Задержка 0 and bFlorHold true.
        /// </summary>
        public void Save()
        {
            // Синхронизация полей реле дымоудаления с таймерами родительского клапана
            if (Тип == ПеречислениеТипРеле.РелеДымоудаления && ParentAccessor is BaseValveContextClass valveContext && valveContext.ParentAccessor is Клапан Кл)
            {
                // Cleared first so the flag stays true only for an Этажный valve with tactic
                // НаУдержание.
                bFlorHold = false;
                if (Кл.Тип == ПеречислениеТипКлапана.Этажный)
                {
                    Работа = Кл.ВремяРаботы;
                    Задержка = 0;
                    if (Кл.Тактика == ПеречислениеТактикиКлапана.НаУдержание)
                        bFlorHold = true;
                }
                else if (Кл.Тип == ПеречислениеТипКлапана.ДвериЭтажомНадДверью || Кл.Тип == ПеречислениеТипКлапана.ДвериЭтажомНадПроемом)
                {
                    // Door-type valves pass only their delay, and the run time is zeroed.
                    Задержка = Кл.Задержка;
                    Работа = 0;
                }
                else
                {
                    // Any other valve type copies both timings.
                    Работа = Кл.ВремяРаботы;
                    Задержка = Кл.Задержка;
                }
            }

            OpenRootObject(this);
            PutElement("Наименование", Наименование, 16);
            PutElement("inum", inum, 4); // для корректной перенумерации реле
            PutElement("Тип", Тип);
            PutElement("Задержка", Задержка, 9);
            PutElement("Работа", Работа, 9);
            PutElement("Тпт", Тпт);
            PutElement("Тпс", Тпс);
            PutElement("Ттехн", Ттехн);
            PutElement("Тду", Тду);
            PutElement("Тос", Тос);
            PutElement("ЭтажныйНаУдержание", bFlorHold);

            // Children are written inside the relay's root object, before CloseRootObject ends it.
            for (int i = 0; i < Items.Count; i++)
                SaveRecursive((BaseTreeViewItemClass)Items[i]);
            CloseRootObject();
        }
        #endregion
        /// <summary>
        /// Assigns Save as the serialize delegate and sets inum before the first TreeNameUpdate, so
        /// the initial label already carries the index.
        /// </summary>
        public Реле(BaseTreeViewItemClass parent_item, int inum) : base(EnaStatus.Включен, null)
        {
            serialize = Save;
            contextType = SerializeContextType.Реле;
            Parent_item = parent_item;
            this.inum = inum;
            Tag = this;
            Задержка = 0;
            Работа = 0;
            TreeNameUpdate();

            IconImage = ImageHelper.GetResourceImageSource("m_imgRele16x16");
            FontWeight = FontWeights.Normal;
            ContextMenu = new ContextMenu();
            MenuItem mi = new MenuItem
            {
                Icon = Application.Current.Resources["m_imgDistribute_16x16"],
                Header = Application.Current.Resources["m_имяРаспространить"]
            };
            mi.Click += Mi_ClickРаспространить;
            // Selecting on open makes the right-clicked relay the selected item before the command
            // runs.
            ContextMenuOpening += Реле_ContextMenuOpening;
            ContextMenu.Items.Add(mi);
        }

        private void Реле_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// Copies this relay's settings to sibling relays under the same parent. Only Реле siblings
        /// with CanChangeType true that differ in at least one field are snapshotted and changed.
        /// Example: if two of five siblings differ, the title counts 2 devices. If none differ,
        /// nothing changes and no history entry is placed.
        /// </summary>
        private void Mi_ClickРаспространить(object sender, RoutedEventArgs e)
        {
            if (Parent is BaseTreeViewItemClass parentNode)
            {
                int currentIndex = parentNode.Items.IndexOf(this);
                var backupStates = new List<RelayStateSnapshot>();
                for (int i = 0; i < parentNode.Items.Count; i++)
                {
                    if (i == currentIndex) continue;
                    if (parentNode.Items[i] is Реле targetRelay && targetRelay.CanChangeType)
                    {
                        if (targetRelay.Тос != Тос ||
                            targetRelay.Тду != Тду ||
                            targetRelay.Ттехн != Ттехн ||
                            targetRelay.Тпс != Тпс ||
                            targetRelay.Тпт != Тпт ||
                            targetRelay.Тип != Тип ||
                            targetRelay.Работа != Работа ||
                            targetRelay.Задержка != Задержка ||
                            targetRelay.bFlorHold != bFlorHold)
                        {
                            backupStates.Add(new RelayStateSnapshot(targetRelay));
                        }
                    }
                }
                if (backupStates.Count == 0)
                    return;

                int номерРеле = 0;
                // The number is read through a dynamic Адрес member. If that lookup or the cast
                // throws, it stays 0, which affects only the history title.
                try { номерРеле = (int)((dynamic)this).Адрес; } catch { }                
                string actionTitle = $"распространения параметров реле №{номерРеле} на {backupStates.Count} устр.";
                // Changes are applied once here, and PlaceCommand only records undo and redo. Redo
                // reads currentSource's properties when it runs, not the values from this moment.
                ApplyRelayParameters(backupStates, this);                
                Реле currentSource = this;
                Action undo = () =>
                {
                    foreach (var state in backupStates)
                        state.Restore();
                };
                Action redo = () =>
                {
                    ApplyRelayParameters(backupStates, currentSource);
                };
                ConfigHistoryManager.PlaceCommand(actionTitle, undo, redo, IconImage);
            }
        }

        /// <summary>
        /// Copies all nine settings from source into each snapshotted relay. Every property
        /// assignment also refreshes that relay's label.
        /// </summary>
        private static void ApplyRelayParameters(List<RelayStateSnapshot> targets, Реле source)
        {
            foreach (var state in targets)
            {
                state.TargetRelay.Тос = source.Тос;
                state.TargetRelay.Тду = source.Тду;
                state.TargetRelay.Ттехн = source.Ттехн;
                state.TargetRelay.Тпс = source.Тпс;
                state.TargetRelay.Тпт = source.Тпт;
                state.TargetRelay.Тип = source.Тип;
                state.TargetRelay.Работа = source.Работа;
                state.TargetRelay.Задержка = source.Задержка;
                state.TargetRelay.bFlorHold = source.bFlorHold;
            }
        }

        // Создаём снимок состояния реле для Undo/Redo
        private class RelayStateSnapshot
        {
            /// <summary>
            /// Relay whose earlier values this snapshot holds. The values are stored as dynamic and
            /// converted back to each property's type at runtime in Restore.
            /// </summary>
            public Реле TargetRelay { get; }
            private readonly dynamic _тос;
            private readonly dynamic _тду;
            private readonly dynamic _ттехн;
            private readonly dynamic _тпс;
            private readonly dynamic _тпт;
            private readonly dynamic _тип;
            private readonly dynamic _работа;
            private readonly dynamic _задержка;
            private readonly bool _bFlorHold;
            public RelayStateSnapshot(Реле relay)
            {
                TargetRelay = relay;
                _тос = relay.Тос;
                _тду = relay.Тду;
                _ттехн = relay.Ттехн;
                _тпс = relay.Тпс;
                _тпт = relay.Тпт;
                _тип = relay.Тип;
                _работа = relay.Работа;
                _задержка = relay.Задержка;
                _bFlorHold = relay.bFlorHold;
            }
            /// <summary>
            /// Writes the captured values back through the same setters, so labels refresh as well.
            /// </summary>
            public void Restore()
            {
                var relay = TargetRelay;
                relay.Тос = _тос;
                relay.Тду = _тду;
                relay.Ттехн = _ттехн;
                relay.Тпс = _тпс;
                relay.Тпт = _тпт;
                relay.Тип = _тип;
                relay.Работа = _работа;
                relay.Задержка = _задержка;
                relay.bFlorHold = _bFlorHold;
            }
        }


        /// <summary>
        /// Builds the label from Тип and inum through FieldNameHelper, then calls InvalidateVisual
        /// so the node is redrawn.
        /// </summary>
        private void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, inum);
            InvalidateVisual();
        }
    }
}
