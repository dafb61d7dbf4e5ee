/*
 * Base for the device-tree nodes: a WPF TreeViewItem that also raises PropertyChanged for its own
 * dependency properties. Setting Наименование or Parent_item recomputes the displayed ItemText;
 * when the parent is a ПриборПриемноКонтрольный, setting Parent_item first fetches a free device
 * address from it. Derived nodes fill the protected serialize delegate and contextType, which the
 * save and load code reads through Serialize and ContextType. RemoveSelfFromDesk walks the subtree
 * to detach context devices from the desk objects they point to.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Constructor.Desk;
using Constructor.UI;
using Constructor.UIForms;
using DockWExtension.Layout;

namespace Constructor.TreeItems {
    /// <summary>
    /// Holds a caption and an optional image; the text defaults to an empty string and the image to
    /// null.
    /// </summary>
    public class TreeViewItemContext {

		public System.Windows.Controls.Image Image { get; set; }
		public string Text { get; set; }

		public TreeViewItemContext(string text = "", System.Windows.Controls.Image img = null)
        {
			Image = img;
			Text = text;
		}
	}

	/// <summary>
	/// Each wrapper setter raises PropertyChanged itself, because SetValue alone does not notify
	/// INotifyPropertyChanged listeners.
	/// </summary>
	[Serializable]
	public class BaseTreeViewItemClass : System.Windows.Controls.TreeViewItem, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Dependency-свойство иконки элемента
		/// </summary>
		public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(BaseTreeViewItemClass));
		/// <summary>
		/// Иконка элемента
		/// </summary>
		[Bindable(true)]
		public ImageSource IconImage
		{
			get { return (ImageSource)GetValue(IconImageProperty); }
			set
			{
				SetValue(IconImageProperty,value);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IconImage"));
			}
		}

		/// <summary>
		/// Может ли пользователь поменять тип в меню?
		/// </summary>
		public static readonly DependencyProperty CanChangeTypeProperty = DependencyProperty.Register("CanChangeType", typeof(bool), typeof(BaseTreeViewItemClass), new PropertyMetadata(true));
		[Bindable(true)]
		public bool CanChangeType => (bool)GetValue(CanChangeTypeProperty);
		/// <summary>
		/// Only derived classes change CanChangeType; BaseDevContextClass clears it while a
		/// ParentAccessor is attached and sets it again when the accessor becomes null.
		/// </summary>
		protected void CanChangeUpdate(bool Value)
		{
			SetValue(CanChangeTypeProperty, Value);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CanChangeType"));
		}

		/// <summary>
		/// Dependency-свойство названия элемента
		/// </summary>
		public static readonly DependencyProperty НаименованиеProperty = DependencyProperty.Register("Наименование", typeof(string), typeof(BaseTreeViewItemClass));
		/// <summary>
		/// Название элемента
		/// </summary>
		public string Наименование
		{
			get { return (string)GetValue(НаименованиеProperty); }
			set
			{
				SetValue(НаименованиеProperty, value);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Наименование"));
				// Devices take their text from DataHelper, and context nodes pass their type and
				// an index to PrepareTreeHierarchyName. Any other context class passes null and
				// -1, and nodes of neither kind keep ItemText. For АдресныйИзвещатель the index is
				// Адрес - 1, so address 1 gives 0.
				if (this is BaseDevClass device)
					ItemText = DataHelper.GenerateDeviceTreeNodeName(device);
				else if (this is BaseDevContextClass)
					ItemText = this is Шлейф ? FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, ((Шлейф)this).Тип, ((Шлейф)this).inum) :
					this is Реле ? FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, ((Реле)this).Тип, ((Реле)this).inum) :
					this is Ключ ? FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, ((Ключ)this).Тип, ((Ключ)this).inum) :
					this is АдресныйИзвещатель ? FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, ((АдресныйИзвещатель)this).Тип, ((АдресныйИзвещатель)this).Адрес - 1) :
					this is Клапан ? FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, ((Клапан)this).Тип, ((Клапан)this).ID) :
					FieldNameHelper.PrepareTreeHierarchyName((BaseDevContextClass)this, null, -1);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemText"));
			}
		}

		public static readonly DependencyProperty ItemTextProperty = DependencyProperty.Register("ItemText", typeof(string), typeof(BaseTreeViewItemClass));
		[Bindable(true)]
		/// <summary>
		/// Отображаемое имя элемента с учетом свойств устройства и программно-контекстного узла
		/// </summary>
		public string ItemText
		{
			get { return (string)(GetValue(ItemTextProperty)); }
			set
			{
				SetValue(ItemTextProperty, value);
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemText"));
			}
		}

		/// <summary>
		/// Сериализация
		/// </summary>
		protected SaveCfg.SaveMethod serialize;
		public SaveCfg.SaveMethod Serialize { get { return serialize; } }

		/// <summary>
		/// Тип
		/// </summary>
		protected SerializeContextType contextType;
		public SerializeContextType ContextType { get { return contextType; } }

		/// <summary>
		/// Отправляет уведомление об обновлении свойства
		/// </summary>
		/// <param name="prop">Свойство</param>
		public void PropertyNotify(object prop)
		{
			// A null prop yields a null property name, which binding clients read as all
			// properties changed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop?.ToString()));
		}
		/// <summary>
		/// Удаление узла из рабочего стола
		/// </summary>
		public void RemoveSelfFromDesk()
		{
			// Children go first, so removing a root detaches its whole subtree from the desk.
			for (int i = 0; i < Items.Count; i++)
				(Items[i] as BaseTreeViewItemClass)?.RemoveSelfFromDesk();
			if (this is BaseDevContextClass)
			{
				(((BaseDevContextClass)this).ParentAccessor as DeskZone)?.RemoveContextDevice((BaseDevContextClass)this);
				// A valve removes itself only when its Tag is this exact node.
				BaseValveContextClass valve = ((BaseDevContextClass)this).ParentAccessor as BaseValveContextClass;
				if ((valve != null) && (valve.Tag == this))
					valve.RemoveSelf();
				(((BaseDevContextClass)this).ParentAccessor as DeskDirection)?.RemoveContextDevice((BaseDevContextClass)this);
			}

		}

		public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("parent_item", typeof(object), typeof(BaseTreeViewItemClass));
		/// <summary>
		/// Родительский элемент в дереве
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public BaseTreeViewItemClass Parent_item
		{
			get
			{
				return (BaseTreeViewItemClass)GetValue(ParentItemProperty);
			}
			set
			{
				// Putting a BaseDevClass under a ПриборПриемноКонтрольный gives it a free address
				// there, and the DeviceAddress setter then regenerates ItemText; any other parent,
				// or null, is only stored.
				ПриборПриемноКонтрольный ppk = null;
				SetValue(ParentItemProperty, value);
				if (value != null)
					ppk = value as ПриборПриемноКонтрольный;
				if (ppk != null)
				{
					BaseDevClass myBaseDevice = this as BaseDevClass;
					if (myBaseDevice != null)
						myBaseDevice.DeviceAddress = ppk.GetEmptyAddress(myBaseDevice);

				}
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Parent_item"));
			}
		}
		/// <summary>
		/// Событие изменения свойств
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			// After a removal the connector line VerLn of the new last child must have its height
			// multibinding re-evaluated; this is queued at Background priority so containers and
			// layout settle first.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				// Обновить элемент, отвечающий за вертикальную линию (VertLn) для последнего элемента
				Dispatcher.BeginInvoke(new Action(() =>
				{
					// Nothing is refreshed when no children remain, or when the last container has
					// not been generated yet.
					if (Items.Count > 0)
					{
						TreeViewItem lastItem = ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) as TreeViewItem;
						if (lastItem != null)
						{
							Rectangle verLn = lastItem.Template.FindName("VerLn", lastItem) as Rectangle;
							if (verLn != null)
							{
								MultiBindingExpression be = BindingOperations.GetMultiBindingExpression(verLn, System.Windows.FrameworkElement.HeightProperty);
								if (be != null)
									be.UpdateTarget();
							}
						}
					}
				}), DispatcherPriority.Background);
			}
		}

		public BaseTreeViewItemClass()
		{
			// This runs before any derived constructor body, so the text computed here from
			// default values is replaced once the derived constructor sets its own fields.
			Наименование = "...";
		}

	}
}
