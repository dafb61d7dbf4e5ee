/*
 * Tree node for a key block device. Create builds its children: power, 12 V output, ВТС, tamper
 * and a Ключи group. Save is set as the node's serialize delegate and writes the node header,
 * every child, and then each child's device context. Load clears the children and reads the name
 * and address, in binary mode as a fixed header. It then passes the rest of the stream to
 * ParseFile, with Deserialize as the callback. RemoveSelf takes every child off the desk before
 * detaching the node and refreshing the ribbon.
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
    [DisplayName("m_имяБК")]
    [Description("m_текстБК")]
    public class БлокКлючей : BaseDevClass
    {
        /// <summary>
        /// Children are kept as fields so Save and RemoveSelf can reach them directly. After Load
        /// these fields are rebound to the loaded children.
        /// </summary>
        Ключи keys = null;
        Питание inPow = null;
        Выход12В v12 = null;
        ВТС vts = null;
        Тампер tamper = null;

        public БлокКлючей()
            : base()
        {
            Create(null);
        }

        public БлокКлючей(BaseTreeViewItemClass parent_item)
            : base()
        {
            Create(parent_item);
        }

        /// <summary>
        /// Callback for LoadCfg.ParseFile. It returns true when it consumed the element and false
        /// for a name this node does not handle.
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
                // This branch runs on the node's own context tag or on the end-of-node marker.
                // Load cleared the instances Create made, so each field is looked up again by its
                // context type among the current Items.
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

                v12 = (Выход12В)FileHelper.FindNodeObject(this.Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(this.Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(this.Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(this.Items, SerializeContextType.Питание);
                keys = (Ключи)FileHelper.FindNodeObject(this.Items, SerializeContextType.Ключи);

                // If no power child was found, a new one is inserted at index 0 so it stays first,
                // as Create orders it.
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
            // Clearing first drops the default children from Create, so loaded children do not end
            // up beside them.
            this.Items.Clear();

            if (binSerialize)
            {
                // The binary header matches Save: the name is read with ReadString(16) and the
                // address as one unsigned byte.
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
            // The address is cast to a byte, so only 0–255 round-trips unchanged; 300, for
            // example, is written as 44.
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            // Children are written in Items order before the device contexts below.
            for (int i = 0; i < Items.Count; ++i)
                SaveCfg.SaveRecursive(Items[i] as BaseTreeViewItemClass);

            // все ключи физического блока с одним общим адресом
            SaveCfg.CheckDeviceContext(keys);
            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);

            SaveCfg.CloseRootObject();
        }

        void Create(BaseTreeViewItemClass parent_item)
        {
            // Save becomes the serialize delegate. contextType is the tag Deserialize watches for
            // to finish loading.
            serialize = Save;
            contextType = SerializeContextType.БК;
            Parent_item = parent_item;

            // The Items order below (power, 12 V, ВТС, tamper, keys) is both the tree order and
            // the order Save writes children. 8 is passed to the Ключи constructor.
            keys = new Ключи(this, 8);
            inPow = new Питание(this);
            v12 = new Выход12В(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);
            this.Items.Add(inPow);
            this.Items.Add(v12);
            this.Items.Add(vts);
            this.Items.Add(tamper);
            this.Items.Add(keys);
            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            ContextMenu = new ContextMenu();
            MenuItem miDelete = new MenuItem();
            miDelete.Icon = App.Current.Resources["m_imgDelete_16x16"];
            miDelete.Header = (string)App.Current.Resources["m_имяУдалить"];
            miDelete.Click += MiDelete_Click;
            ContextMenu.Items.Add(miDelete);
        }

        public void RemoveSelf()
        {
            // Each child leaves the desk before the node is removed from its parent, if it has
            // one.
            keys.RemoveSelfFromDesk();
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
