/*
 * Models a device block as a tree node with a fixed set of child groups: Питание, Выход12В, ВТС,
 * Тампер, 8 loops, 4 keys and 3 valves. Create builds them in that order and adds a delete item
 * and a valve-composition item to the context menu. The block type drives the valves through
 * ChangeBlockType, which shows or hides the third valve, sets the active valve count and remaps
 * valve types. Setting Тип records an undoable history command built from BduFullSnapshot captures
 * taken before and after the change, while SetTypeQuietly changes the type without history. Load
 * reads the header and parses elements through Deserialize, which rebinds the child fields; Save
 * writes the header, every child and then device-context checks.
 */
using Constructor.UI;
using Constructor.UIForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.TreeItems
{
    [Serializable]
    [Description("m_текстБДУ")]
    [DisplayName("m_имяБДУ")]
    public class БлокДымоудаления : BaseDevClass
    {
        /// <summary>
        /// Child groups are created in Create and rebound from Items by Deserialize after loading.
        /// Later methods use these fields, so each must point at the object that is actually in
        /// Items.
        /// </summary>
        public Шлейфы shs;
        private Клапаны valves;
        public Ключи keys;
        private Питание inPow;
        private Выход12В v12;
        private ВТС vts;
        private Тампер tamper;

        /// <summary>
        /// _тип is the current block type. appliedType is written together with it everywhere the
        /// type changes, except Deserialize, which sets only _тип.
        /// </summary>
        private ПеречислениеТипБДУ _тип;
        private ПеречислениеТипБДУ appliedType;

        public БлокДымоудаления()
        {
            Create(null);
        }

        public БлокДымоудаления(BaseTreeViewItemClass tv)
        {
            Create(tv);
        }

        /// <summary>
        /// Applies the type without placing a history command. Create uses it for the default
        /// Этажный type, and the binary branch of Load uses it for the unpacked type.
        /// </summary>
        public void SetTypeQuietly(ПеречислениеТипБДУ newType)
        {
            ChangeBlockType(newType);
        }

        public ПеречислениеТипБДУ Тип
        {
            get => _тип;
            set
            {
                // Assigning the current value returns at once, so no history entry is placed and
                // the valves are left untouched.
                if (_тип == value) return;

                var targetBlock = this;
                var oldTypeValue = _тип;
                var newTypeValue = value;

                // This snapshot is taken before ChangeBlockType, so it holds valve types, tactics,
                // times and links as they were before the remap.
                var beforeSnapshot = new BduFullSnapshot(targetBlock);

                ChangeBlockType(value);

                var afterSnapshot = new BduFullSnapshot(targetBlock);

                // Undo sets the old type's valve visibility and count directly instead of calling
                // ChangeBlockType, so valve types are not remapped a second time. The before
                // snapshot then puts back each valve's saved properties and links.
                Action undoAction = () =>
                {
                    targetBlock._тип = oldTypeValue;
                    targetBlock.appliedType = oldTypeValue;
                    if (targetBlock.valves.Items.Count > 2 && targetBlock.valves.Items[2] is Клапан valve)
                        valve.Visibility = oldTypeValue == ПеречислениеТипБДУ.Этажный ? Visibility.Collapsed : Visibility.Visible;
                    targetBlock.valves.icount = (oldTypeValue == ПеречислениеТипБДУ.Этажный) ? 2 : 3;

                    beforeSnapshot.RestoreAll(targetBlock);
                };

                // Redo mirrors undo with the new type and the after snapshot, which reproduces the
                // state ChangeBlockType left behind.
                Action redoAction = () =>
                {
                    targetBlock._тип = newTypeValue;
                    targetBlock.appliedType = newTypeValue;
                    if (targetBlock.valves.Items.Count > 2 && targetBlock.valves.Items[2] is Клапан valve)
                        valve.Visibility = newTypeValue == ПеречислениеТипБДУ.Этажный ? Visibility.Collapsed : Visibility.Visible;
                    targetBlock.valves.icount = (newTypeValue == ПеречислениеТипБДУ.Этажный) ? 2 : 3;

                    afterSnapshot.RestoreAll(targetBlock);
                };

                // Any type other than Этажный is labelled Технический.
                ConfigHistoryManager.PlaceCommand(
                    $"изменения типа БДУ \"{targetBlock.ItemText}\" на {(newTypeValue == ПеречислениеТипБДУ.Этажный ? "Этажный" : "Технический")}",
                    undoAction,
                    redoAction,
                    targetBlock.IconImage
                );
            }
        }

        /// <summary>
        /// Runs in order: store the type, show or hide the third valve, set the active valve count,
        /// remap valve types, reassign each valve's tactic, then refresh the valves' display name.
        /// </summary>
        private void ChangeBlockType(ПеречислениеТипБДУ type)
        {
            _тип = type;
            appliedType = type;
            // Each index access is guarded by a count check and a type check, so a valves list
            // shorter than three, or a non-Клапан item, is skipped rather than throwing.
            if (valves.Items.Count > 2 && valves.Items[2] is Клапан visValve)
                visValve.Visibility = type == ПеречислениеТипБДУ.Этажный ? Visibility.Collapsed : Visibility.Visible;

            // Example: Этажный gives icount 2. Технический, or any other value, gives 3.
            valves.icount = (type == ПеречислениеТипБДУ.Этажный) ? 2 : 3;

            // For Этажный the third valve is set to Отключен. The first valve goes from Отключен
            // to Этажный, and the second from ТехВент to Этажный. Valves of any other type keep
            // their type.
            if (type == ПеречислениеТипБДУ.Этажный)
            {
                if (valves.Items.Count > 2 && valves.Items[2] is Клапан v3)
                    v3.Тип = ПеречислениеТипКлапана.Отключен;

                if (valves.Items.Count > 0 && valves.Items[0] is Клапан v1 && v1.Тип == ПеречислениеТипКлапана.Отключен)
                    v1.Тип = ПеречислениеТипКлапана.Этажный;

                if (valves.Items.Count > 1 && valves.Items[1] is Клапан v2 && v2.Тип == ПеречислениеТипКлапана.ТехВент)
                    v2.Тип = ПеречислениеТипКлапана.Этажный;
            }
            else if (type == ПеречислениеТипБДУ.Технический)
            {
                // For Технический the second and third valves are forced to ТехВент and ТехНагрев,
                // and the first valve keeps its type.
                if (valves.Items.Count > 1 && valves.Items[1] is Клапан v2)
                    v2.Тип = ПеречислениеТипКлапана.ТехВент;
                if (valves.Items.Count > 2 && valves.Items[2] is Клапан v3)
                    v3.Тип = ПеречислениеТипКлапана.ТехНагрев;
            }

            // Assigning each valve's Тактика to itself runs its setter again after the type
            // changes above.
            for (int i = 0; i < valves.Items.Count; i++)
            {
                if (valves.Items[i] is Клапан valve)
                    valve.Тактика = valve.Тактика;
            }
            valves.UpdateDisplayName();
        }

        /// <summary>
        /// Callback for LoadCfg.ParseFile, called with each element name and value. It returns
        /// false for names it does not handle. Тип is written to _тип only, with no valve
        /// remapping.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = LoadCfg.ParseElement(value) as string;
            else if (name == "DeviceAddress")
                DeviceAddress = (int)LoadCfg.ParseElement(value);
            else if (name == "Тип")
                _тип = (ПеречислениеТипБДУ)LoadCfg.ParseElement(value);
            else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
                v12 = (Выход12В)FileHelper.FindNodeObject(Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(Items, SerializeContextType.Питание);
                shs = (Шлейфы)FileHelper.FindNodeObject(Items, SerializeContextType.Шлейфы);
                keys = (Ключи)FileHelper.FindNodeObject(Items, SerializeContextType.Ключи);
                valves = (Клапаны)FileHelper.FindNodeObject(Items, SerializeContextType.Клапаны);

                // When no Питание node is found, a new one is inserted at index 0, matching the
                // position Create gives it.
                if (inPow == null)
                    Items.Insert(0, inPow = new Питание(this));

                // Only the third valve's visibility is reapplied from the loaded type here; icount
                // and valve types are not changed in this branch.
                if (valves.Items.Count > 2 && valves.Items[2] is Клапан valve)
                    valve.Visibility = _тип == ПеречислениеТипБДУ.Этажный ? Visibility.Collapsed : Visibility.Visible;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Clearing Items drops the default children that Create added, so only the children
        /// produced while parsing remain.
        /// </summary>
        public void Load(bool binSerialize)
        {
            Items.Clear();

            if (binSerialize)
            {
                // The binary header holds a name read with length 16, a one-byte address and a
                // packed bit field; the block type is unpacked from that field and applied
                // quietly.
                Наименование = LoadCfg.ReadString(16);
                DeviceAddress = LoadCfg.ReadUInt8();
                BitField64 bits = LoadCfg.ExtractData();
                SetTypeQuietly(bits.Unpack<ПеречислениеТипБДУ>());
            }

            LoadCfg.ParseFile(Deserialize);
            Тип = Тип;
        }

        /// <summary>
        /// Type change is allowed only when the first three valve items are all Клапан and each
        /// reports CanChangeType; in every other case false is passed on.
        /// </summary>
        public void UpdateCanChangeType()
        {
            bool canChange = false;
            if (valves.Items[0] is Клапан v1 && valves.Items[1] is Клапан v2 && valves.Items[2] is Клапан v3)
                canChange = v1.CanChangeType && v2.CanChangeType && v3.CanChangeType;

            CanChangeUpdate(canChange);
        }

        /// <summary>
        /// Writes the name with length 16, the address cast to a byte and Тип, then each child
        /// recursively. It then runs a device-context check on every child group, plus a
        /// valve-specific check on valves.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);
            SaveCfg.PutElement("Тип", Тип);

            for (int i = 0; i < Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);

            SaveCfg.CheckDeviceContext(shs);
            SaveCfg.CheckDeviceContext(keys);
            SaveCfg.CheckDeviceContext(valves);
            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);
            SaveCfg.CheckValveDeviceContext(valves);
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// Shared by both constructors. Питание goes first in Items, and ItemText is generated only
        /// after the children exist. The valve-composition item is inserted at index 0, so it
        /// appears above the delete item.
        /// </summary>
        private void Create(BaseTreeViewItemClass tv)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.БДУ;
            Parent_item = tv;

            shs = new Шлейфы(this, 8);
            valves = new Клапаны(this, 3);
            keys = new Ключи(this, 4);
            inPow = new Питание(this);
            v12 = new Выход12В(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

            Items.Add(inPow);
            Items.Add(v12);
            Items.Add(vts);
            Items.Add(tamper);
            Items.Add(shs);
            Items.Add(keys);
            Items.Add(valves);

            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            ContextMenu = new ContextMenu();
            MenuItem mi = new MenuItem
            {
                Icon = Application.Current.Resources["m_imgDelete_16x16"],
                Header = Application.Current.Resources["m_имяУдалить"]
            };
            mi.Click += MiDelete_Click;
            ContextMenu.Items.Add(mi);

            MenuItem miConfig = new MenuItem();
            miConfig.Header = "Состав клапанов...";
            miConfig.Click += MiConfig_Click;
            ContextMenu.Items.Insert(0, miConfig);

            // This must come after valves is created, because ChangeBlockType reads valves.Items.
            // It hides the third valve and sets icount to 2.
            SetTypeQuietly(ПеречислениеТипБДУ.Этажный);
        }

        /// <summary>
        /// Each child group removes itself from the desk before the block leaves its parent's
        /// Items. With no parent, only the desk removals happen. The ribbon buttons are
        /// re-evaluated afterwards.
        /// </summary>
        public void RemoveSelf()
        {
            shs.RemoveSelfFromDesk();
            keys.RemoveSelfFromDesk();
            valves.RemoveSelfFromDesk();
            v12.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();

            Parent_item?.Items.Remove(this);

            ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
        }

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            // Passes RemoveSelf and a snapshot of the current loops, keys and valves to the shared
            // delete workflow.
            ExecuteBlockDeleteWorkflow(
                RemoveSelf,
                new BduFullSnapshot(this)
            );
        }

        /// <summary>
        /// Snapshots the block and opens the modal valve configuration dialog over the valves, keys
        /// and loops. A history command is placed only when ShowDialog returns true, and its undo
        /// and redo restore the before and after snapshots.
        /// </summary>
        public void MiConfig_Click(object sender, RoutedEventArgs e)
        {
            var targetBlock = this;

            var linkedControls = keys.Items.Cast<BaseDevContextClass>().ToList();
            var availableLoops = shs.Items.Cast<BaseDevContextClass>().ToList();
            // Cast throws InvalidCastException if any item in valves is not a Клапан. The two
            // casts above throw the same way for items that are not BaseDevContextClass.
            var targetValves = valves.Items.Cast<Клапан>().ToList();

            var snapshotBeforeDialog = new BduFullSnapshot(targetBlock);

            bool? result = new Constructor.UIForms.ValveConfigWindow(targetValves, linkedControls, availableLoops)
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();

            if (result == true)
            {
                var snapshotAfterDialog = new BduFullSnapshot(targetBlock);

                // The valve icon is passed only when the resource key exists; otherwise null is
                // passed.
                ConfigHistoryManager.PlaceCommand(
                    $"настройки состава клапанов блока \"{targetBlock.ItemText}\"",
                    () => {
                        snapshotBeforeDialog.RestoreAll(targetBlock);
                    },
                    () => {
                        snapshotAfterDialog.RestoreAll(targetBlock);
                    },
                    Application.Current.Resources.Contains("m_imgValve_16x16")
                        ? Application.Current.Resources["m_imgValve_16x16"] as System.Windows.Media.ImageSource : null
                );

                valves.UpdateDisplayName();
            }
        }
        /// <summary>
        /// Captures every Шлейф in shs, Ключ in keys and Клапан in valves at construction, and
        /// items of other types are skipped. RestoreAll restores into the block it is given, while
        /// Restore uses the block captured here; both run the same sequence.
        /// </summary>
        public class BduFullSnapshot : IDeepBlockSnapshot
        {
            private readonly БлокДымоудаления _bdu;

            private readonly List<Шлейф.LoopStateSnapshot> _loops = new List<Шлейф.LoopStateSnapshot>();
            private readonly List<Ключ.KeyStateSnapshot> _keys = new List<Ключ.KeyStateSnapshot>();

            private readonly List<ValveStateSnapshot> _valves = new List<ValveStateSnapshot>();

            public BduFullSnapshot(БлокДымоудаления bdu)
            {
                _bdu = bdu;
                // A null block leaves all three lists empty, and Restore then returns at once.
                if (bdu == null) return;

                foreach (var child in bdu.shs.Items)
                    if (child is Шлейф loop)
                        _loops.Add(new Шлейф.LoopStateSnapshot(loop));

                foreach (var child in bdu.keys.Items)
                    if (child is Ключ key)
                        _keys.Add(new Ключ.KeyStateSnapshot(key));

                foreach (var child in bdu.valves.Items)
                    if (child is Клапан valve)
                        _valves.Add(new ValveStateSnapshot(valve));
            }

            public void RestoreAll(БлокДымоудаления bdu)
            {
                // The sequence is: valve links first, then loops and keys, then valve properties,
                // and finally the valves' display name.
                foreach (var v in _valves) v.RestoreLinks();

                foreach (var loop in _loops) loop.Restore();
                foreach (var key in _keys) key.Restore();

                foreach (var v in _valves) v.RestoreProperties();
                bdu.valves.UpdateDisplayName();
            }

            public void Restore()
            {
                if (_bdu == null) return;

                foreach (var v in _valves) v.RestoreLinks();

                foreach (var loop in _loops) loop.Restore();
                foreach (var key in _keys) key.Restore();

                foreach (var v in _valves) v.RestoreProperties();
                _bdu.valves.UpdateDisplayName();
            }

            /// <summary>
            /// Holds a valve's type, tactic, work time, delay, and the objects tagged on its six
            /// linked accessors. A Tag that is not a BaseDevContextClass is stored as null.
            /// </summary>
            private class ValveStateSnapshot
            {
                public Клапан TargetValve { get; }
                public ПеречислениеТипКлапана Тип { get; }
                public ПеречислениеТактикиКлапана Тактика { get; }
                public int ВремяРаботы { get; }
                public int Задержка { get; }

                public BaseDevContextClass TagШСОткр { get; }
                public BaseDevContextClass TagШСЗакр { get; }
                public BaseDevContextClass TagКлючРелеОткр { get; }
                public BaseDevContextClass TagКлючРелеЗакр { get; }
                public BaseDevContextClass TagКлючРеле22Нагр { get; }
                public BaseDevContextClass TagКлючРеле22Вент { get; }

                public ValveStateSnapshot(Клапан valve)
                {
                    TargetValve = valve;
                    Тип = valve.Тип;
                    Тактика = valve.Тактика;
                    ВремяРаботы = valve.ВремяРаботы;
                    Задержка = valve.Задержка;

                    TagШСОткр = valve.ШСОткр.Tag as BaseDevContextClass;
                    TagШСЗакр = valve.ШСЗакр.Tag as BaseDevContextClass;
                    TagКлючРелеОткр = valve.КлючРелеОткр.Tag as BaseDevContextClass;
                    TagКлючРелеЗакр = valve.КлючРелеЗакр.Tag as BaseDevContextClass;
                    TagКлючРеле22Нагр = valve.КлючРеле22Нагр.Tag as BaseDevContextClass;
                    TagКлючРеле22Вент = valve.КлючРеле22Вент.Tag as BaseDevContextClass;
                }

                /// <summary>
                /// Each accessor is re-linked through ChangeAccessorData with its saved tag, null
                /// included.
                /// </summary>
                public void RestoreLinks()
                {
                    TargetValve.ChangeAccessorData(TargetValve.ШСОткр, TagШСОткр);
                    TargetValve.ChangeAccessorData(TargetValve.ШСЗакр, TagШСЗакр);
                    TargetValve.ChangeAccessorData(TargetValve.КлючРелеОткр, TagКлючРелеОткр);
                    TargetValve.ChangeAccessorData(TargetValve.КлючРелеЗакр, TagКлючРелеЗакр);
                    TargetValve.ChangeAccessorData(TargetValve.КлючРеле22Нагр, TagКлючРеле22Нагр);
                    TargetValve.ChangeAccessorData(TargetValve.КлючРеле22Вент, TagКлючРеле22Вент);
                }

                /// <summary>
                /// Тип is assigned before Тактика, so the tactic setter runs with the restored type
                /// already in place.
                /// </summary>
                public void RestoreProperties()
                {
                    TargetValve.ВремяРаботы = ВремяРаботы;
                    TargetValve.Задержка = Задержка;
                    TargetValve.Тип = Тип;
                    TargetValve.Тактика = Тактика;
                }
            }
        }
    }
}
