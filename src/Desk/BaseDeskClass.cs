/*
 * Serves as a WPF UserControl base that exposes a save method and a serialize context type, both
 * left for derived desks to assign, and selects a target in the UI. SelectParentAccessor selects
 * the parent Клапан of a valve context when there is one; otherwise it uses reflection to set a
 * writable IsSelected to true and IsMinimized to false on the object or on its DataContext, then
 * focuses the element and scrolls it into view.
 */
using System.Windows;
using System.Windows.Controls;
using Constructor.TreeItems;
using System.Reflection;
using Constructor.UI;


namespace Constructor.Desk
{
    public class BaseDeskClass : UserControl
    {
        protected SaveCfg.SaveMethod serialize;
        public SaveCfg.SaveMethod Serialize => serialize;
        protected SerializeContextType contextType;
        public SerializeContextType ContextType => contextType;

        public void SelectParentAccessor(object targetObject = null)
        {
            object obj = targetObject;
            if(obj == null)
                return;

		    // A valve context whose Parent is not a Клапан falls through to the reflection path
		    // below instead of returning.
		    if (obj is BaseValveContextClass)
            {
                Клапан par = (obj as BaseValveContextClass).Parent as Клапан;

                if (par != null)
                {
                    par.IsSelected = true;

                    return;
                }
            }

		    var propertyInfo = obj.GetType().GetProperty("IsSelected");
            var propertyMin = obj.GetType().GetProperty("IsMinimized");
            // If the element itself has no IsSelected, the search moves to its DataContext, and
            // IsMinimized is looked up there too; with no DataContext neither is set.
            if (propertyInfo == null && targetObject as FrameworkElement != null)
            {
                obj = (targetObject as FrameworkElement).DataContext;
                if (obj != null)
                {
                    propertyInfo = obj.GetType().GetProperty("IsSelected");
                    propertyMin = obj.GetType().GetProperty("IsMinimized");
                }
            }
            if (propertyInfo != null && propertyInfo.CanWrite)
            {
                propertyInfo.SetValue(obj, true, null);
            }
            // obj is checked because the DataContext can be null while propertyMin still holds the
            // element's own IsMinimized.
            if (obj != null && propertyMin != null && propertyMin.CanWrite)
            {
                propertyMin.SetValue(obj, false, null);
            }
            // Focus and scrolling use the original target, not the DataContext, and happen even
            // when no property was set.
            FrameworkElement element = targetObject as FrameworkElement;
            if (element != null)
            {
                element.Focus();
                element.BringIntoView();
            }
        }

    }
}
