/*
 * Tree leaf for a device's ВТС context. Its Тип value drives the caption shown in the tree. The
 * base constructor starts it enabled, and Save is set as its serialize delegate. Load reads either
 * a binary header, where Тип is unpacked from a bit field, or named elements through Deserialize.
 * Its context menu is empty and hidden; opening it only selects the node.
 */
namespace Constructor.TreeItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Constructor.Desk;
    using Constructor.UI;
    using Constructor.UIForms;

    [System.ComponentModel.DisplayName("m_имяВТС")]
    public class ВТС : BaseDevContextClass
    {
        ПеречислениеТипВТС _тип;
        /// <summary>
        /// Setting Тип renames the tree item immediately. Both load paths therefore refresh the
        /// caption just by assigning it.
        /// </summary>
        public ПеречислениеТипВТС Тип { get => _тип; set { _тип = value; TreeNameUpdate(); } }

        /// <summary>
        /// ParseFile callback. It returns false for names it does not handle, and it refreshes the
        /// caption at the node's own tag or the end marker.
        /// </summary>
        bool Deserialize(string name, string value)
        {
            if (name == "Наименование")
                Наименование = (string)LoadCfg.ParseElement(value);
            else if (name == "Тип")
                Тип = (ПеречислениеТипВТС)LoadCfg.ParseElement(value);
            else if (contextType.GetEnumName() == name || SerializeContextType.КонецУзла.GetEnumName() == name)
                TreeNameUpdate();
            else
                return false;
            return true;
        }

        public void Load(bool binSerialize)
        {
            this.Items.Clear();

            if (binSerialize)
            {
                Наименование = LoadCfg.ReadString(16);
                // In binary mode Тип comes from the packed data returned by ExtractData; Save
                // writes it as a named element.
                BitField64 bitfieled = LoadCfg.ExtractData();
                Тип = bitfieled.Unpack<ПеречислениеТипВТС>();
            }
            LoadCfg.ParseFile(Deserialize);
        }

        public void Save()
        {
            SaveCfg.OpenRootObject(this);
            SaveCfg.PutElement("Наименование", Наименование, 16);
            SaveCfg.PutElement("Тип", Тип);

            for (int i = 0; i < this.Items.Count; i++)
                SaveCfg.SaveRecursive((BaseTreeViewItemClass)this.Items[i]);

            SaveCfg.CloseRootObject();
        }

        public ВТС(BaseTreeViewItemClass parent_node) : base(EnaStatus.Включен)
        {
            this.serialize = this.Save;
            contextType = SerializeContextType.ВТС;

            this.Parent_item = parent_node;
            // Tag refers to the node itself.
            this.Tag = this;
            this.IconImage = ImageHelper.GetResourceImageSource("m_imgDiscon1_16x16");

            TreeNameUpdate();
            this.FontWeight = FontWeights.Normal;
            this.ContextMenu = new ContextMenu();
            // The menu is empty and collapsed; the opening handler only selects the node.
            this.ContextMenu.Visibility = Visibility.Collapsed;
            this.ContextMenuOpening += ВТС_ContextMenuOpening;
        }

        private void ВТС_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.IsSelected = true;
        }

        void TreeNameUpdate()
        {
            ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип);
        }
    }
}
