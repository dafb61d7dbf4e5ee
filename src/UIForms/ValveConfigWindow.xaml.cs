/*
 * Edits the key and loop bindings of a set of valves in one dialog and writes them back only on
 * save. The constructor narrows the offered keys and loops to free ones or ones already held by
 * these valves, and copies each valve's current bindings into a ValveProxy shown by
 * ValveItemsControl. Every combo change reruns ValidateConfig, which blocks saving while any
 * resource is used twice. BtnSave_Click then unbinds all six slots of every valve and rebinds them
 * from the proxies. It also sets up the bound loops and keys when a БлокДымоудаления is found
 * above the valves, and switches off every offered key or loop left without a parent accessor.
 */
using Constructor.TreeItems;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.UIForms
{
    /// <summary>
    /// Editable snapshot of one valve. The six object properties start as the Tag of the matching
    /// valve accessor, so changing them leaves the valve untouched until BtnSave_Click copies them
    /// back.
    /// </summary>
    public class ValveProxy
    {
        public Клапан OriginalValve { get; set; }
        public string Title { get; set; }
        public ПеречислениеТипКлапана Тип { get; set; }
        public ПеречислениеТактикиКлапана Тактика { get; set; }

        public object KeyOpen { get; set; }
        public object KeyClose { get; set; }
        public object LoopOpen { get; set; }
        public object LoopClose { get; set; }
        public object KeyHeat { get; set; }
        public object KeyVent { get; set; }
    }

    public partial class ValveConfigWindow : Window
    {
        /// <summary>
        /// The valves passed in, materialised once so that every later loop sees the same list in
        /// the same order.
        /// </summary>
        private readonly List<Клапан> _originalValves;

        public List<ValveProxy> ValveProxies { get; set; }
        public List<BaseDevContextClass> AvailableKeys { get; set; }
        public List<BaseDevContextClass> AvailableLoops { get; set; }

        public ValveConfigWindow(IEnumerable<Клапан> valves, IEnumerable<BaseDevContextClass> availableKeys, IEnumerable<BaseDevContextClass> availableLoops)
        {
            InitializeComponent();
            _originalValves = valves.ToList();

            // Collects the accessors owned by these valves. A key or loop whose ParentAccessor is
            // one of them is already bound within this set and may stay among the choices.
            HashSet<object> myBlockContexts = new HashSet<object>();
            foreach (var v in _originalValves)
            {
                myBlockContexts.Add(v.КлючРелеОткр);
                myBlockContexts.Add(v.КлючРелеЗакр);
                myBlockContexts.Add(v.ШСОткр);
                myBlockContexts.Add(v.ШСЗакр);
                myBlockContexts.Add(v.КлючРеле22Нагр);
                myBlockContexts.Add(v.КлючРеле22Вент);
            }

            // Keeps free resources (ParentAccessor null) and those bound to this set of valves;
            // resources bound to any other accessor are not offered.
            AvailableKeys = availableKeys.Where(k => k.ParentAccessor == null || myBlockContexts.Contains(k.ParentAccessor)).ToList();
            AvailableLoops = availableLoops.Where(l => l.ParentAccessor == null || myBlockContexts.Contains(l.ParentAccessor)).ToList();

            // Each proxy starts from the valve's current bindings, read through the Tag of each
            // accessor.
            ValveProxies = _originalValves.Select(v => new ValveProxy
            {
                OriginalValve = v,
                Title = v.ItemText,
                Тип = v.Тип,
                Тактика = v.Тактика,
                KeyOpen = v.КлючРелеОткр.Tag,
                KeyClose = v.КлючРелеЗакр.Tag,
                LoopOpen = v.ШСОткр.Tag,
                LoopClose = v.ШСЗакр.Tag,
                KeyHeat = v.КлючРеле22Нагр.Tag,
                KeyVent = v.КлючРеле22Вент.Tag
            }).ToList();

            // Setting DataContext to the window lets XAML bindings resolve against its properties,
            // such as AvailableKeys and AvailableLoops.
            this.DataContext = this;
            ValveItemsControl.ItemsSource = ValveProxies;
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e) => ValidateConfig();

        private void ValidateConfig()
        {
            // Returns early while either control is still unassigned, for example when a combo
            // raises SelectionChanged during InitializeComponent.
            if (TxtError == null || BtnSave == null) return;

            // Tracks every resource already claimed across all valves, so the duplicate check is
            // global rather than per valve.
            HashSet<BaseDevContextClass> used = new HashSet<BaseDevContextClass>();
            TxtError.Text = string.Empty;
            BtnSave.IsEnabled = true;

            foreach (var proxy in ValveProxies)
            {
                // Disabled valves claim nothing, so they never cause a conflict.
                if (proxy.Тип == ПеречислениеТипКлапана.Отключен) continue;

                List<object> refs = new List<object>();
                // Which slots count depends on the type. ТехНагрев uses only KeyHeat and ТехВент
                // only KeyVent. Every other type uses KeyOpen, LoopOpen and LoopClose, and adds
                // KeyClose for the РеверсивныйСЭД tactic or the ТехПриточный and ТехВытяжной
                // types. Slots outside this set are not checked even when filled.
                if (proxy.Тип == ПеречислениеТипКлапана.ТехНагрев) refs.Add(proxy.KeyHeat);
                else if (proxy.Тип == ПеречислениеТипКлапана.ТехВент) refs.Add(proxy.KeyVent);
                else
                {
                    refs.Add(proxy.KeyOpen);
                    refs.Add(proxy.LoopOpen);
                    refs.Add(proxy.LoopClose);
                    if (proxy.Тактика == ПеречислениеТактикиКлапана.РеверсивныйСЭД || proxy.Тип == ПеречислениеТипКлапана.ТехПриточный || proxy.Тип == ПеречислениеТипКлапана.ТехВытяжной)
                        refs.Add(proxy.KeyClose);
                }

                // Null and non-device values are skipped, so empty slots may repeat freely.
                foreach (var item in refs)
                {
                    if (item is BaseDevContextClass dev)
                    {
                        // HashSet.Add returns false for a repeat. If valves A and B both pick the
                        // same key for KeyOpen, the second Add fails, the message names that key,
                        // and saving stays disabled until a later change removes the clash.
                        if (!used.Add(dev))
                        {
                            TxtError.Text = $"Ошибка: Ресурс \"{dev.ItemText}\" назначен повторно!";
                            BtnSave.IsEnabled = false;
                            return;
                        }
                    }
                }
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // The block is taken from the first valve only, as its parent or grandparent. With no
            // valves, or no such ancestor, bdu is null and step 3 is skipped.
            var firstValve = _originalValves.FirstOrDefault();
            БлокДымоудаления bdu = firstValve?.Parent_item as БлокДымоудаления ?? firstValve?.Parent_item?.Parent_item as БлокДымоудаления;
            bool isTech = bdu != null && bdu.Тип == ПеречислениеТипБДУ.Технический;

            // 1. Очистка старых привязок касательно обработанных блоков
            foreach (var v in _originalValves)
            {
                // All slots of all valves are cleared before any rebinding, so a resource that
                // moves from one valve to another in this dialog is freed before its new valve
                // takes it.
                v.ChangeAccessorData(v.КлючРелеОткр, null);
                v.ChangeAccessorData(v.КлючРелеЗакр, null);
                v.ChangeAccessorData(v.ШСОткр, null);
                v.ChangeAccessorData(v.ШСЗакр, null);
                v.ChangeAccessorData(v.КлючРеле22Нагр, null);
                v.ChangeAccessorData(v.КлючРеле22Вент, null);
            }

            // 2. Привязка ключей клапанов
            foreach (var proxy in ValveProxies)
            {
                var v = proxy.OriginalValve;
                // Checks the valve's own Тип; a valve with Тип Отключен keeps all six slots empty
                // after step 1.
                if (v.Тип == ПеречислениеТипКлапана.Отключен) continue;

                // All six slots are written whatever the valve's type; a value that is not a
                // BaseDevContextClass becomes null.
                v.ChangeAccessorData(v.КлючРелеОткр, proxy.KeyOpen as BaseDevContextClass);
                v.ChangeAccessorData(v.КлючРелеЗакр, proxy.KeyClose as BaseDevContextClass);
                v.ChangeAccessorData(v.ШСОткр, proxy.LoopOpen as BaseDevContextClass);
                v.ChangeAccessorData(v.ШСЗакр, proxy.LoopClose as BaseDevContextClass);
                v.ChangeAccessorData(v.КлючРеле22Нагр, proxy.KeyHeat as BaseDevContextClass);
                v.ChangeAccessorData(v.КлючРеле22Вент, proxy.KeyVent as BaseDevContextClass);
            }

            // 3. Доводка шаблонов ТУ для связанных Шлейфов и Реле
            if (bdu != null)
            {
                foreach (var v in _originalValves)
                {
                    if (v.Тип == ПеречислениеТипКлапана.Отключен) continue;

                    // Reads each resource back through Tag, so only what the accessor now holds is
                    // configured.
                    if (v.ШСОткр.Tag is Шлейф shOpen)
                    {
                        shOpen.Тип = ПеречислениеТипШлейфа.Технологический;
                        shOpen.Тшст = ПеречислениеТактикиШСТ.КонтрольПоложения;
                        shOpen.КонтрольПоложенияШСТ = ПеречислениеКонтрольПоложенияШСТ.Открытия;
                    }
                    if (v.ШСЗакр.Tag is Шлейф shClose)
                    {
                        shClose.Тип = ПеречислениеТипШлейфа.Технологический;
                        shClose.Тшст = ПеречислениеТактикиШСТ.КонтрольПоложения;
                        shClose.КонтрольПоложенияШСТ = ПеречислениеКонтрольПоложенияШСТ.Закрытия;
                    }

                    if (v.КлючРелеОткр.Tag is Ключ kOpen)
                    {
                        kOpen.Тип = ПеречислениеТипКлюча.КлючДымоудаления;
                        // isTech selects ГлКлапан for a block of type Технический and Клапан
                        // otherwise.
                        kOpen.Тду = isTech ? ПеречислениеТактикиКлючДУ.ГлКлапан : ПеречислениеТактикиКлючДУ.Клапан;
                        // Under the НаУдержание tactic, the key is switched off again right after
                        // being set up.
                        if (v.Тактика == ПеречислениеТактикиКлапана.НаУдержание) kOpen.Тип = ПеречислениеТипКлюча.Отключен;
                    }
                    if (v.КлючРелеЗакр.Tag is Ключ kClose)
                    {
                        kClose.Тип = ПеречислениеТипКлюча.КлючДымоудаления;
                        kClose.Тду = isTech ? ПеречислениеТактикиКлючДУ.ГлКлапан : ПеречислениеТактикиКлючДУ.Клапан;
                        if (v.Тактика == ПеречислениеТактикиКлапана.НаУдержание) kClose.Тип = ПеречислениеТипКлюча.Отключен;
                    }
                    if (v.КлючРеле22Вент.Tag is Ключ kVent)
                    {
                        kVent.Тип = ПеречислениеТипКлюча.КлючДымоудаления;
                        kVent.Тду = ПеречислениеТактикиКлючДУ.Вент;
                    }
                    if (v.КлючРеле22Нагр.Tag is Ключ kHeat)
                    {
                        kHeat.Тип = ПеречислениеТипКлюча.КлючДымоудаления;
                        kHeat.Тду = ПеречислениеТактикиКлючДУ.Нагрев;
                    }
                }
            }

            // 4. Отключение непривязанных ключей и шлейфов
            foreach (var k in AvailableKeys.Where(k => k != null))
            {
                // Any offered key whose ParentAccessor is null at this point is switched off; the
                // loops below follow the same rule.
                if (k.ParentAccessor == null && k is Ключ kObj)
                    kObj.Тип = ПеречислениеТипКлюча.Отключен;
            }
            foreach (var l in AvailableLoops.Where(l => l != null))
            {
                if (l.ParentAccessor == null && l is Шлейф shObj)
                    shObj.Тип = ПеречислениеТипШлейфа.Отключен;
            }

            DialogResult = true;
            Close();
        }
    }
}
