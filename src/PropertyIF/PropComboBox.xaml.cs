/*
 * Combo box whose items are ValueDescription entries. It shows the selected entry's description as
 * help text. When the user picks a different value, it records an undoable history command. Undo
 * and redo write the value by reflection to the DataContext property named in the SelectedValue
 * binding path, refresh the binding, and raise SelectionChanged again.
 */
using Constructor.UI;
using Constructor.UIForms;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Constructor.PropertyIF
{
    /// <summary>
    /// Interaction logic for PropComboBox.xaml
    /// </summary>
    public partial class PropComboBox : ComboBox
    {
        public PropComboBox()
        {
            InitializeComponent();

            SelectionChanged += ComboBox_SelectionChanged;
        }

        public object TargetObject
        {
            get
            {
                return GetValue(TargetObjectProperty);
            }
            set
            {
                SetValue(TargetObjectProperty, value);
            }
        }

        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(nameof(TargetObject), typeof(object), typeof(PropComboBox));

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as PropComboBox;
            if (cb == null) return;

            // Установка описания из ValueDescription
            if (cb.SelectedItem is ValueDescription valueDesc)
            {
                UIHelpers.TrySetHelpText(this, valueDesc.Description as string);
            }

            // Changes made while the drop-down is closed and the box unfocused, such as those
            // pushed by bindings, update the help text but record no history.
            if (!cb.IsDropDownOpen && !cb.IsFocused)
                return;

            var context = cb.DataContext;
            if (context == null) return;

            var binding = System.Windows.Data.BindingOperations.GetBindingExpression(cb, Selector.SelectedValueProperty);
            if (binding == null || binding.ParentBinding == null) return;

            var propName = binding.ParentBinding.Path.Path;

            var oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] as ValueDescription : null;
            var newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] as ValueDescription : null;

            // Both the old and the new item must be ValueDescription entries. The first selection,
            // made from an empty selection, has no removed item and is skipped.
            if (newItem == null || oldItem == null) return;

            var oldValue = oldItem.Value;
            var newValue = newItem.Value;

            // Picking an entry whose Value equals the current one records nothing.
            if (oldValue == null || newValue == null || oldValue.Equals(newValue)) return;

            string paramDesc;
            ImageSource icon = null;
            paramDesc = $"свойства '{propName}'";

            // If DisplayName is not a string, the value's ToString is used in the history text.
            var oldText = oldItem.DisplayName as string ?? oldValue.ToString();
            var newText = newItem.DisplayName as string ?? newValue.ToString();

            var text = $"Изменение {paramDesc}: '{oldText}' -> '{newText}'";

            // UpdateTarget pulls the restored property value into SelectedValue. The raised event
            // swaps the original added and removed lists. For example, if the user went from A to
            // B, undo raises the event with A added and B removed, so this handler and other
            // listeners see the reverse change.
            ConfigHistoryManager.PlaceCommand(text,
                () => // undo
                {
                    context.GetType().GetProperty(propName)?.SetValue(context, oldValue);
                    // Обновляем TwoWay-binding
                    System.Windows.Data.BindingOperations.GetBindingExpression(cb, Selector.SelectedValueProperty)?.UpdateTarget();
                    // Явная синхронизация UI через вызов SelectionChanged с обратными аргументами
                    cb.RaiseEvent(new SelectionChangedEventArgs(Selector.SelectionChangedEvent, e.AddedItems, e.RemovedItems));
                },
                () => // redo
                {
                    // Redo repeats the original direction, raising the event with the removed and
                    // added lists in their original order.
                    context.GetType().GetProperty(propName)?.SetValue(context, newValue);
                    // Обновляем TwoWay-binding
                    System.Windows.Data.BindingOperations.GetBindingExpression(cb, Selector.SelectedValueProperty)?.UpdateTarget();
                    // Явная синхронизация UI через вызов SelectionChanged
                    cb.RaiseEvent(new SelectionChangedEventArgs(Selector.SelectionChangedEvent, e.RemovedItems, e.AddedItems));
                }, icon);
        }
    }
}
