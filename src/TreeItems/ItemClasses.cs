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
      private int icount = 4;

      public int _icount { get { return icount; } }

      /// <summary>
      /// Returns false for unknown names so ParseFile can pass them on. The node header or end
      /// marker refreshes the caption once icount has been read.
      /// </summary>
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
      /// Clears children first; ParseFile is expected to rebuild them from the file, so the relays
      /// made by the constructor are not kept. In binary form the name and count are read before
      /// the nested nodes.
      /// </summary>
      public void Load(bool binSerialize)
      {
         Items.Clear();
         if (binSerialize)
         {
            Наименование = LoadCfg.ReadString(16);
            var data     = LoadCfg.ExtractData();
            // 4 is the packed width and must match the width passed in Save.
            icount       = data.Unpack(4);
         }
         LoadCfg.ParseFile(Deserialize);
      }

      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         // Name width 16 and count width 4 must match the reads in Load.
         SaveCfg.PutElement("icount", icount, 4);
         for (int i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         SaveCfg.CloseRootObject();
      }

      public void UpdateDisplayName()
      {
         ItemText = ((string)Application.Current.Resources["m_имяРеле"]) + " (" + icount + ")";
      }

      public ГруппаРеле(BaseTreeViewItemClass basedevice, int icount = 4)
      {
         serialize = Save;
         contextType = SerializeContextType.ГруппаРеле;
         Parent_item = basedevice;
         FontWeight = FontWeights.Bold;
         this.icount = icount;
         // Creates icount relays, indexed from 0; the relays get the device as parent and not this
         // group.
         for (int i = 0; i < icount; i++)
         {
            Реле r = new Реле(basedevice, i);
            Items.Add(r);
         }

         Tag = this;
         ContextMenu = new ContextMenu();
         // The menu is hidden, so opening it only selects the node.
         ContextMenu.Visibility = Visibility.Collapsed;
         ContextMenuOpening += ГруппаРеле_ContextMenuOpening;
         UpdateDisplayName();
      }

      private void ГруппаРеле_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         IsSelected = true;
      }
   }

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

   [Serializable]
   [Description("m_текстБУ")]
   [DisplayName("m_имяБУ")]
   public class БлокУправления : BaseDevClass
   {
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
      /// On the header or end marker the child references are rebound to the nodes just loaded. A
      /// missing power node is recreated at position 0 so RemoveSelf and Save can rely on inPow.
      /// </summary>
      private bool Deserialize(string name, string value)
      {
         if (name == "Наименование")
            Наименование = LoadCfg.ParseElement(value) as string;
         else if (name == "DeviceAddress")
            DeviceAddress = (int)LoadCfg.ParseElement(value);
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
         {
            ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
            keys = (Ключи)FileHelper.FindNodeObject(Items, SerializeContextType.Ключи);
            gr = (ГруппаРеле)FileHelper.FindNodeObject(Items, SerializeContextType.ГруппаРеле);
            v12 = (Выход12В)FileHelper.FindNodeObject(Items, SerializeContextType.Выход12в);
            vts = (ВТС)FileHelper.FindNodeObject(Items, SerializeContextType.ВТС);
            tamper = (Тампер)FileHelper.FindNodeObject(Items, SerializeContextType.Тампер);
            inPow = (Питание)FileHelper.FindNodeObject(Items, SerializeContextType.Питание);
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
         Items.Clear();
         if (binSerialize)
         {
            Наименование = LoadCfg.ReadString(16);
            // The address is stored as one byte, matching the byte cast in Save, so addresses
            // above 255 do not round-trip.
            DeviceAddress = LoadCfg.ReadUInt8();
            LoadCfg.ExtractData();
         }
         LoadCfg.ParseFile(Deserialize);
      }

      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         SaveCfg.PutElement("DeviceAddress", (byte)DeviceAddress);
         for (int i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         // Runs after the children are written, for each fixed sub-node reference.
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
         contextType = SerializeContextType.БУ;
         Parent_item = parent_item;
         keys = new Ключи(this, 8);
         gr = new ГруппаРеле(this, 4);
         inPow = new Питание(this);
         v12 = new Выход12В(this);
         vts = new ВТС(this);
         tamper = new Тампер(this, ПеречислениеТипТампера.Отключен);

         // Child order sets display order and save order: power first, then 12 V output, ВТС,
         // tamper, keys, relays.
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

      /// <summary>
      /// Detaches every fixed sub-node from the desk before taking the block out of its parent,
      /// then refreshes the ribbon buttons.
      /// </summary>
      public void RemoveSelf()
      {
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
         ExecuteBlockDeleteWorkflow(RemoveSelf);
      }
   }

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

   [DisplayName("m_имяАдреснаяЛиния")]
   public class АдреснаяЛиния : BaseDevContextClass
   {
      /// <summary>
      /// Upper limit for child nodes on one line; used by Add and by the menu enabling.
      /// </summary>
      private int MAX_AI_COUNTS = 128;
      private ПеречислениеТипАЛ _тип;

      /// <summary>
      /// UnitsCount is a dependency property, so bindings see each increment and decrement.
      /// </summary>
      public static readonly DependencyProperty UnitsCountProperty = DependencyProperty.Register("UnitsCount", typeof(int), typeof(АдреснаяЛиния));
      public int UnitsCount { get { return (int)GetValue(UnitsCountProperty); } set { SetValue(UnitsCountProperty, value); } }

      public ПеречислениеТипАЛ Тип
      {
         get { return _тип; }
         set
         {
            _тип = value;
            TreeNameUpdate();
            // Only Кольцо and Луч set an icon; any other value keeps the previous one.
            switch (_тип)
            {
               case ПеречислениеТипАЛ.Кольцо:
                  IconImage = ImageHelper.GetResourceImageSource("m_imgAIRing_16x16");
                  break;

               case ПеречислениеТипАЛ.Луч:
                  IconImage = ImageHelper.GetResourceImageSource("m_imgAI2Lines_16x16");
                  break;
            }
         }
      }

      /// <summary>
      /// icount counts every child node and may differ from the stored UnitsCount, which changes
      /// only through Add, Delete and the undo actions.
      /// </summary>
      public int icount { get { return Items.Count; } }

      private void TreeNameUpdate()
      {
         ItemText = PrepareTreeHierarchyName(this, Тип);
      }

      #region Serialization
      private bool Deserialize(string name, string value)
      {
         if (name == "Наименование")
            Наименование = (string)LoadCfg.ParseElement(value);
         else if (name == "UnitsCount")
            UnitsCount = (int)LoadCfg.ParseElement(value);
         else if (name == "Тип")
            Тип = (ПеречислениеТипАЛ)LoadCfg.ParseElement(value);
         else if (FieldNameHelper.GetEnumName(contextType) == name || FieldNameHelper.GetEnumName(SerializeContextType.КонецУзла) == name)
         {
            TreeNameUpdate();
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
            // 9 is the packed width for UnitsCount and must match the width passed in Save.
            UnitsCount   = data.Unpack(9);
            Тип          = data.Unpack<ПеречислениеТипАЛ>();
         }
         LoadCfg.ParseFile(Deserialize);
      }

      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         // Field widths and order here must match the binary read in Load.
         SaveCfg.PutElement("UnitsCount", UnitsCount, 9);
         SaveCfg.PutElement("Тип", Тип);
         for (var i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         SaveCfg.CloseRootObject();
      }
      #endregion

      #region ctors

      private MenuItem miClear = new MenuItem();
      private MenuItem miAdd = new MenuItem();
      public АдреснаяЛиния(BaseTreeViewItemClass parent_node)
         : base(EnaStatus.Включен)
      {
         serialize = Save;
         contextType = SerializeContextType.АдреснаяЛиния;
         Parent_item = parent_node;
         this.FontWeight = FontWeights.Bold;
         TreeNameUpdate();
         this.Tag = this;

         this.ContextMenu = new ContextMenu();

         miAdd.Icon = Application.Current.Resources["m_imgAdd_16x16"];
         miAdd.Header = Application.Current.Resources["m_имяДобавить"] + " " + Application.Current.Resources["m_имяАИ"];
         miAdd.Click += Mi_ClickДобавить;
         this.ContextMenu.Items.Add(miAdd);

         miClear.Icon = Application.Current.Resources["m_imgDelete_16x16"];
         miClear.Header = Application.Current.Resources["m_имяОчистить"];
         miClear.Click += MiClear_Click;
         this.ContextMenu.Items.Add(miClear);

         this.ContextMenuOpening += АдреснаяЛиния_ContextMenuOpening;
         // Тип is set last so its setter runs TreeNameUpdate and picks the icon after the menu and
         // the other fields exist.
         Тип = ПеречислениеТипАЛ.Кольцо;
      }
      #endregion


      /// <summary>
      /// Detectors owned through a ParentAccessor are left in place; only free detectors are
      /// removed, and only then is UnitsCount decremented.
      /// </summary>
      public void Delete(АдресныйИзвещатель v)
      {
         if (v.ParentAccessor == null)
         {
            this.Items.Remove(v);
            TreeNameUpdate();
            UnitsCount--;
         }
      }

      public class DeletedDeviceBackup
      {
         public АдресныйИзвещатель Device { get; set; }
         public int OldVisualIndex { get; set; }
      }
      public void AddInternal(int count)
      {
         for (int i = 0; i < count; i++)
         {
            AddInternal(UIHelpers.int_aunit.Clone(this));
         }
      }
      public void AddInternal(АдресныйИзвещатель v = null)
      {
         if (v == null)
         {
            v = UIHelpers.int_aunit.Clone(this);
         }
         this.Items.Add(v);
         TreeNameUpdate();
         UnitsCount++;
         IsExpanded = true;
      }

      public void Add(int countToAdd)
      {
         // Clamps so that Items.Count never goes above MAX_AI_COUNTS. Example: 120 items plus a
         // request for 10 gives 128 - 120 = 8. With 128 items already present the result is 0 and
         // the next check returns.
         if (countToAdd + this.Items.Count >= MAX_AI_COUNTS)
         {
            countToAdd = MAX_AI_COUNTS - this.Items.Count;
         }

         if (countToAdd <= 0)
         {
            return;
         }

         AddInternal(countToAdd);

         var addedDevices = new List<object>();
         // AddInternal appends at the end, so the new devices are the last countToAdd items;
         // collecting these exact objects lets undo and redo move the same instances.
         int startIndex = this.Items.Count - countToAdd;
         for (int i = 0; i < countToAdd; i++)
         {
            addedDevices.Add(this.Items[startIndex + i]);
         }

         ConfigHistoryManager.PlaceCommand(
             string.Format("добавления адресных устройств ({0} шт.)", countToAdd),
             () =>
             {
                // Undo and redo skip TreeNameUpdate, unlike the AddInternal and Delete paths.
                foreach (var item in addedDevices)
                {
                   this.Items.Remove(item);
                }
                // UnitsCount is kept in step by hand because undo removes items directly instead
                // of going through Delete.
                this.UnitsCount -= countToAdd;
                ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
             },
             () =>
             {
                foreach (var item in addedDevices)
                {
                   this.Items.Add(item);
                }
                this.UnitsCount += countToAdd;
                ((MainWindow)Application.Current.MainWindow).UpdateRibbonButtonsEnabling();
             },
             UIHelpers.int_aunit?.IconImage);
      }

      private void Mi_ClickДобавить(object sender, RoutedEventArgs e)
      {
         Add(1);
      }

      private void MiClear_Click(object sender, RoutedEventArgs e)
      {
         var targetLine = this;
         var mainWnd = (MainWindow)Application.Current.MainWindow;

         var deletedBackups = new List<DeletedDeviceBackup>();

         // Indices are captured before any removal so undo can put each device back at its visual
         // position.
         for (int i = 0; i < targetLine.Items.Count; i++)
         {
            // Only detectors with no ParentAccessor count as free; Delete ignores the others, so
            // the backup list must apply the same filter or undo would reinsert items that never
            // left.
            if (targetLine.Items[i] is АдресныйИзвещатель v && v.ParentAccessor == null)
            {
               var backup = new DeletedDeviceBackup { Device = v, OldVisualIndex = i };
               deletedBackups.Add(backup);
            }
         }

         if (deletedBackups.Count == 0)
         {
            return;
         }

         // The index advances only when the item stays, because Delete shrinks Items and the next
         // candidate slides into the same slot. A plain for loop would skip the item after every
         // removed one.
         int remainingCount = 0;
         while (remainingCount < targetLine.Items.Count)
         {
            if (targetLine.Items[remainingCount] is АдресныйИзвещатель v && v.ParentAccessor == null)
            {
               targetLine.Delete(v);
            }
            else
            {
               remainingCount++;
            }
         }

         string deviceText = deletedBackups.Count == 1 ?
                             "свободного устройства" :
                             string.Format("свободных устройств ({0} шт.)", deletedBackups.Count);

         ConfigHistoryManager.PlaceCommand(
             "очистки " + deviceText + " с адресной линии",
             () =>
             {
                // Restore in ascending capture order, so every item before a device's old index is
                // already back in place when that device is reinserted.
                // Example: [F0,B1,F2,B3] (F free, B bound) is cleared to [B1,B3]; F0 goes back at 0
                // and then F2 at 2, giving [F0,B1,F2,B3] again.
                for (int i = 0; i < deletedBackups.Count; i++)
                {
                   var item = deletedBackups[i];
                   var v = item.Device;
                   // The index is clamped to the current count because other commands may have
                   // shortened the line since the clear; Insert past Count would throw.
                   int insertPos = Math.Min(item.OldVisualIndex, targetLine.Items.Count);
                   targetLine.Items.Insert(insertPos, v);
                   targetLine.UnitsCount++;
                }
                targetLine.TreeNameUpdate();
                targetLine.IsExpanded = true;
                mainWnd.UpdateRibbonButtonsEnabling();
             },
             () =>
             {
                foreach (var deleted in deletedBackups)
                {
                   targetLine.Delete(deleted.Device);
                }
                mainWnd.UpdateRibbonButtonsEnabling();
             },
             Application.Current.Resources.Contains("m_imgCamd16x16") ? (Application.Current.Resources["m_imgCamd16x16"] as System.Windows.Controls.Image)?.Source : null);
      }

      private void АдреснаяЛиния_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         // Handles only menus opened on this node itself and not ones bubbled up from child
         // detectors, so enabling and selection apply to the line alone.
         if (e.Source == this)
         {
            miAdd.IsEnabled = this.Items.Count < MAX_AI_COUNTS;
            miClear.IsEnabled = this.Items.Count > 0;
            IsSelected = true;
         }
      }

      /// <summary>
      /// Returns the lowest address from 1 to 254 that no child detector uses. Items that are not
      /// detectors never match. When all are taken it returns 254, which is already in use.
      /// </summary>
      public int GetEmptyAddress()
      {
         for (int i = 1; i < 255; i++)
         {
            int j = 0;
            for (; j < Items.Count; j++)
            {
               if ((Items[j] as АдресныйИзвещатель)?.Адрес == i)
                  break;
            }
            if (j == Items.Count)
               return i;
         }
         return 254;
      }
   }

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
            // As in the control unit, the references are rebound after loading and a missing power
            // node is recreated first.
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

         // Same order as the control unit, with the addressable line last in place of keys and
         // relays.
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

      private void MiDelete_Click(object sender, RoutedEventArgs e)
      {
         ExecuteBlockDeleteWorkflow(RemoveSelf);
      }
   }
}
