/*
 * Tree node for a loop block device. Create builds its children: power, 12 V output, ВТС, tamper
 * and a Шлейфы group. Save is wired as the serialize delegate and writes a header of name and
 * one-byte address. It then writes every child recursively and, last, each child's device context.
 * Load clears the children, reads the header in binary mode and lets ParseFile call Deserialize,
 * which rebinds the child fields at the node's end. Right-clicking the block itself selects it,
 * and the delete menu removes the node through RemoveSelf.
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
    [DisplayName("m_имяБШ")]
    [Description("m_текстБШ")]
    public class БлокШлейфов : BaseDevClass
    {
        /// <summary>
        /// Child references used by Save and RemoveSelf. They are replaced by the loaded instances
        /// in Deserialize.
        /// </summary>
        Шлейфы shs = null;
        Питание inPow = null;
        Выход12В v12 = null;
        ВТС vts = null;
        Тампер tamper = null;

        public БлокШлейфов()
            : base()
        {
            Create(null);
        }

        public БлокШлейфов(BaseTreeViewItemClass parent_item)
            : base()
        {
            Create(parent_item);
        }

        /// <summary>
        /// ParseFile callback. True means the element was handled; false passes it back as unknown.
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
                // On the node's own tag or the end marker, the caption is rebuilt and each child
                // field is found among Items by its context type. Load had cleared the instances
                // from Create.
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

                v12 = (Выход12В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(this.Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(this.Items, SerializeContextType.Питание);
                shs = (Шлейфы)FileHelper.FindNodeObject(this.Items, SerializeContextType.Шлейфы);

                // If the loaded data has no power child, one is created and inserted at index 0 so
                // power stays first.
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
            // Removes Create's default children so only the loaded ones remain.
            this.Items.Clear();

            if (binSerialize)
            {
                // Binary header: the name read with ReadString(16), then the address as one
                // unsigned byte, as Save writes them.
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
            // Casting to byte keeps the low 8 bits, so 0–255 is the usable range; 257 would be
            // written as 1.
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            // All children are saved in Items order before the device contexts are written.
            for (int i = 0; i < Items.Count; ++i)
                SaveCfg.SaveRecursive(Items[i] as BaseTreeViewItemClass);

            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);
            SaveCfg.CheckDeviceContext(shs);

            SaveCfg.CloseRootObject();
        }

        void Create(BaseTreeViewItemClass parent_item)
        {
            serialize = Save;
            contextType = SerializeContextType.БШ;
            Parent_item = parent_item;

            // 8 is passed to the Шлейфы constructor. The Add order below is the tree order and the
            // save order.
            shs = new Шлейфы(this, 8);
            inPow = new Питание(this);
            v12 = new Выход12В(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

            this.Items.Add(inPow);
            this.Items.Add(v12);
            this.Items.Add(vts);
            this.Items.Add(tamper);
            this.Items.Add(shs);
            this.Tag = null;

            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            ContextMenu = new ContextMenu();
            MenuItem miDelete = new MenuItem();
            miDelete.Icon = App.Current.Resources["m_imgDelete_16x16"];
            miDelete.Header = (string)App.Current.Resources["m_имяУдалить"];
            miDelete.Click += MiDelete_Click;
            // The opening handler selects the node, but only when the block itself was
            // right-clicked.
            ContextMenuOpening += new ContextMenuEventHandler(БлокШлейфов_ContextMenuOpening);
            ContextMenu.Items.Add(miDelete);
        }

        /// <summary>
        /// ContextMenuOpening is a bubbling routed event, so it also arrives from children.
        /// Checking e.Source keeps a child's right-click from selecting the block.
        /// </summary>
        void БлокШлейфов_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (e.Source == this)
                IsSelected = true;
        }

        public void RemoveSelf()
        {
            // Children leave the desk first. Then the node is detached from its parent, if any,
            // and ribbon button enabling is refreshed.
            shs.RemoveSelfFromDesk();
            v12.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();
            if (Parent_item != null)
                Parent_item.Items.Remove(this);
            ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
        }

        private void MiDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // RemoveSelf runs inside the shared block-delete workflow; the second argument is
            // null.
            ExecuteBlockDeleteWorkflow(() => RemoveSelf(), null);
        }
    }
}
