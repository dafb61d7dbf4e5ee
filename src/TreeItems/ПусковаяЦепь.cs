using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Constructor.UI;
using Constructor.UIForms;
using static Constructor.UI.FieldNameHelper;

namespace Constructor.TreeItems
{
   [DisplayName("m_имяПЦ")]
   public class ПусковаяЦепь : BaseDevContextClass
   {
      #region autoimplementation ПеречислениеТипПЦ Тип & ПеречислениеТактикиПЦ
      private ПеречислениеТипПЦ _тип;
      private ПеречислениеТактикиПЦ _тактика;

      public ПеречислениеТипПЦ Тип
      {
         get { return _тип; }
         set
         {
            _тип = value;
            TreeNameUpdate();
         }
      }

      public ПеречислениеТактикиПЦ Тактика
      {
         get { return _тактика; }
         set
         {
            _тактика = value;
            TreeNameUpdate();
         }
      }
      #endregion
      #region Serialization
      private bool Deserialize(string name, string value)
      {
         if (name == "Наименование") { Наименование = (string)LoadCfg.ParseElement(value); }
         else if (name == "Тип") { Тип = (ПеречислениеТипПЦ)LoadCfg.ParseElement(value); }
         else if (name == "Тактика") { Тактика = (ПеречислениеТактикиПЦ)LoadCfg.ParseElement(value); }
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name) { TreeNameUpdate(); }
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
            var data     = LoadCfg.ExtractData();
            // Тип and Тактика are read in the same order Save writes them; each setter refreshes
            // the caption.
            Тип          = data.Unpack<ПеречислениеТипПЦ>();
            Тактика      = data.Unpack<ПеречислениеТактикиПЦ>();
         }
         LoadCfg.ParseFile(Deserialize);
      }

      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         SaveCfg.PutElement("Тип", Тип);
         SaveCfg.PutElement("Тактика", Тактика);
         for (int i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         SaveCfg.CloseRootObject();
      }
      #endregion

      public ПусковаяЦепь(BaseTreeViewItemClass parent_item)
         : base(EnaStatus.Включен)
      {
         serialize = Save;
         contextType = SerializeContextType.ПусковаяЦепь;
         Parent_item = parent_item;
         Tag = this;

         IconImage = ImageHelper.GetResourceImageSource("m_imgGlowPlug_16x16");
         FontWeight = FontWeights.Normal;
         TreeNameUpdate();

         ContextMenu = new ContextMenu();
         ContextMenu.Visibility = Visibility.Collapsed;
         ContextMenuOpening += ПусковаяЦепь_ContextMenuOpening;
      }

      private void ПусковаяЦепь_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         IsSelected = true;
      }

      private void TreeNameUpdate()
      {
         ItemText = PrepareTreeHierarchyName(this, Тип);
      }
   }
}
