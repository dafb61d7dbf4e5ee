/*
 * Represents a device node under the root item. On creation it builds a fixed set of sub-items,
 * and it persists its name, address and two passwords. Create fills the child-reference fields and
 * the Items list in a set order, and takes the address from the parent's GetEmptyAddress. Load
 * clears Items and parses elements into Deserialize. At the node's end, Deserialize re-finds each
 * sub-item by context type and re-inserts the hidden power and key items when they are absent.
 * Save writes the fields, checks the passwords in binary mode, saves the children and runs the
 * SaveCfg checks on the remembered sub-items. IsAddressValid and GetEmptyAddress allocate
 * addresses among direct children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Constructor.UI;


namespace Constructor.TreeItems
{
	[Serializable()]
    [DisplayName("m_имяППК")]
    [Description("m_текстППК")]
    public class ПриборПриемноКонтрольный : BaseDevClass
    {
        #region Константы и поля
        /// <summary>
        /// References to the sub-items. Create sets them, Deserialize resets them after loading,
        /// and Save and RemoveSelf use them, so they must point at the objects actually in Items.
        /// </summary>
        Шлейфы shs = null;
        АдреснаяЛиния al = null;

        Питание inPow = null;
        Вход220В in220 = null;
        ВходАКБ inBat = null;
        Выход12В v12 = null;
        ГруппаРеле grl = null;
        Ключи keys = null;
        Ключ tm = null;
        ВТС vts = null;
        Тампер tamper = null;

        /// <summary>
        /// Registered under underscore names. LV2Password and LV3Password are the CLR wrappers over
        /// these properties.
        /// </summary>
        public static readonly DependencyProperty _LV2Password = DependencyProperty.Register("_LV2Password", typeof(char[]), typeof(ПриборПриемноКонтрольный));
        public static readonly DependencyProperty _LV3Password = DependencyProperty.Register("_LV3Password", typeof(char[]), typeof(ПриборПриемноКонтрольный));
        /// <summary>
        /// Defaults assigned to the password properties in Create.
        /// </summary>
        char[] _lv2password = new char[] { '5', '5', '5', '5', '5' };
        char[] _lv3password = new char[] { '8', '8', '8', '8', '8' };

        public char[] LV2Password
        {
            get { return (char[])GetValue(_LV2Password); }
            set { SetValue(_LV2Password, value); }
        }

        public char[] LV3Password
        {
            get { return (char[])GetValue(_LV3Password); }
            set { SetValue(_LV3Password, value); }
        }
        #endregion


        /// <summary>
        /// The parent is needed at once, because Create takes the address from it and stores it as
        /// Parent_item.
        /// </summary>
        public ПриборПриемноКонтрольный(Конфигурация parent_item)
            : base()
        {
            Create(parent_item);
        }

        /// <summary>
        /// Element handler for ParseFile: the named fields return true after being set, the node's
        /// own context name or the end marker returns true after rebuilding the references, and
        /// anything else returns false.
        /// </summary>
        public bool Deserialize(string name = null, string value = null)
        {
            if (name == "Наименование")
            {
                Наименование = LoadCfg.ParseElement(value) as string;
            }
            else if (name == "DeviceAddress")
            {
                DeviceAddress = (int)LoadCfg.ParseElement(value);
            }
            else if (name == "LV2Password")
            {
                LV2Password = (LoadCfg.ParseElement(value) as string).ToCharArray();
            }
            else if (name == "LV3Password")
            {
                LV3Password = (LoadCfg.ParseElement(value) as string).ToCharArray();
            }
            else if (FieldNameHelper.GetEnumName(contextType) == name ||
                     FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                // Load cleared Items, so the fields set by Create would point at detached objects.
                // Each one is looked up again by context type among the current children.
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

                in220 = (Вход220В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Вход220в);
                inBat = (ВходАКБ)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВходАКБ);
                v12 = (Выход12В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(this.Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(this.Items, SerializeContextType.Питание);
                al = (АдреснаяЛиния)FileHelper.FindNodeObject(this.Items, SerializeContextType.АдреснаяЛиния);
                shs = (Шлейфы)FileHelper.FindNodeObject(this.Items, SerializeContextType.Шлейфы);
                keys = (Ключи)FileHelper.FindNodeObject(this.Items, SerializeContextType.Ключи);
                tm = (Ключ)FileHelper.FindNodeObject(this.Items, SerializeContextType.Ключ);
                grl = (ГруппаРеле)FileHelper.FindNodeObject(this.Items, SerializeContextType.ГруппаРеле);

                // The power item goes back to index 0, its position in Create, and it stays hidden
                // whether it was found or created.
                if (inPow == null)
                    this.Items.Insert(0, inPow = new Питание(this));
                inPow.Visibility = Visibility.Hidden;

                if (tm == null)
                {
                    // Index 6 is the key's position in Create (power, 12V output, ВТС, tamper,
                    // 220V input, battery, key). It is recreated with the same type, tactic and
                    // name as in Create.
                    this.Items.Insert(6, tm = new Ключ(this, 0));
                    tm.Тип = ПеречислениеТипКлюча.ОхранныйКлюч;
                    tm.Тос = ПеречислениеТактикиКлючОС.Со;
                    tm.Наименование = "TM LED";
                }
                tm.Visibility = Visibility.Hidden;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With binSerialize the fixed-width fields are read first, in Save's order and widths (16,
        /// one byte, 5, 5). The named elements are then parsed in either mode.
        /// </summary>
        public void Load(bool binSerialize)
        {
            this.Items.Clear();

            if (binSerialize)
            {
                this.Items.Clear();

                Наименование = LoadCfg.ReadString(16);
                DeviceAddress = LoadCfg.ReadUInt8();
                LV2Password = LoadCfg.ReadChars(5);
                LV3Password = LoadCfg.ReadChars(5);
                LoadCfg.ExtractData();
            }

            // Children come back through parsing, and the end-of-node branch of Deserialize then
            // refreshes the sub-item references.
            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// Writes the node's fields, checks them, writes the children and runs the per-sub-item
        /// checks, all inside one root object.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            // до записи преобразевать пароли к набору char[]
            char[] lv2pwd = new string(LV2Password).PadRight(5, '\0').ToCharArray();
            // PadRight brings the LV2 password up to at least 5 characters, so '1','2' becomes
            // '1','2' followed by three NUL characters. A longer password is not cut.
            SaveCfg.PutElement("LV2Password", lv2pwd);
            // LV3 is written unpadded, which is why the binary check below requires exactly 5
            // characters.
            SaveCfg.PutElement("LV3Password", LV3Password);

            // In binary mode LV3 must be exactly 5 characters and LV2 at least one. A failure is
            // counted in err_counts and reported, but writing continues.
            if (SaveCfg.IsBinarySerialize())
            {
                if (LV3Password == null || LV3Password.Length != 5)
                {
                    SaveCfg.err_counts++;
                    string errMess = (string)App.Current.Resources["m_имяОшибка"];
                    UIHelpers.ReportStatus(errMess + "\"" + DataHelper.GenerateDeviceTreeNodeName(this) + "\", - "
                        + (string)App.Current.Resources["m_textErrКороткийПарольLV3"], -1, -1);
                }

                if (LV2Password == null || LV2Password.Length < 1)
                {
                    SaveCfg.err_counts++;
                    string errMess = (string)App.Current.Resources["m_имяОшибка"];
                    UIHelpers.ReportStatus(errMess + "\"" + DataHelper.GenerateDeviceTreeNodeName(this) + "\", - "
                        + (string)App.Current.Resources["m_textErrКороткийПарольLV2"], -1, -1);
                }
            }

            for (int i = 0; i < Items.Count; ++i)
                SaveCfg.SaveRecursive(Items[i] as BaseTreeViewItemClass);

            // Checks run after the children are written: address uniqueness among Items, then each
            // remembered sub-item.
            SaveCfg.CheckDeviceAdresses(this.Items);
            SaveCfg.CheckBaseDevAccessor(in220, true);
            SaveCfg.CheckBaseDevAccessor(inBat, true);
            SaveCfg.CheckBaseDevAccessor(v12, true);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(al);
            SaveCfg.CheckDeviceContext(shs);
            SaveCfg.CheckDeviceContext(grl);
            SaveCfg.CheckDeviceContext(keys);

            SaveCfg.CloseRootObject();
        }

        void Create(Конфигурация parent_item)
        {
            // Save is hooked up as this item's serializer.
            serialize = Save;
            contextType = SerializeContextType.ППК;
            // Takes the parent's first free device address, which is 0 when all 64 are used.
            DeviceAddress = parent_item.GetEmptyAddress();
            LV2Password = _lv2password;
            LV3Password = _lv3password;

            Parent_item = parent_item;

            in220 = new Вход220В(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Технологический);
            inBat = new ВходАКБ(this);
            v12 = new Выход12В(this);
            inPow = new Питание(this);
            inPow.Visibility = Visibility.Hidden;
            tm = new Ключ(this, 0);
            tm.Тип = ПеречислениеТипКлюча.ОхранныйКлюч;
            tm.Тос = ПеречислениеТактикиКлючОС.Со;
            tm.Visibility = Visibility.Hidden;
            tm.Наименование = "TM LED";
            shs = new Шлейфы(this, 8);
            al = new АдреснаяЛиния(this);
            grl = new ГруппаРеле(this, 3);
            keys = new Ключи(this, 3);

            // This order sets the indexes that Deserialize relies on: power at 0 and the key at 6.
            this.Items.Add(inPow);
            this.Items.Add(v12);
            this.Items.Add(vts);
            this.Items.Add(tamper);
            this.Items.Add(in220);
            this.Items.Add(inBat);
            this.Items.Add(tm);
            this.Items.Add(shs);
            this.Items.Add(grl);
            this.Items.Add(keys);
            this.Items.Add(al);

            Image curImage = (Image)App.Current.Resources["m_imgCamd16x16"];
            IconImage = curImage.Source;

            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            // контекстное меню
            ContextMenu = new ContextMenu();
            // The context menu holds Add (opens UIHelpers.AddBlocks) and Delete (runs the undoable
            // delete), with a separator between them.
            MenuItem miAdd = new MenuItem();
            miAdd.Icon = App.Current.Resources["m_imgAdd_16x16"];
            miAdd.Header = (string)App.Current.Resources["m_имяДобавитьБлоки"];
            miAdd.Click += new System.Windows.RoutedEventHandler(Mi_Click);
            MenuItem miDelete = new MenuItem();
            miDelete.Icon = App.Current.Resources["m_imgDelete_16x16"];
            miDelete.Header = (string)App.Current.Resources["m_имяУдалить"];
            miDelete.Click += new System.Windows.RoutedEventHandler(MiDelete_Click);
            ContextMenu.Items.Add(miAdd);
            Separator sep = new Separator();
            ContextMenu.Items.Add(sep);
            ContextMenu.Items.Add(miDelete);
        }

        /// <summary>
        /// Removes the listed sub-items and then this node from the desk, detaches the node from
        /// its parent and refreshes the ribbon buttons.
        /// </summary>
        public void RemoveSelf() //удаление всех физических блоков страховки и АЛ
        {
            shs.RemoveSelfFromDesk();    // удаляем шлейфы
            al.RemoveSelfFromDesk();    // удаляем АЛ
            in220.RemoveSelfFromDesk();
            grl.RemoveSelfFromDesk();
            keys.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            RemoveSelfFromDesk();
            if (Parent_item != null)
                Parent_item.Items.Remove(this);
            ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
        }

        private void MiDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removing the panel clears the valve slots of every smoke-removal block under it, so
            // each of those blocks is snapshotted for undo.
            ExecuteBlockDeleteWorkflow(() => RemoveSelf(), Items.OfType<БлокДымоудаления>().Select(b => new БлокДымоудаления.BduFullSnapshot(b)).ToArray());
        }

        private void ПриборПриемноКонтрольный_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Selects the item only when the menu opens on this node itself and not on one of its
            // children.
            if (e.Source == this)
                IsSelected = true;
        }

        private void Mi_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UIHelpers.AddBlocks(this);
        }

        /// <summary>
        /// An address is free when no direct child uses it. If a child already has it, it counts as
        /// valid only when that child is the device asking.
        /// </summary>
        public bool IsAddressValid(int address, BaseDevClass device)
        {
            // The first child with that address decides. With child A at 3, IsAddressValid(3, A)
            // is true and IsAddressValid(3, B) is false. Children that are not BaseDevClass are
            // skipped.
            for (int i = 0; i < Items.Count; ++i)
            {
                BaseDevClass bdc = Items[i] as BaseDevClass;
                if (bdc != null)
                {
                    if (address == bdc.DeviceAddress)
                        return device.Equals(bdc) ? true : false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the lowest address from 1 to 64 that IsAddressValid accepts for device, which
        /// can be the device's own current address. It returns -1 when none is free, unlike the
        /// parent's version, which returns 0.
        /// </summary>
        public int GetEmptyAddress(BaseDevClass device)
        {
            for (int i = 1; i <= 64; ++i)
            {
                if (IsAddressValid(i, device))
                    return i;
            }

            return -1;
        }
    }
}
