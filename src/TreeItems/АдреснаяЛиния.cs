/*
 * A tree node that holds up to 128 АдресныйИзвещатель children, plus a UnitsCount dependency
 * property that each add and delete step changes along with Items. Adding goes through Add, which
 * clamps the count, appends clones that get free addresses and records an undo/redo command.
 * Deleting goes through Delete, which acts only on children whose ParentAccessor is null; the
 * clear action here and the detector's own delete action both use it. Save and Load handle the
 * name, UnitsCount and Тип in the same order.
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
   [DisplayName("m_имяАдреснаяЛиния")]
   public class АдреснаяЛиния : BaseDevContextClass
   {
      /// <summary>
      /// Upper bound on the number of children, used by Add and by the enabled state of the add
      /// menu item.
      /// </summary>
      private int MAX_AI_COUNTS = 128;
      private ПеречислениеТипАЛ _тип;

      /// <summary>
      /// Stored apart from Items. AddInternal and Delete change it in step with the children, while
      /// Load sets it straight from the file.
      /// </summary>
      public static readonly DependencyProperty UnitsCountProperty = DependencyProperty.Register("UnitsCount", typeof(int), typeof(АдреснаяЛиния));
      public int UnitsCount { get { return (int)GetValue(UnitsCountProperty); } set { SetValue(UnitsCountProperty, value); } }

      /// <summary>
      /// Setting the type refreshes the tree text and sets the icon for Кольцо or Луч; any other
      /// value keeps the previous icon.
      /// </summary>
      public ПеречислениеТипАЛ Тип
      {
         get { return _тип; }
         set
         {
            _тип = value;
            TreeNameUpdate();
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

      public int icount { get { return Items.Count; } }

      private void TreeNameUpdate()
      {
         ItemText = PrepareTreeHierarchyName(this, Тип);
      }

      #region Serialization
      /// <summary>
      /// Callback for LoadCfg.ParseFile that returns true for each name it handles. The node-start
      /// and end-of-node markers only refresh the tree text, and any other name returns false.
      /// </summary>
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

      /// <summary>
      /// Items are cleared first, so loading replaces the children instead of appending to them. In
      /// binary mode the name, a width-9 UnitsCount and the type come from a header in the order
      /// Save writes them, and the parser callback runs after that.
      /// </summary>
      public void Load(bool binSerialize)
      {
         Items.Clear();
         if (binSerialize)
         {
            Наименование = LoadCfg.ReadString(16);
            var data     = LoadCfg.ExtractData();
            UnitsCount   = data.Unpack(9);
            Тип          = data.Unpack<ПеречислениеТипАЛ>();
         }
         LoadCfg.ParseFile(Deserialize);
      }

      /// <summary>
      /// Uses the same widths that Load reads (16 for the name, 9 for UnitsCount) and then saves
      /// every child recursively between the open and close calls.
      /// </summary>
      public void Save()
      {
         SaveCfg.OpenRootObject(this);
         SaveCfg.PutElement("Наименование", Наименование, 16);
         SaveCfg.PutElement("UnitsCount", UnitsCount, 9);
         SaveCfg.PutElement("Тип", Тип);
         for (var i = 0; i < Items.Count; i++)
            SaveCfg.SaveRecursive((BaseTreeViewItemClass)Items[i]);
         SaveCfg.CloseRootObject();
      }
      #endregion

      #region ctors

      /// <summary>
      /// These are fields so that the context-menu handler can enable or disable them each time the
      /// menu opens.
      /// </summary>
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
         // Set last, so the icon is in place when construction finishes; a new line starts as
         // Кольцо.
         Тип = ПеречислениеТипАЛ.Кольцо;
      }
      #endregion


      /// <summary>
      /// Only a child with no ParentAccessor is removed. For any other child nothing changes,
      /// UnitsCount included, so callers can call this freely and only free children are affected.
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

      /// <summary>
      /// Pairs a removed device with the index it had when captured, so the undo of a clear can put
      /// it back.
      /// </summary>
      public class DeletedDeviceBackup
      {
         public АдресныйИзвещатель Device { get; set; }
         public int OldVisualIndex { get; set; }
      }
      /// <summary>
      /// Each clone is made after the previous one has been added, so GetEmptyAddress sees it. On
      /// an empty line a count of 3 gives addresses 1, 2 and 3.
      /// </summary>
      public void AddInternal(int count)
      {
         for (int i = 0; i < count; i++)
         {
            AddInternal(UIHelpers.int_aunit.Clone(this));
         }
      }
      /// <summary>
      /// A null argument is replaced by a fresh clone of the template. Each call adds one to
      /// UnitsCount and expands the node.
      /// </summary>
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

      /// <summary>
      /// Clamps the request so the line never goes past MAX_AI_COUNTS: with 126 children a request
      /// of 5 becomes 2. A result of zero or less returns before any history entry is made.
      /// </summary>
      public void Add(int countToAdd)
      {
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
         // The new children are the last countToAdd items. They are captured so that undo and redo
         // move exactly these objects.
         int startIndex = this.Items.Count - countToAdd;
         for (int i = 0; i < countToAdd; i++)
         {
            addedDevices.Add(this.Items[startIndex + i]);
         }

         // Undo removes the captured devices and subtracts countToAdd from UnitsCount. Redo
         // appends the same objects at the end again, so they keep the addresses they were given.
         ConfigHistoryManager.PlaceCommand(
             string.Format("добавления адресных устройств ({0} шт.)", countToAdd),
             () =>
             {
                foreach (var item in addedDevices)
                {
                   this.Items.Remove(item);
                }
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

      /// <summary>
      /// Removes every free child (ParentAccessor null) as one history step, and leaves bound
      /// children where they are.
      /// </summary>
      private void MiClear_Click(object sender, RoutedEventArgs e)
      {
         var targetLine = this;
         var mainWnd = (MainWindow)Application.Current.MainWindow;

         var deletedBackups = new List<DeletedDeviceBackup>();

         // Indexes are recorded before anything is removed, so each one is the device's position
         // in the full list.
         for (int i = 0; i < targetLine.Items.Count; i++)
         {
            if (targetLine.Items[i] is АдресныйИзвещатель v && v.ParentAccessor == null)
            {
               deletedBackups.Add(new DeletedDeviceBackup { Device = v, OldVisualIndex = i });
            }
         }

         // When no child is free, no history entry is placed.
         if (deletedBackups.Count == 0)
         {
            return;
         }

         int remainingCount = 0;
         // remainingCount moves forward only past bound children, because after a Delete the next
         // item slides into the same index. [F,F,B] takes three passes and ends as [B].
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
                   // Math.Min appends the device when the line is now shorter than its recorded
                   // index.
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
                // Redo deletes the same device objects again. Delete still checks ParentAccessor,
                // so any device that has become bound stays.
                foreach (var deleted in deletedBackups)
                {
                   targetLine.Delete(deleted.Device);
                }
                mainWnd.UpdateRibbonButtonsEnabling();
             },
             Application.Current.Resources.Contains("m_imgCamd16x16") ? (Application.Current.Resources["m_imgCamd16x16"] as System.Windows.Controls.Image)?.Source : null);
      }

      /// <summary>
      /// ContextMenuOpening bubbles up from child detectors, so the source check limits enabling
      /// and selection to menus opened on the line itself. Add is offered only below the limit, and
      /// Clear only when there are children.
      /// </summary>
      private void АдреснаяЛиния_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         if (e.Source == this)
         {
            miAdd.IsEnabled = this.Items.Count < MAX_AI_COUNTS;
            miClear.IsEnabled = this.Items.Count > 0;
            IsSelected = true;
         }
      }

      /// <summary>
      /// Returns the lowest address from 1 to 254 that no child detector uses. Children that are
      /// not detectors never match. With 1, 2 and 4 taken it returns 3, and with every address
      /// taken it returns 254.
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
}
