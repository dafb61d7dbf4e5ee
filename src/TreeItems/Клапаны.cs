/*
 * Group node that holds a valve count and creates that many Клапан children, labelled with a
 * resource string and the count. A child's ParentAccessor setter in BaseDevContextClass reaches
 * through this node to its БлокДымоудаления parent to refresh the parent's type-change permission.
 * Save writes the name and the count at width 4, then the children; Load clears the children and
 * restores the name and the count.
 */
using Constructor.UI;
using Constructor.Desk;
using System.Windows;

namespace Constructor.TreeItems
{
	/// <summary>
	/// Класс узла клапанов
	/// </summary>
	public class Клапаны : BaseTreeViewItemClass
	{
		public int icount = 3;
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

		public Клапаны(BaseTreeViewItemClass basedevice, int icount = 3)
		{
			serialize = Save;
			contextType = SerializeContextType.Клапаны;
			Parent_item = basedevice;
			FontWeight = System.Windows.FontWeights.Bold;
			this.icount = icount;
			// Valve i gets index i and the owning device, not this node, as its parent, so icount
			// 3 yields valves 0, 1 and 2.
			for (int i = 0; i < icount; i++)
			{
				Клапан valve = new Клапан(basedevice, i);
				Items.Add(valve);
			}
			Tag = this;
			ContextMenu = new System.Windows.Controls.ContextMenu();
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			ContextMenuOpening += Клапаны_ContextMenuOpening;
			UpdateDisplayName();
		}
		public void UpdateDisplayName()
		{
			// With icount 3 the text is the resource string followed by " (3)".
			ItemText = (string)Application.Current.Resources["m_имяКлапан"] + " (" + icount.ToString() + ")";
		}
		private void Клапаны_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
