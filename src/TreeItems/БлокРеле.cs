/*
 * Models a device block as a tree node whose children are Питание, Выход12В, ВТС, Тампер and a
 * relay group of 4, added in that order, with a delete item in the context menu. Load clears
 * Items, optionally reads a binary header, and parses elements through Deserialize, which rebinds
 * the child fields on the block's closing element. Save writes the name, the address and all
 * children, then checks the device context of each group.
 */
using Constructor.UI;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.TreeItems
{
    [Serializable]
    [Description("m_текстБР")]
    [DisplayName("m_имяБР")]
    public class БлокРеле : BaseDevClass
    {
        private ГруппаРеле gr;
        private Питание inPow;
        private Выход12В v12;
        private ВТС vts;
        private Тампер tamper;

        public БлокРеле()
        {
            Create(null);
        }

        public БлокРеле(BaseTreeViewItemClass parent_item)
        {
            Create(parent_item);
        }

        /// <summary>
        /// ParseFile callback that returns false for unrecognised names. On the element named after
        /// the block's context or on КонецУзла, it regenerates the tree name and finds each child
        /// group in Items by context type.
        /// </summary>
        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = LoadCfg.ParseElement(value) as string;
            else if (name == "DeviceAddress")
                DeviceAddress = (int)LoadCfg.ParseElement(value);
            else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
                v12 = (Выход12В)FileHelper.FindNodeObject(Items, SerializeContextType.Выход12в);
                vts = (ВТС)FileHelper.FindNodeObject(Items, SerializeContextType.ВТС);
                tamper = (Тампер)FileHelper.FindNodeObject(Items, SerializeContextType.Тампер);
                inPow = (Питание)FileHelper.FindNodeObject(Items, SerializeContextType.Питание);
                gr = (ГруппаРеле)FileHelper.FindNodeObject(Items, SerializeContextType.ГруппаРеле);

                // When no Питание node is found, a new one is inserted at index 0, keeping the
                // same position Create gives it.
                if (inPow == null)
                    Items.Insert(0, inPow = new Питание(this));
            }
            else
                return false;

            return true;
        }

        public void Load(bool binSerialize)
        {
            Items.Clear();

            if (binSerialize)
            {
                Наименование = LoadCfg.ReadString(16);
                DeviceAddress = LoadCfg.ReadUInt8();
                // The bit field is extracted to advance the binary read, and its result is
                // discarded.
                LoadCfg.ExtractData();
            }

            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// Writes the name with length 16 and the address cast to a byte, then every child
        /// recursively, then a device-context check on each child group.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            for (int i = 0; i < Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);

            SaveCfg.CheckDeviceContext(gr);
            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// Shared by both constructors. The relay group is built with 4 relays, the children are
        /// added with Питание first, and the tree name is generated after they exist.
        /// </summary>
        private void Create(BaseTreeViewItemClass parent_item)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.БР;
            Parent_item = parent_item;

            gr = new ГруппаРеле(this, 4);
            inPow = new Питание(this);
            v12 = new Выход12В(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

            Items.Add(inPow);
            Items.Add(v12);
            Items.Add(vts);
            Items.Add(tamper);
            Items.Add(gr);

            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

            ContextMenu = new ContextMenu();
            MenuItem mi = new MenuItem
            {
                Icon = Application.Current.Resources["m_imgDelete_16x16"],
                Header = Application.Current.Resources["m_имяУдалить"]
            };
            mi.Click += MiDelete_Click;
            ContextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Child groups leave the desk before the block is removed from its parent's Items, which
        /// is skipped when there is no parent.
        /// </summary>
        public void RemoveSelf()
        {
            gr.RemoveSelfFromDesk();
            v12.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();

            Parent_item?.Items.Remove(this);
            ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
        }

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            // Passes null as the snapshot and RemoveSelf as the removal step to the shared delete
            // workflow.
            ExecuteBlockDeleteWorkflow(
                RemoveSelf,
                null
            );
        }
    }
}
