/*
 * Tree node for a backup power supply block. Create builds six children: power, 12 V output, ВТС,
 * tamper, 220 V input and battery input. Save, set as the serialize delegate, writes the 16-wide
 * name and a one-byte address, then every child recursively, then each child's device context.
 * Load clears the children and reads that header in binary mode. It then lets ParseFile drive
 * Deserialize, which rebinds the child fields once the node's end is reached. RemoveSelf takes
 * each child off the desk and then detaches the node from its parent.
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
    [DisplayName("m_имяРИП")]
    [Description("m_текстРИП")]
    public class БлокРезервированногоПитания : BaseDevClass
    {
        /// <summary>
        /// Direct references to the children. Create sets them, and Deserialize rebinds them after
        /// a load, so Save and RemoveSelf always use the current instances.
        /// </summary>
        Питание inPow = null;
        Вход220В in220 = null;
        ВходАКБ inBat = null;
        Выход12В v12 = null;
        ВТС vts = null;
        Тампер tamper = null;

        public БлокРезервированногоПитания()
            : base()
        {
            Create(null);
        }

        /// <summary>
        /// tv is the parent tree item; it may be null, as in the parameterless constructor.
        /// </summary>
        public БлокРезервированногоПитания(BaseTreeViewItemClass tv)
            : base()
        {
            Create(tv);
        }

        /// <summary>
        /// ParseFile callback. A false return tells the parser the element name is not one of this
        /// node's.
        /// </summary>
        bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
            {
                Наименование = LoadCfg.ParseElement(value) as string;
            }
            else if (name == "DeviceAddress")
            {
                DeviceAddress = (int)LoadCfg.ParseElement(value);
            }
            else if (FieldNameHelper.GetEnumName(contextType) == name ||
                     FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                // On the node's own tag or the end marker, the caption is regenerated and every
                // child field is found by context type among Items. The old instances were removed
                // by Load's Clear.
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

                in220 = (Вход220В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Вход220в);
                inBat = (ВходАКБ)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВходАКБ);
                v12 = (Выход12В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(this.Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(this.Items, SerializeContextType.Питание);

                // A power child is required. When none was loaded, a fresh one is inserted at
                // index 0, the same position Create gives it.
                if (inPow == null)
                    this.Items.Insert(0, inPow = new Питание(this));
            }
            else
            {
                return false;
            }

            return true;
        }

        public void Load(bool binSerialize)
        {
            // Removes the children built by Create so only the loaded ones remain.
            this.Items.Clear();

            if (binSerialize)
            {
                // Binary header layout is the name read with ReadString(16), then the address as
                // one unsigned byte, mirroring Save.
                Наименование = LoadCfg.ReadString(16);
                DeviceAddress = LoadCfg.ReadUInt8();
                LoadCfg.ExtractData();
            }

            LoadCfg.ParseFile(Deserialize);
        }

        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            // The byte cast keeps the low 8 bits, so addresses above 255 wrap; 256 becomes 0.
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            // Children are written in Items order first, then the contexts listed below, all
            // before CloseRootObject.
            for (int i = 0; i < Items.Count; ++i)
                SaveCfg.SaveRecursive(Items[i] as BaseTreeViewItemClass);

            // контекст устройства - запись всех устройств, не имеющих представления в админском, но имеющих общий с ними системный адрес
            SaveCfg.CheckDeviceContext(in220);
            SaveCfg.CheckDeviceContext(inBat);
            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);

            SaveCfg.CloseRootObject();
        }

        void Create(BaseTreeViewItemClass parent_item)
        {
            // Save is bound as the serialize delegate, and contextType is the tag that triggers
            // rebinding in Deserialize.
            serialize = Save;
            contextType = SerializeContextType.РИП;
            Parent_item = parent_item;

            vts = new ВТС(this);
            inPow = new Питание(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);
            in220 = new Вход220В(this);
            inBat = new ВходАКБ(this);
            v12 = new Выход12В(this);

            // This order sets both the tree display order and the order in which Save writes
            // children. Power comes first, matching where Deserialize inserts a missing one.
            this.Items.Add(inPow);
            this.Items.Add(v12);
            this.Items.Add(vts);
            this.Items.Add(tamper);
            this.Items.Add(in220);
            this.Items.Add(inBat);

            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            ContextMenu = new ContextMenu();
            MenuItem miDelete = new MenuItem();
            // Icon and caption are read from application resources by key.
            miDelete.Icon = App.Current.Resources["m_imgDelete_16x16"];
            miDelete.Header = (string)App.Current.Resources["m_имяУдалить"];
            miDelete.Click += MiDelete_Click;
            ContextMenu.Items.Add(miDelete);
        }

        public void RemoveSelf()
        {
            // Each child is taken off the desk before the node leaves its parent; a null parent
            // just skips the detach.
            in220.RemoveSelfFromDesk();
            inBat.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();
            v12.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            if (Parent_item != null)
                Parent_item.Items.Remove(this);
        }

        private void MiDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deletion goes through the shared block-delete workflow with RemoveSelf as the action
            // and null as the second argument.
            ExecuteBlockDeleteWorkflow(() => RemoveSelf(), null);
        }
    }
}
