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
   public class Шлейфы : BaseTreeViewItemClass
   {
      private int icount = 8;

      public int _icount { get { return icount; } }

      private List<Шлейф> lsh_list;
      private List<Шлейф> lshList
      {
         get { return lsh_list; }
         set { lsh_list = value; }
      }

      public void UpdateDisplayName() { ItemText = ((string)Application.Current.Resources["m_имяШлейфы"]) + " (" + icount + ")"; }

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
      /// <summary>
      /// Same layout as the relay group: name of 16, then count of width 4, then child nodes.
      /// lsh_list is not refilled here.
      /// </summary>
      public void Load(bool binSerialize)
      {
         Items.Clear();
         if (binSerialize)
         {
            Наименование = LoadCfg.ReadString(16);
            var data     = LoadCfg.ExtractData();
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

      public Шлейфы(BaseTreeViewItemClass parent_node, int icount = 8)
      {
         contextType = SerializeContextType.Шлейфы;
         serialize = Save;
         this.Parent_item = parent_node;
         this.FontWeight = FontWeights.Bold;

         lsh_list = new List<Шлейф>();
         this.icount = icount;
         // Each loop is added both to lsh_list and to the tree.
         for (int i = 0; i < icount; i++)
         {
            Шлейф s = new Шлейф(this, i);
            lsh_list.Add(s);
            Items.Add(s);
         }
         this.Tag = this;
         UpdateDisplayName();

         ContextMenu = new ContextMenu();
         ContextMenu.Visibility = Visibility.Collapsed;
         ContextMenuOpening += Шлейфы_ContextMenuOpening;
      }

      private void Шлейфы_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         IsSelected = true;
      }
   }
}
