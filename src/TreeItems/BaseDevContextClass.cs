using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Constructor.TreeItems
{
	// Базовый класс программно-контекстного устройства на дереве
	public class BaseDevContextClass : BaseTreeViewItemClass
	{
		/// <summary>
		/// The accessor ties a context node to a desk object. While one is set, the node's type
		/// cannot be changed.
		/// </summary>
		public static readonly DependencyProperty ParentAccessorProperty = DependencyProperty.Register("ParentAccessor", typeof(object), typeof(BaseDevContextClass));
		/// <summary>
		/// Объект расширения главного экрана для обращения из дерева устройств (позволяет перебирать все компоненты ПЗ)
		/// </summary>
		public object ParentAccessor 
		{
			get { return GetValue(ParentAccessorProperty); }
			set 
			{ 
				SetValue(ParentAccessorProperty, value);
                CanChangeUpdate(value == null);
				// A valve lives under a Клапаны node inside a smoke-exhaust block. That block's
				// type lock is then recomputed.
				if (Parent is Клапаны valvesTree)
                    (valvesTree.Parent as БлокДымоудаления)?.UpdateCanChangeType();
            }
		}

		/// <summary>
		/// Both parameters are ignored, and every context node starts with the default device icon.
		/// </summary>
		public BaseDevContextClass(EnaStatus state = EnaStatus.Включен, ImageSource imgSource = null)
		{
			var wImage = (System.Windows.Controls.Image)Application.Current.Resources["m_imgDev16x16"];
			IconImage = wImage.Source;
		}
	}
}
