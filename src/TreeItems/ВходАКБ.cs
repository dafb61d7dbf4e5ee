/*
 * Tree node for a battery input with a name and a type; it defaults to Технологический and gets
 * the battery icon. Each assignment to Тип rebuilds ItemText, so loading a type also refreshes the
 * text. Save and Load mirror each other: the name at width 16, the type, then the children
 * recursively. In binary mode the type is unpacked from the bit field that follows the name.
 */
using Constructor.UI;

namespace Constructor.TreeItems
{
	// Класс входа АКБ
	[System.ComponentModel.DisplayName("m_имяВходАКБ")]
	public class ВходАКБ : BaseDevContextClass
	{
		/// <summary>
		/// Тип входа
		/// </summary>
		private ПеречислениеТипВходАКБ _тип;
		public ПеречислениеТипВходАКБ Тип
		{
			get { return _тип; }
			set 
			{ 
				_тип = value;
				TreeNameUpdate();
			}
		}
		// Десериализация
		private bool Deserialize(string name, string value)
		{
			// Unknown names return false; the context tag and the end-of-node tag re-run
			// TreeNameUpdate once the fields are in.
			if (name == "Наименование")
				Наименование = (string)LoadCfg.ParseElement(value);
			else if (name == "Тип")
				Тип = (ПеречислениеТипВходАКБ)LoadCfg.ParseElement(value);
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
				Наименование = LoadCfg.ReadString(16);
				BitField64 bit = LoadCfg.ExtractData();
				Тип = bit.Unpack<ПеречислениеТипВходАКБ>();
			}
			LoadCfg.ParseFile(Deserialize);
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

		public ВходАКБ(BaseTreeViewItemClass parent_node) : base(EnaStatus.Включен, null)
		{			
			serialize = Save;
			contextType = SerializeContextType.ВходАКБ;
			Parent_item = parent_node;
			Tag = this;
			Тип = ПеречислениеТипВходАКБ.Технологический;
			IconImage = ImageHelper.GetResourceImageSource("m_imgBat_16x16");
			FontWeight = System.Windows.FontWeights.Normal;
			ContextMenu = new System.Windows.Controls.ContextMenu();
			// The menu stays collapsed, so a right-click only selects this node.
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			TreeNameUpdate();
			ContextMenuOpening += ВходАКБ_ContextMenuOpening;
		}
		private void TreeNameUpdate()
		{
			ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, -1);
		}
		private void ВходАКБ_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
