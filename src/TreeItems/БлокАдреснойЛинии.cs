/*
 * A device block that owns five child nodes, a Питание, a Выход12В, a ВТС, a Тампер and an
 * АдреснаяЛиния, created in that order with the line last. The private fields point at these
 * children. Because Load clears Items, the fields are found again by context type once a load
 * reaches the node markers. Save writes the block's name and address, then each child, then passes
 * each field to SaveCfg.CheckDeviceContext.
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
   [Description("m_текстБАЛ")]
   [DisplayName("m_имяБАЛ")]
   public class БлокАдреснойЛинии : BaseDevClass
   {
      private АдреснаяЛиния al;
      private Питание inPow;
      private Выход12В v12;
      private ВТС vts;
      private Тампер tamper;

      public БлокАдреснойЛинии()
      {
         Create(null);
      }

      public БлокАдреснойЛинии(BaseTreeViewItemClass parent_item = null)
      {
         Create(parent_item);
      }

      #region Serialization
      /// <summary>
      /// On the node-start or end-of-node marker the tree text is rebuilt and every child field is
      /// looked up again in Items. A missing Питание is created and inserted first, while the other
      /// fields stay null when their child is absent.
      /// </summary>
      private bool Deserialize(string name, string value)
      {
         if (name == "Наименование")
         {
            Наименование = LoadCfg.ParseElement(value) as string;
         }
         else if (name == "DeviceAddress")
         {
            DeviceAddress = (int)LoadCfg.ParseElement(value);
         }
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
         {
            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
            v12 = (Выход12В)FileHelper.FindNodeObject(Items, SerializeContextType.Выход12в);
            vts = (ВТС)FileHelper.FindNodeObject(Items, SerializeContextType.ВТС);
            tamper = (Тампер)FileHelper.FindNodeObject(Items, SerializeContextType.Тампер);
            inPow = (Питание)FileHelper.FindNodeObject(Items, SerializeContextType.Питание);
            al = (АдреснаяЛиния)FileHelper.FindNodeObject(Items, SerializeContextType.АдреснаяЛиния);
            if (inPow == null)
            {
               Items.Insert(0, inPow = new Питание(this));
            }
         }
         else
            return false;
         return true;
      }

      /// <summary>
      /// In binary mode the header holds the name (width 16) and a one-byte address. The data block
      /// after it is read and discarded before the parser callback runs.
      /// </summary>
      public void Load(bool binSerialize)
      {
         Items.Clear();
         if (binSerialize)
         {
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
         // The address is cast to a byte, so only its low eight bits are written: 300 is stored as
         // 44.
         SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);
         for (int i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         SaveCfg.CheckDeviceContext(al);
         SaveCfg.CheckDeviceContext(v12);
         SaveCfg.CheckDeviceContext(tamper);
         SaveCfg.CheckDeviceContext(vts);
         SaveCfg.CheckDeviceContext(inPow);
         SaveCfg.CloseRootObject();
      }
      #endregion

      /// <summary>
      /// Children are added with Питание first and the line last, and Тампер starts as Отключен.
      /// The tree text is built only after the children exist.
      /// </summary>
      private void Create(BaseTreeViewItemClass parent_item)
      {
         serialize = Save;
         contextType = SerializeContextType.БАЛ;
         Parent_item = parent_item;
         al = new АдреснаяЛиния(this);
         inPow = new Питание(this);
         v12 = new Выход12В(this);
         vts = new ВТС(this);
         tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

         Items.Add(inPow);
         Items.Add(v12);
         Items.Add(vts);
         Items.Add(tamper);
         Items.Add(al);

         ItemText = DataHelper.GenerateDeviceTreeNodeName(this);

         ContextMenu = new ContextMenu();
         MenuItem miDel = new MenuItem();
         miDel.Icon = Application.Current.Resources["m_imgDelete_16x16"];
         miDel.Header = Application.Current.Resources["m_имяУдалить"];
         miDel.Click += MiDelete_Click;
         this.ContextMenu.Items.Add(miDel);
      }

      /// <summary>
      /// Each child is taken off the desk before the block leaves its parent's Items, and the
      /// ribbon buttons are refreshed afterwards. A block with no parent is still taken off the
      /// desk through its children.
      /// </summary>
      public void RemoveSelf()
      {
         al.RemoveSelfFromDesk();
         v12.RemoveSelfFromDesk();
         vts.RemoveSelfFromDesk();
         tamper.RemoveSelfFromDesk();
         inPow.RemoveSelfFromDesk();
         if (Parent_item != null)
            Parent_item.Items.Remove(this);
         ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
      }

      /// <summary>
      /// RemoveSelf is passed as the action that ExecuteBlockDeleteWorkflow carries out.
      /// </summary>
      private void MiDelete_Click(object sender, RoutedEventArgs e)
      {
         ExecuteBlockDeleteWorkflow(RemoveSelf);
      }
   }
}
