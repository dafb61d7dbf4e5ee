/*
 * Group node that holds a key count, eight by default, and creates that many Ключ children, each
 * also kept in keys_list. The label joins a resource string with the count and is rebuilt when the
 * node's context tag or end tag is parsed. Save writes the name and the count at width 4, then the
 * children; Load clears the children, then restores the name and the count from binary fields or
 * named elements.
 */
using Constructor.UI;
using Constructor.Desk;
using System.Windows;
using System.Collections.Generic;

namespace Constructor.TreeItems
{
	/// <summary>
	/// Класс узла ключей
	/// </summary>
	public class Ключи : BaseTreeViewItemClass
	{
		private int icount = 8;
		private readonly List<Ключ> keys_list;
		public int _icount
		{
			get { return icount; }
		}

		/// <summary>
		/// Десериализация
		/// </summary>
		private bool Deserialize(string name, string value)
		{
			if (name == "icount")
				icount = (int)LoadCfg.ParseElement(value);
			else if (name == "Наименование")
				Наименование = (string)LoadCfg.ParseElement(value);				
			else if ((name == FieldNameHelper.GetEnumName(contextType) || name == FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла)))
				UpdateDisplayName();
			else return false;
			return true;
		}

		public void Load(bool binSerialize)
		{
			Items.Clear();
			if (binSerialize)
			{
				Наименование = LoadCfg.ReadString(16);
				BitField64 bit = LoadCfg.ExtractData();
				// Width 4 matches the one Save uses for icount.
				icount = bit.Unpack(4);
			}
			LoadCfg.ParseFile(Deserialize);
		}

		public void Save()
		{
			SaveCfg.OpenRootObject(this);
			SaveCfg.PutElement("Наименование", Наименование, 16);
			SaveCfg.PutElement("icount", icount, 4);
			for (int i = 0; i < Items.Count; i++)
				SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
			SaveCfg.CloseRootObject();
		}

		public Ключи(BaseTreeViewItemClass parent_item, int icount = 8)
		{
			serialize = Save;
			contextType = SerializeContextType.Ключи;
			Parent_item = parent_item;
			FontWeight = System.Windows.FontWeights.Bold;
			keys_list = new List<Ключ>();
			this.icount = icount;
			for (int i = 0; i < icount; i++)
			{
				// Unlike valves, keys receive this group node as their parent, with index i from 0
				// to icount - 1.
				var key = new Ключ(this, i);
				keys_list.Add(key);
				Items.Add(key);
			}
			Tag = this;
			ContextMenu = new System.Windows.Controls.ContextMenu();
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			ContextMenuOpening += Ключи_ContextMenuOpening;
			UpdateDisplayName();
		}
		public void UpdateDisplayName()
		{
			// With the default icount of 8 the text is the resource string followed by " (8)".
			ItemText = (string)Application.Current.Resources["m_имяКлючи"] + " (" + icount.ToString() + ")";
		}
		private void Ключи_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
