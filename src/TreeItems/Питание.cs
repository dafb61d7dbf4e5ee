/*
 * Tree node for extra power, with a name and a type that starts as Отключен. Each assignment to
 * Тип rebuilds ItemText through PrepareTreeHierarchyName with index -1. The constructor sets
 * serialize to Save and the Питание context type, so the configuration writer calls Save. Save and
 * Load use the same order: the name at width 16, the type, then the children. Deserialize handles
 * named fields after any binary ones.
 */
using Constructor.UI;

namespace Constructor.TreeItems
{
	// Класс дополнительного питания
	[System.ComponentModel.DisplayName("m_имяПитание")]
	public class Питание : BaseDevContextClass
	{
		/// <summary>
		/// Тип питания
		/// </summary>
		private ПеречислениеТипПитание _тип;
		public ПеречислениеТипПитание Тип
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
			// Returns false for unhandled names; the context tag or the end-of-node tag only
			// refreshes the text.
			if (name == "Наименование")
				Наименование = (string)LoadCfg.ParseElement(value);
			else if (name == "Тип")
				Тип = (ПеречислениеТипПитание)LoadCfg.ParseElement(value);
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
				Тип = bit.Unpack<ПеречислениеТипПитание>();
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

		public Питание(BaseTreeViewItemClass parent) : base(EnaStatus.Включен, null)
		{
			serialize = Save;
			contextType = SerializeContextType.Питание;
			Parent_item = parent;
			IconImage = null;
			Tag = this;
			// The type starts as Отключен; its setter also sets the first ItemText.
			Тип = ПеречислениеТипПитание.Отключен;
			IconImage = ImageHelper.GetResourceImageSource("m_imgPowin_16x16");
			FontWeight = System.Windows.FontWeights.Normal;
			TreeNameUpdate();
			ContextMenu = new System.Windows.Controls.ContextMenu();
			ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
			ContextMenuOpening += Питание_ContextMenuOpening;
		}
		private void TreeNameUpdate()
		{
			ItemText = FieldNameHelper.PrepareTreeHierarchyName(this, Тип, -1);
		}
		private void Питание_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			IsSelected = true;
		}
	}
}
