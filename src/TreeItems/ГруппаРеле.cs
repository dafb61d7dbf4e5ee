/*
 * Tree node grouping relay children, with icount being the relay count shown in its caption. The
 * constructor creates icount Реле children indexed from 0, passing them the owning device rather
 * than this group. Save writes the name and icount and then recurses into the relays. Load reads
 * name and icount back in binary or element form and refreshes the caption at the node's end
 * marker.
 */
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
   public class ГруппаРеле : BaseTreeViewItemClass
   {
      /// <summary>
      /// icount defaults to 4 until the constructor or a load sets it. Save and binary Load both
      /// use width 4 for it, so those two must change together.
      /// </summary>
      private int icount = 4;

      public int _icount { get { return icount; } }

      private bool Deserialize(string name, string value)
      {
         if (name == "icount")
            icount = (int)LoadCfg.ParseElement(value);
         else if (name == "Наименование")
            Наименование = (string)LoadCfg.ParseElement(value);
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
         {
            UpdateDisplayName();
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
            var data     = LoadCfg.ExtractData();
            // Binary mode unpacks icount with width 4. Items were cleared above and are not
            // rebuilt from icount here.
            icount       = data.Unpack(4);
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

      public void UpdateDisplayName()
      {
         // With icount 4, for example, the caption is the m_имяРеле resource text followed by "
         // (4)".
         ItemText = ((string)Application.Current.Resources["m_имяРеле"]) + " (" + icount + ")";
      }

      public ГруппаРеле(BaseTreeViewItemClass basedevice, int icount = 4)
      {
         serialize = Save;
         contextType = SerializeContextType.ГруппаРеле;
         Parent_item = basedevice;
         FontWeight = FontWeights.Bold;
         // The parameter shadows the field, so this. is needed to store it.
         this.icount = icount;
         for (int i = 0; i < icount; i++)
         {
            // Relays get indexes 0 to icount−1 and the device as their parent, not this group.
            Реле r = new Реле(basedevice, i);
            Items.Add(r);
         }

         Tag = this;
         ContextMenu = new ContextMenu();
         ContextMenu.Visibility = Visibility.Collapsed;
         ContextMenuOpening += ГруппаРеле_ContextMenuOpening;
         UpdateDisplayName();
      }

      private void ГруппаРеле_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         IsSelected = true;
      }
   }
}
