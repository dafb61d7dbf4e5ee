/*
 * Models one valve node in the tree and manages its six slots, each of which can bind one device
 * from the enclosing БлокДымоудаления to the valve. Setting Тип or Тактика runs ChangeValveTactic,
 * which shows the slots the type needs and hands free devices of the block to empty shown slots.
 * It hides and unbinds the rest, then sets the type and tactic of each bound device.
 * ChangeAccessorData keeps a two-way link: a slot's Tag points to its device, and the device's
 * ParentAccessor points back to the slot. Loading fills the slots and fields without running the
 * binding, which runs once at the node's end marker; Save writes the values in the order binary
 * Load reads them.
 */
namespace Constructor.TreeItems
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using System.Windows.Controls;
    using Constructor.UI;
    using Constructor.UIForms;

    [DisplayName("m_имяКлапан")]
    public class Клапан : BaseDevContextClass
    {
        /// <summary>
        /// ШСОткр and ШСЗакр take devices from the block's shs list, and the four key slots take
        /// them from its keys list, chosen by the isLoop argument in ChangeValveTactic.
        /// </summary>
        public BaseValveContextClass ШСОткр = new BaseValveContextClass("m_имяКлапанКонтрольОткрытия", AddFromValveFilters.AddToOpenMonitor);
        public BaseValveContextClass ШСЗакр = new BaseValveContextClass("m_имяКлапанКонтрольЗакрытия", AddFromValveFilters.AddToCloseMonitor);
        public BaseValveContextClass КлючРелеОткр = new BaseValveContextClass("m_имяКлапанУправлениеОткрытием", AddFromValveFilters.AddToOpenCtrl);
        public BaseValveContextClass КлючРелеЗакр = new BaseValveContextClass("m_имяКлапанУправлениеЗакрытием", AddFromValveFilters.AddToCloseCtrl);
        public BaseValveContextClass КлючРеле22Нагр = new BaseValveContextClass("m_имяТактикиРелеДУНагрев", AddFromValveFilters.AddToHeatCtrl);
        public BaseValveContextClass КлючРеле22Вент = new BaseValveContextClass("m_имяТактикиРелеДУВент", AddFromValveFilters.AddToVentilationCtrl);

        /// <summary>
        /// Stored in 10 bits in the binary form, so only values 0 to 1023 round-trip.
        /// </summary>
        public int ID
        {
            get { return (int)GetValue(ValveIDProperty); }
            set { SetValue(ValveIDProperty, value); }
        }

        public static readonly DependencyProperty ValveIDProperty = DependencyProperty.Register("ID", typeof(int), typeof(Клапан));

        private ПеречислениеТипКлапана _тип;
        /// <summary>
        /// Writing Тип rebinds the slots at once. Load and Deserialize write _тип directly, so the
        /// binding waits for the node's end marker.
        /// </summary>
        public ПеречислениеТипКлапана Тип
        {
            get { return _тип; }
            set
            {
                _тип = value;
                ChangeValveTactic(_тактика);
                TreeNameUpdate();
            }
        }

        private ПеречислениеТактикиКлапана _тактика;
        /// <summary>
        /// Same as Тип: a write rebinds the slots at once, while the loaders write _тактика so the
        /// binding waits for the end marker.
        /// </summary>
        public ПеречислениеТактикиКлапана Тактика
        {
            get { return _тактика; }
            set
            {
                _тактика = value;
                ChangeValveTactic(_тактика);
                TreeNameUpdate();
            }
        }

        /// <summary>
        /// Shows or hides each slot for the current Тип and Тактика, binds free block devices to
        /// empty shown slots, and then sets the type fields of every bound device.
        /// </summary>
        private void ChangeValveTactic(ПеречислениеТактикиКлапана Тактика)
        {
            // The block may be the direct parent or the grandparent. With neither, slots are still
            // shown or hidden, but no free device is picked.
            var блокБДУ = Parent_item as БлокДымоудаления ?? Parent_item?.Parent_item as БлокДымоудаления;
            // The open and close keys of a Технический block get tactic ГлКлапан. Those of any other
            // block, or with no block found, get Клапан.
            bool isTechnicalBlock = блокБДУ != null && блокБДУ.Тип == ПеречислениеТипБДУ.Технический;

            // isAllowed decides whether the slot is shown or hidden; isLoop decides whether a free
            // device comes from the block's shs list or its keys list.
            Action<BaseValveContextClass, bool, bool> AddRemove = (valcont, isAllowed, isLoop) =>
            {
                if (valcont == null) return;
                if (isAllowed)
                {
                    valcont.Visibility = Visibility.Visible;

                    // A slot that already has a device keeps it. Otherwise it takes the first item
                    // of the list whose ParentAccessor is null, that is, one not bound to any
                    // slot. If none is free, the slot stays empty.
                    if (valcont.Tag == null && блокБДУ != null)
                    {
                        // Поиск незанятых контекстов
                        BaseDevContextClass first = null;
                        if (isLoop)
                        {
                            foreach (var c in блокБДУ.shs.Items)
                            {
                                if (c is BaseDevContextClass ctx && ctx.ParentAccessor == null)
                                {
                                    first = ctx;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var c in блокБДУ.keys.Items)
                            {
                                if (c is BaseDevContextClass ctx && ctx.ParentAccessor == null)
                                {
                                    first = ctx;
                                    break;
                                }
                            }
                        }
                        if (first != null)
                        {
                            valcont.Tag = first;
                        }
                    }

                    if (valcont.Tag is BaseDevContextClass device)
                    {
                        // For example, BaseName "A" and device text "K1" give "A(K1)". An empty
                        // slot shows "A(...)" and no icon.
                        valcont.ItemText = valcont.BaseName + "(" + device.ItemText + ")";
                        valcont.IconImage = device.IconImage;
                        device.ParentAccessor = valcont;
                    }
                    else
                    {
                        valcont.ItemText = valcont.BaseName + "(...)";
                        valcont.IconImage = null;
                    }

                    // A null ParentAccessor means the slot is not yet among this valve's Items, so
                    // it is added only once however often the method runs.
                    if (valcont.ParentAccessor == null) Items.Add(valcont);
                    valcont.ParentAccessor = this;
                }
                else
                {
                    // The bound Шлейф or Ключ is set to Отключен before the slot releases it, so a
                    // device freed by a type change ends up switched off.
                    valcont.Visibility = Visibility.Collapsed;

                    if (valcont.Tag is Шлейф loop) loop.Тип = ПеречислениеТипШлейфа.Отключен;
                    else if (valcont.Tag is Ключ key) key.Тип = ПеречислениеТипКлюча.Отключен;

                    ChangeAccessorData(valcont, null);
                }

                // These notifications fire once per slot, so six times for each run of the method.
                PropertyNotify("Тип");
                PropertyNotify("Тактика");
                PropertyNotify(nameof(IsSelected));
            };


            // All flags start false, so a Тип that matches no case below hides and unbinds all six
            // slots.
            bool isCloseMonitorActive = false;
            bool isOpenMonitorActive = false;
            bool isOpenKeyActive = false;
            bool isCloseKeyActive = false;
            bool isVentKeyActive = false;
            bool isHeaterKeyActive = false;

            switch (Тип)
            {
                case ПеречислениеТипКлапана.ТехВент:
                    isVentKeyActive = true;
                    break;

                case ПеречислениеТипКлапана.ТехНагрев:
                    isHeaterKeyActive = true;
                    break;

                case ПеречислениеТипКлапана.Этажный:
                case ПеречислениеТипКлапана.ТехВытяжной:
                case ПеречислениеТипКлапана.ТехПриточный:
                    // ТехВытяжной and ТехПриточный force РеверсивныйСЭД through the field, which
                    // does not re-enter this method through the setter. This leaves the two tactic
                    // exceptions below able to apply only to Этажный.
                    if (Тип != ПеречислениеТипКлапана.Этажный)
                    {
                        _тактика = ПеречислениеТактикиКлапана.РеверсивныйСЭД;
                        PropertyNotify(nameof(Тактика));
                    }
                    isOpenMonitorActive = isCloseMonitorActive = isOpenKeyActive = isCloseKeyActive = true;
                    // НаУдержание needs no open relay. НаОткрывание needs no close relay.
                    if (this.Тактика == ПеречислениеТактикиКлапана.НаУдержание) isOpenKeyActive = false;
                    else if (this.Тактика == ПеречислениеТактикиКлапана.НаОткрывание) isCloseKeyActive = false;
                    break;
            }

            // Every slot goes through AddRemove before the sync below. Hidden slots have a null
            // Tag by then, so the sync only touches devices bound to shown slots.
            AddRemove(ШСОткр, isOpenMonitorActive, true);
            AddRemove(ШСЗакр, isCloseMonitorActive, true);
            AddRemove(КлючРелеОткр, isOpenKeyActive, false);
            AddRemove(КлючРелеЗакр, isCloseKeyActive, false);
            AddRemove(КлючРеле22Вент, isVentKeyActive, false);
            AddRemove(КлючРеле22Нагр, isHeaterKeyActive, false);

            // Синхронизация типов
            if (ШСОткр.Tag is Шлейф openMonitor) { openMonitor.Тип = ПеречислениеТипШлейфа.Технологический; openMonitor.Тшст = ПеречислениеТактикиШСТ.КонтрольПоложения; openMonitor.КонтрольПоложенияШСТ = ПеречислениеКонтрольПоложенияШСТ.Открытия; }
            if (ШСЗакр.Tag is Шлейф closeMonitor) { closeMonitor.Тип = ПеречислениеТипШлейфа.Технологический; closeMonitor.Тшст = ПеречислениеТактикиШСТ.КонтрольПоложения; closeMonitor.КонтрольПоложенияШСТ = ПеречислениеКонтрольПоложенияШСТ.Закрытия; }
            if (КлючРелеОткр.Tag is Ключ openKey) { openKey.Тип = ПеречислениеТипКлюча.КлючДымоудаления; openKey.Тду = isTechnicalBlock ? ПеречислениеТактикиКлючДУ.ГлКлапан : ПеречислениеТактикиКлючДУ.Клапан; }
            if (КлючРелеЗакр.Tag is Ключ closeKey) { closeKey.Тип = ПеречислениеТипКлюча.КлючДымоудаления; closeKey.Тду = isTechnicalBlock ? ПеречислениеТактикиКлючДУ.ГлКлапан : ПеречислениеТактикиКлючДУ.Клапан; }
            if (КлючРеле22Вент.Tag is Ключ ventKey) { ventKey.Тип = ПеречислениеТипКлюча.КлючДымоудаления; ventKey.Тду = ПеречислениеТактикиКлючДУ.Вент; }
            if (КлючРеле22Нагр.Tag is Ключ heaterKey) { heaterKey.Тип = ПеречислениеТипКлюча.КлючДымоудаления; heaterKey.Тду = ПеречислениеТактикиКлючДУ.Нагрев; }
        }

        /// <summary>
        /// True when every slot that the type needs has a device. For example, an Этажный valve
        /// with НаУдержание, both loops and only the close key bound counts as equipped. A Тип
        /// outside the switch gives false.
        /// </summary>
        public bool IsEquipped
        {
            get
            {
                switch (_тип)
                {
                    case ПеречислениеТипКлапана.Этажный:
                    case ПеречислениеТипКлапана.ТехВытяжной:
                    case ПеречислениеТипКлапана.ТехПриточный:
                        // The relays follow the slots ChangeValveTactic shows: НаУдержание needs
                        // no open relay, НаОткрывание no close relay. Both loops are always needed.
                        return ШСОткр.Tag != null && ШСЗакр.Tag != null && (КлючРелеОткр.Tag != null || Тактика == ПеречислениеТактикиКлапана.НаУдержание) && (КлючРелеЗакр.Tag != null || Тактика == ПеречислениеТактикиКлапана.НаОткрывание);
                    case ПеречислениеТипКлапана.ТехНагрев:
                        return КлючРеле22Нагр.Tag != null;
                    case ПеречислениеТипКлапана.ТехВент:
                        return КлючРеле22Вент.Tag != null;
                }
                return false;
            }
        }

        /// <summary>
        /// Binds intag to the slot, or unbinds the slot when intag is null. The old device is
        /// always released first.
        /// </summary>
        public void ChangeAccessorData(BaseValveContextClass valcont, BaseDevContextClass intag)
        {
            // Clearing the old device's back link makes it count as free again for the search in
            // ChangeValveTactic.
            if (valcont != null && valcont.Tag != null)
            {
                // Отключить связку в свойствах атрибуту типа устройства
                if (valcont.Tag is BaseDevContextClass device)
                {
                    device.ParentAccessor = null;
                }
            }

            valcont.Tag = intag;

            if (intag != null)
            {
                FieldNameHelper.GetLocalizedDisplayName(valcont);
                valcont.ItemText = valcont.BaseName + "(" + intag.ItemText + ")";
                valcont.IconImage = intag.IconImage;

                // The slot is added to Items only when it is not yet attached to this valve, so
                // rebinding never duplicates it.
                if (valcont.ParentAccessor == null) Items.Add(valcont);

                valcont.ParentAccessor = this;
                // Установить связку в свойствах атрибуту типа устройства
                intag.ParentAccessor = valcont;
                // The valve node is expanded so that the newly bound slot shows in the tree.
                IsExpanded = true;
            }
            else // Цель не выбрана, убрать параметр из структуры
            {
                // With no target, the slot leaves the tree. Its Tag is already null, so IsEquipped
                // treats it as empty.
                Items.Remove(valcont);
                valcont.ParentAccessor = null;
            }
        }

        /// <summary>
        /// Handles one named entry of the node and returns false for a name it does not know. Slot
        /// entries resolve the saved number through ElementByNum, and a number that gives no
        /// BaseDevContextClass unbinds the slot.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование") Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "ID") ID = (int)LoadCfg.ParseElement(value);
            else if (name == "Тип") _тип = (ПеречислениеТипКлапана)LoadCfg.ParseElement(value);
            else if (name == "Тактика") _тактика = (ПеречислениеТактикиКлапана)LoadCfg.ParseElement(value);
            else if (name == "ВремяРаботы") _времяРаботы = (int)LoadCfg.ParseElement(value);
            else if (name == "Задержка") _задержка = (int)LoadCfg.ParseElement(value);
            else if (name == "ШСОткр") ChangeAccessorData(ШСОткр, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (name == "ШСЗакр") ChangeAccessorData(ШСЗакр, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (name == "КлючРелеОткр") ChangeAccessorData(КлючРелеОткр, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (name == "КлючРелеЗакр") ChangeAccessorData(КлючРелеЗакр, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (name == "КлючРеле22Нагр") ChangeAccessorData(КлючРеле22Нагр, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (name == "КлючРеле22Вент") ChangeAccessorData(КлючРеле22Вент, LoadCfg.ElementByNum((int)LoadCfg.ParseElement(value)) as BaseDevContextClass);
            else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                // At the marker named after this context type or at the end-of-node marker, the
                // slots are bound once with the loaded Тип and Тактика, and the name is refreshed.
                ChangeValveTactic(_тактика);
                TreeNameUpdate();
            }
            else return false;
            return true;
        }

        /// <summary>
        /// The default of 2 fits the 9-bit field written by Save, which holds values 0 to 511.
        /// </summary>
        private int _времяРаботы = 2;

        [Display(Name = "m_имяКлапанВремяРаботы"), Description("m_текстКлапанВремяРаботы")]
        public int ВремяРаботы
        {
            get { return _времяРаботы; }
            set { _времяРаботы = value; TreeNameUpdate(); }
        }


        private int _задержка = 2;

        [Display(Name = "m_имяКлапанЗадержка"), Description("m_текстКлапанЗадержка")]
        public int Задержка
        {
            get { return _задержка; }
            set { _задержка = value; TreeNameUpdate(); }
        }

        /// <summary>
        /// In binary mode the fixed fields are read in the order Save writes them. ParseFile then
        /// runs in both modes, so named entries can still override the values and the end marker
        /// can trigger the binding.
        /// </summary>
        public void Load(bool binSerialize)
        {
            if (binSerialize)
            {
                // The name is read with 16 as its size argument, the same 16 that Save passes for
                // Наименование.
                Наименование = LoadCfg.ReadString(16);

                // Slots are restored first, so the binding at the node's end marker keeps these
                // devices instead of taking free ones.
                ChangeAccessorData(ШСОткр, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);
                ChangeAccessorData(ШСЗакр, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);
                ChangeAccessorData(КлючРелеОткр, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);
                ChangeAccessorData(КлючРелеЗакр, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);
                ChangeAccessorData(КлючРеле22Нагр, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);
                ChangeAccessorData(КлючРеле22Вент, LoadCfg.ElementByNum((short)LoadCfg.ReadUInt16()) as BaseDevContextClass);

                // Packed layout, in order: ID in 10 bits, Тип, Тактика, then ВремяРаботы and
                // Задержка in 9 bits each. Unpacking must follow exactly this order.
                BitField64 deviceConfig = LoadCfg.ExtractData();
                ID = deviceConfig.Unpack(10);
                // Тип and Тактика go to the fields, as in Deserialize; slots bind once, at the
                // node's end marker, with the loaded tactic.
                _тип = deviceConfig.Unpack<ПеречислениеТипКлапана>();
                _тактика = deviceConfig.Unpack<ПеречислениеТактикиКлапана>();

                // These go through the setters, so each also refreshes the tree name.
                ВремяРаботы = deviceConfig.Unpack(9);
                Задержка = deviceConfig.Unpack(9);
            }
            // After binary reading, this parse still reaches the end marker that runs
            // ChangeValveTactic.
            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// Only a Ключ or a Реле takes the timing. Any other Tag, null included, is ignored.
        /// </summary>
        private void SetValveDepsTiming(object tagdep, int work, int delay)
        {
            if (tagdep is Ключ key)
            {
                key.Работа = work;
                key.Задержка = delay;
            }
            else if (tagdep is Реле rel)
            {
                rel.Работа = work;
                rel.Задержка = delay;
            }
        }

        /// <summary>
        /// Copies the timing of every valve under node into the keys and relays bound to its
        /// slots. A block writes its keys before its valves, so this runs before anything is saved.
        /// </summary>
        public static void SetAllValveDepsTiming(ItemsControl node)
        {
            // The walk is depth first over ItemsControl children and stops at each Клапан, whose
            // own Items are not searched.
            foreach (var item in node.Items)
            {
                if (item is Клапан valve)
                    valve.SetValveDepsTiming();
                else if (item is ItemsControl child)
                    SetAllValveDepsTiming(child);
            }
        }

        /// <summary>
        /// Timing per type, with ВремяРаботы 2 and Задержка 5: ТехВытяжной gives the open key (2,
        /// 5) and the close key (2, 0). Этажный gives both keys (2, 0). ТехВент and ТехНагрев give
        /// their one key (0, 5).
        /// </summary>
        private void SetValveDepsTiming()
        {
            // Записать параметры для зависимостей
            switch (Тип)
            {
                case ПеречислениеТипКлапана.Этажный:
                    SetValveDepsTiming(КлючРелеОткр.Tag, ВремяРаботы, 0);
                    SetValveDepsTiming(КлючРелеЗакр.Tag, ВремяРаботы, 0);
                    break;

                case ПеречислениеТипКлапана.ТехВытяжной:
                case ПеречислениеТипКлапана.ТехПриточный:
                    SetValveDepsTiming(КлючРелеОткр.Tag, ВремяРаботы, Задержка);
                    SetValveDepsTiming(КлючРелеЗакр.Tag, ВремяРаботы, 0);
                    break;

                case ПеречислениеТипКлапана.ТехВент:
                    SetValveDepsTiming(КлючРеле22Вент.Tag, 0, Задержка);
                    break;

                case ПеречислениеТипКлапана.ТехНагрев:
                    SetValveDepsTiming(КлючРеле22Нагр.Tag, 0, Задержка);
                    break;
            }
        }

        public void Save()
        {
            // Writes the name, the six slot numbers, then ID, Тип, Тактика, ВремяРаботы and
            // Задержка, in the same order binary Load reads them.
            SaveCfg.OpenRootObject(this);
            {
                SaveCfg.PutElement("Наименование", Наименование, 16);

                // Записать ссылку на устройство в слоты
                SaveCfg.PutElement("ШСОткр", (ushort)SaveCfg.ElementAt(ШСОткр.Tag));
                // Each index is cast to ushort, so -1 is written as 65535 and comes back as -1
                // through Load's short cast.
                SaveCfg.PutElement("ШСЗакр", (ushort)SaveCfg.ElementAt(ШСЗакр.Tag));
                SaveCfg.PutElement("КлючРелеОткр", (ushort)SaveCfg.ElementAt(КлючРелеОткр.Tag));
                SaveCfg.PutElement("КлючРелеЗакр", (ushort)SaveCfg.ElementAt(КлючРелеЗакр.Tag));
                SaveCfg.PutElement("КлючРеле22Нагр", (ushort)SaveCfg.ElementAt(КлючРеле22Нагр.Tag));
                SaveCfg.PutElement("КлючРеле22Вент", (ushort)SaveCfg.ElementAt(КлючРеле22Вент.Tag));

                // These bit widths, 10 for ID and 9 for each time, must match the Unpack calls in
                // Load.
                SaveCfg.PutElement("ID", ID, 10);
                SaveCfg.PutElement("Тип", Тип);
                SaveCfg.PutElement("Тактика", Тактика);

                SaveCfg.PutElement("ВремяРаботы", ВремяРаботы, 9);
                SaveCfg.PutElement("Задержка", Задержка, 9);

                SaveCfg.CheckDeviceContext(this);
            }
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// inum becomes the valve's ID and appears in its tree name. Тип and Тактика keep their
        /// enum defaults until they are set or loaded.
        /// </summary>
        public Клапан(BaseTreeViewItemClass parent_item, int inum) : base(EnaStatus.Включен, null)
        {
            // serialize lets the saving code call Save for this node, and contextType is the
            // marker name Deserialize matches to finish loading.
            serialize = Save;
            contextType = SerializeContextType.Клапан;
            Parent_item = parent_item;

            ID = inum;

            Tag = this;

            TreeNameUpdate();
            IconImage = ImageHelper.GetResourceImageSource("m_imgValve_16x16");
            FontWeight = System.Windows.FontWeights.Normal;
            // Right-clicking selects the valve before its menu opens, so menu commands act on this
            // node.
            ContextMenuOpening += Клапан_ContextMenuOpening;
        }

        private void Клапан_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// The text is rebuilt from Тип and ID, so it is called after every change to these or to
        /// the timing values.
        /// </summary>
        private void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, ID);
            InvalidateVisual();
        }
    }
}
