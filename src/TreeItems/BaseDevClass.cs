using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Threading;
using Constructor.UI;

namespace Constructor.TreeItems
{
	// Базовый класс устройства на дереве
	public class BaseDevClass : BaseTreeViewItemClass
	{
		/// <summary>
		/// Browsable has no effect on a field. The property grid sees DeviceAddress instead.
		/// </summary>
		[Browsable(false)]
		private int bAddress;
		
		[Display(Name = "m_имяАдрес")]
		public int DeviceAddress
		{
			get
			{
				return bAddress;
			}
			// Every change to the address rebuilds the tree text, because the node name includes
			// the address.
			set
			{
				bAddress = value;
				ItemText = DataHelper.GenerateDeviceTreeNodeName(this);
			}
		}
		/// <summary>
		/// This constructor sets only the address and skips the default icon.
		/// </summary>
		public BaseDevClass(byte bAddress = 0)
		{
			this.bAddress = bAddress;
		}

		public BaseDevClass()
		{
			var wImage = (System.Windows.Controls.Image)Application.Current.Resources["m_imgDev16x16"];
			IconImage = wImage.Source;
		}

		// Выполнение транзакционного сценария удаления блока из дерева с поддержкой undo/redo
		// removeAction — делегат, содержащий всю логику удаления (обычное удаление + настройка нового состояния)
		// при undo = останов: обновление иерархии,
		// при undo = пуск: полное обновление состояния в идентичное состоянию перед removeAction
		public void ExecuteBlockDeleteWorkflow(System.Action removeAction, params Constructor.UIForms.IDeepBlockSnapshot[] deepSnapshots)
		{
			// A block with no parent is not in the tree, so no delete and no undo entry are
			// recorded.
			BaseDevClass blockToDelete = this;
			if (blockToDelete.Parent_item == null)
				return;

			MainWindow mainWnd = (MainWindow)Application.Current.MainWindow;

			// Делаем полный бэкап перед удалением
			var treeBackup = Constructor.UIForms.ConfigHistoryManager.BackupTreeBlockRelations(blockToDelete);

			// Выполнение удаления
			removeAction();

			// The name is read after removal. It is the ItemText the block had when the command
			// was recorded.
			string commandName = "удаления блока \"" + ItemText + "\"";

			// Restore = сначала деревья, потом глубокий снимок устройств/направлений
			System.Action restoreAction = () =>
			{
				// The window is locked and dispatcher processing is turned off, so the partly
				// restored tree is neither drawn nor reacts to events until it is whole.
				WindowDrawingControl.SuspendDrawing(mainWnd);
				try
				{
					using (Dispatcher.CurrentDispatcher.DisableProcessing())
					{
						Constructor.UIForms.ConfigHistoryManager.RestoreTreeBlockRelations(treeBackup);
						// The tree relations go back first and the deep snapshots second, because
						// the snapshots expect the blocks to be in place.
						if (deepSnapshots != null)
							foreach (var deepSnapshot in deepSnapshots)
								deepSnapshot.Restore();
                        mainWnd.mainTree.IsSelected = true;
						mainWnd.mainTree.Show();
						mainWnd.UpdateRibbonButtonsEnabling();
					}
				}
				finally
				{
					WindowDrawingControl.ResumeDrawing(mainWnd);
				}
			};

			// Redo = точный повтор удаления
			System.Action redoAction = () =>
			{
				// Redo calls the same delegate again, so removeAction must be safe to run on a
				// tree that has been restored.
				removeAction();
			};

			Constructor.UIForms.ConfigHistoryManager.PlaceCommand(commandName, restoreAction, redoAction, blockToDelete?.IconImage);
		}

	}
}
