/*
 * Tree node for a control block. It owns power, 12 V output, ВТС, tamper, a Ключи group and a
 * relay group of four relays. Create sets Save as the serialize delegate and builds the children
 * in display order. Load clears them and reads the name and address, from a binary header or
 * through ParseFile with Deserialize as the callback. Deserialize rebinds the child fields at the
 * node's end marker. RemoveSelf detaches every child from the desk, removes the node from its
 * parent and refreshes the ribbon buttons.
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
   [Serializable]
   [Description("m_текстБУ")]
   [DisplayName("m_имяБУ")]
   public class БлокУправления : BaseDevClass
   {
      /// <summary>
      /// References to the children, kept so Save and RemoveSelf can reach each one directly.
      /// Deserialize reassigns them after a load.
      /// </summary>
      private Ключи keys;
      private ГруппаРеле gr;
      private Питание inPow;
      private Выход12В v12;
      private ВТС vts;
      private Тампер tamper;

      public БлокУправления()
      {
         Create(null);
      }

      public БлокУправления(BaseTreeViewItemClass parent_item)
      {
         Create(parent_item);
      }
      #region Serialization
      /// <summary>
      /// ParseFile callback; it returns false for element names this node does not own.
      /// </summary>
      private bool Deserialize(string name, string value)
      {
         if (name == "Наименование")
            Наименование = LoadCfg.ParseElement(value) as string;
         else if (name == "DeviceAddress")
            DeviceAddress = (int)LoadCfg.ParseElement(value);
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
         {
            // Runs at the node's own tag or the end-of-node marker. Items now holds the loaded
            // children, so each field is looked up by its context type.
            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
            keys = (Ключи)FileHelper.FindNodeObject(Items, SerializeContextType.Ключи);
            gr = (ГруппаРеле)FileHelper.FindNodeObject(Items, SerializeContextType.ГруппаРеле);
            v12 = (Выход12В)FileHelper.FindNodeObject(Items, SerializeContextType.Выход12в);
            vts = (ВТС)FileHelper.FindNodeObject(Items, SerializeContextType.ВТС);
            tamper = (Тампер)FileHelper.FindNodeObject(Items, SerializeContextType.Тампер);
            inPow = (Питание)FileHelper.FindNodeObject(Items, SerializeContextType.Питание);
            // A missing power child is created and put at index 0, keeping power first as Create
            // places it.
            if (inPow == null)
            {
               Items.Insert(0, inPow = new Питание(this));
            }
         }
         else
            return false;
         return true;
      }

      public void Load(bool binSerialize)
      {
         // Clear drops the default children from Create before loading.
         Items.Clear();
         if (binSerialize)
         {
            // Binary header: the name read with ReadString(16), then the address as one unsigned
            // byte, the same layout Save writes.
            Наименование = LoadCfg.ReadString(16);
            DeviceAddress = LoadCfg.ReadUInt8();
            LoadCfg.ExtractData();
         }
         LoadCfg.ParseFile(Deserialize);
      }

      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         // The cast keeps only the low byte, so the address must stay within 0–255.
         SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);
         // Items are written in order and must be BaseTreeViewItemClass, since a direct cast is
         // used here.
         for (int i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         // Device contexts are written after all children and before the root object is closed.
         SaveCfg.CheckDeviceContext(keys);
         SaveCfg.CheckDeviceContext(gr);
         SaveCfg.CheckDeviceContext(v12);
         SaveCfg.CheckDeviceContext(tamper);
         SaveCfg.CheckDeviceContext(vts);
         SaveCfg.CheckDeviceContext(inPow);
         SaveCfg.CloseRootObject();
      }
      #endregion

      private void Create(BaseTreeViewItemClass parent_item)
      {
         serialize = Save;
         // contextType is the tag Deserialize compares against to know the node's data has ended.
         contextType = SerializeContextType.БУ;
         Parent_item = parent_item;
         // Ключи receives 8 and ГруппаРеле receives 4; the relay group creates that many Реле
         // children.
         keys = new Ключи(this, 8);
         gr = new ГруппаРеле(this, 4);
         inPow = new Питание(this);
         v12 = new Выход12В(this);
         vts = new ВТС(this);
         tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

         // The Add order is both the tree order and the order Save writes children.
         Items.Add(inPow);
         Items.Add(v12);
         Items.Add(vts);
         Items.Add(tamper);
         Items.Add(keys);
         Items.Add(gr);

         ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

         ContextMenu = new ContextMenu();
         MenuItem miDel = new MenuItem();
         miDel.Icon = Application.Current.Resources["m_imgDelete_16x16"];
         miDel.Header = Application.Current.Resources["m_имяУдалить"];
         miDel.Click += MiDelete_Click;
         this.ContextMenu.Items.Add(miDel);
      }

      public void RemoveSelf()
      {
         // Each child is removed from the desk first; then the node leaves its parent, if any, and
         // the main window refreshes ribbon button states.
         keys.RemoveSelfFromDesk();
         gr.RemoveSelfFromDesk();
         v12.RemoveSelfFromDesk();
         vts.RemoveSelfFromDesk();
         tamper.RemoveSelfFromDesk();
         inPow.RemoveSelfFromDesk();
         if (Parent_item != null)
            Parent_item.Items.Remove(this);
         ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
      }

      private void MiDelete_Click(object sender, RoutedEventArgs e)
      {
         // The delete menu item runs RemoveSelf through the shared block-delete workflow.
         ExecuteBlockDeleteWorkflow(RemoveSelf);
      }
   }
}
