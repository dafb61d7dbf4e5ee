/*
 * Tree node for a 220 V input that holds a name and a type; each change of Тип rebuilds ItemText
 * with index -1. The constructor points serialize at Save and sets the context type. Save writes
 * the name and the type, then each child, between OpenRootObject and CloseRootObject. Load clears
 * the children and reads the binary fields when binSerialize is true, then passes the name/value
 * pairs to Deserialize.
 */
using Constructor.UI;

namespace Constructor.TreeItems
{

	// Класс входа 220В
	[System.ComponentModel.DisplayName("m_имяВход220В")]
	public class Вход220В : BaseDevContextClass
	{
		/// <summary>
		/// Тип входа
		/// </summary>
		private ПеречислениеТипВход220В _тип;
		public ПеречислениеТипВход220В Тип
		{
			get { return _тип; }
			set
			{
				_тип = value;
				TreeNameUpdate();
			}
		}

		public void Save()
		{
			SaveCfg.OpenRootObject(this);
			SaveCfg.PutElement("Наименование", Наименование, 16);
			SaveCfg.PutElement("Тип", Тип);
			for (int i = 0; i < Items.Count; i++)
				SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
			SaveCfg.CloseRootObject();
		}
		// Десериализация
		private bool Deserialize(string name, string value)
		{
			// Returns false for names it does not handle; the node's own context tag or the
			// end-of-node tag only refreshes the text.
			if (name == "Наименование")
				Наименование = (string)LoadCfg.ParseElement(value);
			else if (name == "Тип")
				Тип = (ПеречислениеТипВход220В)LoadCfg.ParseElement(value);
			else if ((name == FieldNameHelper.GetEnumName(contextType) || name == FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла)))
				TreeNameUpdate();
			else return false;
			return true;
		}

		public void Load(bool binSerialize)
		{
			Items.Clear();
			if (binSerialize)
			{
				// The width 16 matches the one Save writes for Наименование; the two must change
				// together.
				Наименование = LoadCfg.ReadString(16);
				BitField64 bit = LoadCfg.ExtractData();
				Тип = bit.Unpack<ПеречислениеТипВход220В>();
			}
			LoadCfg.ParseFile(Deserialize);
		}

		public Вход220В(BaseTreeViewItemClass parent_node) : base(EnaStatus.Включен, null)
		{
			serialize = Save;
			contextType = SerializeContextType.Вход220в;
			Parent_item = parent_node;
			Tag = this;
			Тип = ПеречислениеТипВход220В.Технологический;
			IconImage = ImageHelper.GetResourceImageSource("m_imgPow_16x16");
			FontWeight = System.Windows.FontWeights.Normal;
			TreeNameUpdate();
			// The menu is created empty and collapsed, so opening it only selects the node through
			// the handler.
			ContextMenu = new System.Windows.Controls.ContextMenu();
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			ContextMenuOpening += Вход220В_ContextMenuOpening;
		}
		private void TreeNameUpdate()
		{
			ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, -1);
		}
		private void Вход220В_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
