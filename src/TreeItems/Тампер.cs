/*
 * Models a tamper node whose only own setting is its Тип. The node is loaded from binary data or
 * from named entries, and it is saved with all of its child nodes. Each change of Тип refreshes
 * the node's tree name.
 */
namespace Constructor.TreeItems
{
    using System.ComponentModel;
    using System.Windows;
    using Constructor.UI;

    [DisplayName("m_имяТампер")]
    public class Тампер : BaseDevContextClass
    {
        public static readonly DependencyProperty ТипProperty =
    DependencyProperty.Register("Тип", typeof(ПеречислениеТипТампера), typeof(Тампер));

        /// <summary>
        /// The CLR setter refreshes the tree name after storing the value.
        /// </summary>
        public ПеречислениеТипТампера Тип
        {
            get { return (ПеречислениеТипТампера)GetValue(ТипProperty); }
            set { SetValue(ТипProperty, value); TreeNameUpdate(); }
        }

        private bool Deserialize(string name, string value)
        {
            if (name == "Наименование") Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "Тип") Тип = (ПеречислениеТипТампера)LoadCfg.ParseElement(value);
            else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
            {
                TreeNameUpdate();
            }
            else return false;
            return true;
        }

        public void Load(bool binSerialize)
        {
            // Items are cleared before loading, so reloading a node does not keep children from an
            // earlier load.
            Items.Clear();
            if (binSerialize)
            {
                Наименование = LoadCfg.ReadString(16);

                // Only Тип is packed in the binary block. The name is read before it with the size
                // 16 that Save uses.
                BitField64 deviceConfig = LoadCfg.ExtractData();
                Тип = deviceConfig.Unpack<ПеречислениеТипТампера>();
            }
            // ParseFile runs in both modes. Deserialize handles the named entries and refreshes
            // the name at this node's marker or at the end-of-node marker.
            LoadCfg.ParseFile(Deserialize);
        }

        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            {
                SaveCfg.PutElement("Наименование", Наименование, 16);

                SaveCfg.PutElement("Тип", Тип);

                // Each child is saved recursively after the tamper's own fields.
                for (int i = 0; i < Items.Count; i++)
                {
                    SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
                }
            }
            SaveCfg.CloseRootObject();
        }

        /// <summary>
        /// The type defaults to Отключен when none is given.
        /// </summary>
        public Тампер(BaseTreeViewItemClass parent_node, ПеречислениеТипТампера тип = ПеречислениеТипТампера.Отключен) : base(EnaStatus.Включен, null)
        {
            serialize = Save;
            contextType = SerializeContextType.Тампер;
            Parent_item = parent_node;
            Тип = тип;
            Tag = this;
            IconImage = ImageHelper.GetResourceImageSource("m_imgDiscon0_16x16");
            TreeNameUpdate();
            FontWeight = System.Windows.FontWeights.Normal;
            // The menu is empty and collapsed, so right-clicking shows no menu but still selects
            // the node through the handler.
            ContextMenu = new System.Windows.Controls.ContextMenu();
            ContextMenu.Visibility = Visibility.Collapsed;
            ContextMenuOpening += Тампер_ContextMenuOpening;
        }

        private void Тампер_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            IsSelected = true;
        }

        private void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, -1);
        }
    }
}
