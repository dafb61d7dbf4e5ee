/*
 * Tree node for a 12 V output with a name and a type that defaults to Технологический. Setting
 * Тип, or reaching the node's context tag or end tag while loading, rebuilds ItemText with index
 * -1. The constructor wires serialize to Save and the context type so the writer can emit it. Load
 * clears the children, optionally reads the binary name and type, then parses the named fields.
 */
using Constructor.UI;

namespace Constructor.TreeItems
{
	[System.ComponentModel.DisplayName("m_имяВыход12В")]
	public class Выход12В : BaseDevContextClass
	{
		/// <summary>
		/// Тип выхода
		/// </summary>
		private ПеречислениеТипВыход12В _тип;
		public ПеречислениеТипВыход12В Тип
		{
			get { return _тип; }
			set
			{
				_тип = value;
				TreeNameUpdate();
			}
		}
		/// <summary>
		/// Десериализация
		/// </summary>
		private bool Deserialize(string name, string value)
		{
			if (name == "Наименование")
				Наименование = (string)LoadCfg.ParseElement(value);
			else if (name == "Тип")
				Тип = (ПеречислениеТипВыход12В)LoadCfg.ParseElement(value);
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
				// The name is read at width 16 and the type is unpacked from the next bit field,
				// the same order Save writes them.
				Наименование = LoadCfg.ReadString(16);
				BitField64 bit = LoadCfg.ExtractData();
				Тип = bit.Unpack<ПеречислениеТипВыход12В>();
			}
			LoadCfg.ParseFile(Deserialize);
		}

		/// <summary>
		/// Children are written after this node's own fields and before the root object is closed,
		/// so they nest inside it.
		/// </summary>
		public void Save()
		{
			SaveCfg.OpenRootObject(this);
			SaveCfg.PutElement("Наименование", Наименование, 16);
			SaveCfg.PutElement("Тип", Тип);
			for (int i = 0; i < Items.Count; i++)
				SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
			SaveCfg.CloseRootObject();
		}

		public Выход12В(BaseTreeViewItemClass parent) : base(EnaStatus.Включен, null)
		{
			serialize = Save;
			contextType = SerializeContextType.Выход12в;
			Parent_item = parent;
			IconImage = null;
			Tag = this;
			Тип = ПеречислениеТипВыход12В.Технологический;
			IconImage = ImageHelper.GetResourceImageSource("m_imgPowout_16x16");
			FontWeight = System.Windows.FontWeights.Normal;
			TreeNameUpdate();
			ContextMenu = new System.Windows.Controls.ContextMenu();
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			ContextMenuOpening += Выход12В_ContextMenuOpening;
		}
		private void TreeNameUpdate()
		{
			ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, -1);
		}
		private void Выход12В_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
