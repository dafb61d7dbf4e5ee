/*
 * Labelled check box that edits a boolean property of its DataContext and records every click as
 * an undoable history command. IsChecked is bound to the source property. Text holds the field
 * name, which is turned into a localized label and a help text. Undo and redo write the value back
 * through the binding path found by reflection. Checked boxes are shown in bold.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Constructor.UI;
using Constructor.UIForms;

namespace Constructor.PropertyIF
{
    /// <summary>
    /// Логика взаимодействия для PropCheckBox.xaml
    /// </summary>
    public partial class PropCheckBox : UserControl, INotifyPropertyChanged
    {
        public PropCheckBox()
        {
            InitializeComponent();
            Loaded += (sender, e) =>
            {
                // Applies the bold or normal weight for the initial IsChecked value, which was set
                // before the control loaded.
                if (checkBox != null)
                {
                    BoldFontSetter(checkBox, IsChecked);
                }
                // The inherited DataContext is there only now, so the label is filled again here.
                TextRegion.Text = FieldNameHelper.GetLocalizedDisplayName(DataContext, (string)Text);
            };
        }

        /// <summary>
        /// Registered without metadata, so its default is false and there is no change callback;
        /// the font weight follows the inner check box's own Checked and Unchecked events.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(PropCheckBox));

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        // Markup and bindings set Text past the CLR setter, so the label and PropertyChanged
        // follow the property itself.
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(object), typeof(PropCheckBox),
            new PropertyMetadata(null, (d, e) => ((PropCheckBox)d).OnTextChanged()));

        public object Text
        {
            get
            {
                return GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        private void OnTextChanged()
        {
            // TextRegion is null until InitializeComponent has connected it, and in that case the
            // Loaded handler fills the label instead.
            if (TextRegion != null)
            {
                TextRegion.Text = FieldNameHelper.GetLocalizedDisplayName(DataContext, (string)Text);
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Отображаем документацию по выбранному объекту
            UIHelpers.TrySetHelpText(this, DataHelper.GetDescriptionFromClass(DataContext, (string)Text));

            if (sender is CheckBox cb)
            {
                var context = DataContext;
                if (context == null) return;

                // Click fires after the box has toggled, so the previous value is the inverse. For
                // example, clicking an unchecked box gives newValue true and oldValue false, and
                // the text "[Выкл] -> [Вкл]". A null IsChecked counts as false.
                var newValue = cb.IsChecked == true;
                var oldValue = !newValue;

                dynamic dynamicContext = context;
                string paramDesc = "параметра";
                ImageSource icon = null;

                // The dynamic lookups throw if the context has no ZoneID or IconImage. If ZoneID
                // exists but IconImage does not, the catch block still replaces the zone text with
                // the binding path when there is one.
                try
                {
                    paramDesc = string.Format("параметра зоны №{0}", dynamicContext.ZoneID);
                    icon = dynamicContext.IconImage;
                }
                catch
                {
                    // запасной вариант без ZoneID
                    var binding = System.Windows.Data.BindingOperations.GetBindingExpression(this, IsCheckedProperty);
                    if (binding != null && binding.ParentBinding != null)
                    {
                        paramDesc = $"опции '{binding.ParentBinding.Path.Path}'";
                    }
                }

                string oldText = oldValue ? "Вкл" : "Выкл";
                string newText = newValue ? "Вкл" : "Выкл";
                string text = $"Изменение {paramDesc}: [{oldText}] -> [{newText}]";

                // Each lambda puts one value into all four places: the source property, this
                // control's IsChecked, the inner check box, and its font weight. They capture the
                // context as it was at click time, so later DataContext changes do not retarget
                // them.
                ConfigHistoryManager.PlaceCommand(text,
                    () => // undo
                    {
                        UpdateDataContextProperty(context, oldValue);
                        IsChecked = oldValue;
                        cb.IsChecked = oldValue;
                        BoldFontSetter(cb, oldValue);
                    },
                    () => // redo
                    {
                        UpdateDataContextProperty(context, newValue);
                        IsChecked = newValue;
                        cb.IsChecked = newValue;
                        BoldFontSetter(cb, newValue);
                    }, icon);
            }
        }

        /// <summary>
        /// Takes the name from IsChecked's binding path and sets the property of that name on the
        /// context's runtime type. A nested path such as "A.B" matches no property, so nothing is
        /// written. Any exception is swallowed.
        /// </summary>
        private void UpdateDataContextProperty(object context, bool value)
        {
            try
            {
                var binding = System.Windows.Data.BindingOperations.GetBindingExpression(this, IsCheckedProperty);
                if (binding != null && binding.ParentBinding != null)
                {
                    var propName = binding.ParentBinding.Path.Path;
                    var prop = context.GetType().GetProperty(propName);
                    prop?.SetValue(context, value);
                }
            }
            catch { }
        }

        /// <summary>
        /// A sender that is not a CheckBox is ignored.
        /// </summary>
        private void BoldFontSetter(object sender, bool isCheckedNow)
        {
            if (sender is CheckBox cb)
            {
                cb.FontWeight = isCheckedNow ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            BoldFontSetter(sender, true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            BoldFontSetter(sender, false);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
