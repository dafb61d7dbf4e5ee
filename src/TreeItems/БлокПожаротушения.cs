/*
 * Models a device block as a tree node with children in a fixed order: Питание, Выход12В, ВТС,
 * Тампер, ПусковаяЦепь and 4 loops, plus a delete item in the context menu. Load clears Items,
 * optionally reads a binary header, then parses elements through Deserialize, which rebinds the
 * child fields once the block's own element or КонецУзла arrives. Save writes the name, the
 * address and every child, then runs a device-context check on each child group.
 */
using Constructor.UI;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Constructor.TreeItems
{
    [Serializable]
    [Description("m_текстБПТ")]
    [DisplayName("m_имяБПТ")]
    public class БлокПожаротушения : BaseDevClass
    {
        private Шлейфы shs;
        private Питание inPow;
        private Выход12В v12;
        private ПусковаяЦепь sts;
        private ВТС vts;
        private Тампер tamper;

        public БлокПожаротушения()
        {
            Create(null);
        }

        /// <summary>
        /// The parameter defaults to null. A call with no arguments binds to the parameterless
        /// constructor instead, and both paths reach Create.
        /// </summary>
        public БлокПожаротушения(BaseTreeViewItemClass parent_item = null)
        {
            Create(parent_item);
        }

        /// <summary>
        /// ParseFile callback that returns false for unrecognised names. Only the name and address
        /// are read as header fields; the closing element triggers the lookup of the child groups
        /// in Items by context type.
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
                sts = (ПусковаяЦепь)FileHelper.FindNodeObject(Items, SerializeContextType.ПусковаяЦепь);
                shs = (Шлейфы)FileHelper.FindNodeObject(Items, SerializeContextType.Шлейфы);

                // When no Питание node is found, a new one is inserted at index 0, matching
                // Create's order.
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
                // The bit field is still extracted so the binary read advances past it, but its
                // value is not used by this block.
                LoadCfg.ExtractData();
            }

            LoadCfg.ParseFile(Deserialize);
        }

        /// <summary>
        /// Header fields are the name with length 16 and the address cast to a byte, with no type
        /// field. Every child is saved recursively before the device-context checks.
        /// </summary>
        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);

            for (int i = 0; i < Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);

            SaveCfg.CheckDeviceContext(shs);
            SaveCfg.CheckDeviceContext(sts);
            SaveCfg.CheckDeviceContext(v12);
            SaveCfg.CheckDeviceContext(tamper);
            SaveCfg.CheckDeviceContext(vts);
            SaveCfg.CheckDeviceContext(inPow);
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// Children are added in a fixed order with Питание first, and the tree name is generated
        /// after they exist. The context menu holds only the delete item.
        /// </summary>
        private void Create(BaseTreeViewItemClass parent_item)
        {
            serialize = new SaveCfg.SaveMethod(Save);
            contextType = SerializeContextType.БПТ;
            Parent_item = parent_item;

            shs = new Шлейфы(this, 4);
            inPow = new Питание(this);
            v12 = new Выход12В(this);
            sts = new ПусковаяЦепь(this);
            vts = new ВТС(this);
            tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

            Items.Add(inPow);
            Items.Add(v12);
            Items.Add(vts);
            Items.Add(tamper);
            Items.Add(sts);
            Items.Add(shs);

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
        /// Child groups leave the desk first, then the block leaves its parent's Items if it has a
        /// parent, and the ribbon buttons are re-evaluated.
        /// </summary>
        public void RemoveSelf()
        {
            shs.RemoveSelfFromDesk();
            v12.RemoveSelfFromDesk();
            sts.RemoveSelfFromDesk();
            vts.RemoveSelfFromDesk();
            tamper.RemoveSelfFromDesk();
            inPow.RemoveSelfFromDesk();

            Parent_item?.Items.Remove(this);
            ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
        }

        private void MiDelete_Click(object sender, RoutedEventArgs e)
        {
            // No snapshot is passed to the delete workflow, only RemoveSelf.
            ExecuteBlockDeleteWorkflow(
                RemoveSelf,
                null
            );
        }
    }
}
