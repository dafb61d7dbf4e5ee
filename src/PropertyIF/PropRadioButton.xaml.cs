/*
 * A user control that shows one enum option as a radio button and records user-made selections in
 * the undo history. The option's enum value is its Content, and a metadata override on
 * ContentProperty turns that value into DisplayText. Because IsChecked binds two-way, the model
 * property already holds the new value when Checked fires. So the old value is read from the model
 * on PreviewMouseDown or a Space PreviewKeyDown and cached in _cachedOldValueEnum.
 * RadioButton_Checked then pairs that cached value with Content and registers undo and redo
 * actions that set the model property by reflection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Constructor.UI;
using Constructor.UIForms;

namespace Constructor.PropertyIF
{
    /// <summary>
    /// Логика взаимодействия для PropRadionButton.xaml
    /// </summary>
    public partial class PropRadioButton : UserControl
    {
        public PropRadioButton()
        {
            InitializeComponent();

            // Preview events tunnel before the inner radio button handles the click, so the model
            // still holds the value from before the selection.
            this.PreviewMouseDown += (s, e) => 
            {
                CaptureOldValueFromModel();
            };

            // Поддержка клавиатуры (Space)
            this.PreviewKeyDown += (s, e) => 
            {
                // Если нажат пробел
                if (e.Key == Key.Space)
                {
                    CaptureOldValueFromModel();
                }
            };
        }

        /// <summary>
        /// Two-way by default, so checking the button writes back to the model without every
        /// binding having to declare Mode.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = 
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(PropRadioButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)); // Force TwoWay

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly DependencyProperty GroupNameProperty =
           DependencyProperty.Register("GroupName", typeof(string), typeof(PropRadioButton), new PropertyMetadata(string.Empty));

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        public static readonly DependencyProperty DisplayTextProperty =
           DependencyProperty.Register("DisplayText", typeof(string), typeof(PropRadioButton), new PropertyMetadata(string.Empty));

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }
        /// <summary>
        /// Keeps the default Content of null and adds OnContentChanged, so DisplayText follows
        /// Content whenever Content is set.
        /// </summary>
        static PropRadioButton()
        {
            ContentControl.ContentProperty.OverrideMetadata(typeof(PropRadioButton), new FrameworkPropertyMetadata(null, OnContentChanged));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as PropRadioButton;
            if (self != null)
            {
                var val = e.NewValue as Enum;
                if (val != null)
                {
                    // When DisplayName gives null, the enum member name is shown instead. Content
                    // that is not an enum leaves DisplayText unchanged.
                    self.DisplayText = Constructor.UI.EnumHelper.DisplayName(val) ?? val.ToString();
                }
            }
        }
        
        /// <summary> 
        /// Активация подсказки о положении/исполнении 
        /// </summary> 
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Ставим подсказку
            UIHelpers.TrySetHelpText(this, Constructor.UI.EnumHelper.Description(this.Content as Enum));
        }

        // Временное хранилище старого значения (так как Source свойства уже изменен к моменту события Checked)
        private object _cachedOldValueEnum = null;

        // Читаем старое значение свойства из модели
        private void CaptureOldValueFromModel()
        {
            // Reads the model property named by the IsChecked binding path. Without a context or
            // binding, the cache keeps its earlier value; if the property is absent, the cache
            // becomes null and the next Checked records nothing.
            var context = this.DataContext;
            if (context == null) return;

            BindingExpression be = BindingOperations.GetBindingExpression(this, PropRadioButton.IsCheckedProperty);
            if (be == null || be.ParentBinding == null) return;

            string propName = be.ParentBinding.Path.Path; 
            
            // Сохраняем (чистый Enum)
            _cachedOldValueEnum = context.GetType().GetProperty(propName)?.GetValue(context);
        }

        // Событие Checked срабатывает ПОСЛЕ того как IsChecked уже TRUE!
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb == null) return;

            // Разрешаем логику только при взаимодействии пользователя (клик мышью или клавиатурой, а не через код/Binding)
            bool isUserInteraction = rb.IsMouseOver || 
                                     (System.Windows.Input.Keyboard.FocusedElement == rb && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Space));
            
            // Checked also fires when a binding or code sets IsChecked. Only a pointer over the
            // button, or Space held while it has focus, counts as the user's own choice, so
            // changes pushed from the model do not create new history entries.
            if (!isUserInteraction) return;

            var context = this.DataContext;
            if (context == null) return;

            BindingExpression be = BindingOperations.GetBindingExpression(this, PropRadioButton.IsCheckedProperty);
            if (be == null || be.ParentBinding == null) return;

            string propName = be.ParentBinding.Path.Path; 
            
            // Новое значение (то, что выбрали) — "чистый Enum"
            object newValueEnum = this.Content; 
            // The cache is cleared before the checks below, so a value captured for one selection
            // is never reused for a later one.
            object oldValueEnum = _cachedOldValueEnum;
            _cachedOldValueEnum = null; // Сбрасываем кэш

            // Nothing is recorded when the old value could not be read or the choice did not
            // change. Boxed enum values compare equal here by value and type.
            if (newValueEnum == null || oldValueEnum == null || oldValueEnum.Equals(newValueEnum)) return;

            // Пытаемся получить понятное название из контекста (например, "Положение" или "Исполнение" или "Код" для АдресныйИзвещатель)
            dynamic dc = context; 
            string propDescription = "параметра";
            ImageSource icon = null;
            // A missing Адрес, Наименование or IconImage makes the dynamic access throw. A failure
            // after the description is built still replaces it with the property-name text.
            try
            {
               propDescription = $"АИ №{dc.Адрес} '{dc.Наименование}'";
               icon = dc.IconImage;
            }
            catch
            {
               propDescription = "свойства '" + propName + "'";
            }

            // Текст для истории
            string displayText = $"Изменение исполнения для {propDescription}: '{Constructor.UI.EnumHelper.DisplayName(oldValueEnum as Enum) ?? oldValueEnum.ToString()}' -> '{Constructor.UI.EnumHelper.DisplayName(newValueEnum as Enum) ?? newValueEnum.ToString()}'";

            // Делегаты проставляют чистый Enum
            ConfigHistoryManager.PlaceCommand(
                displayText,
                // Undo: Ставим старый объект Enum обратно 
                () => 
                {
                    // Undo and redo set only the model property on the captured context, so they
                    // act on the same object even if this control is rebound later. An absent
                    // property makes them do nothing.
                    context.GetType().GetProperty(propName)?.SetValue(context, oldValueEnum); 
                },
                // Redo: Ставим новый объект Enum
                () => 
                {
                    context.GetType().GetProperty(propName)?.SetValue(context, newValueEnum);
                },
                icon
            );
        }
    }
}
