/*
 * A user control that limits a text box to decimal digits, or to hexadecimal digits when
 * IsAlfaNumeric is set. It mirrors the cleaned, upper-cased text into the ExpressionText character
 * array. Typed characters are screened before they land by TxtNum_PreviewTextInput, and whatever
 * still reaches the box is filtered again in TxtNum_TextChanged, which then writes ExpressionText.
 * Focus handling takes a snapshot of ExpressionText on entry. On exit, when the text differs, it
 * records an undo/redo entry with ConfigHistoryManager whose actions write the snapshot back to
 * the bound model property by reflection and into the text box.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Constructor.UIForms;

namespace Constructor.PropertyIF
{
    /// <summary>
    /// Логика взаимодействия для PropAlfaNumericBox.xaml
    /// </summary>
    public partial class PropAlfaNumericBox : UserControl
    {
        public PropAlfaNumericBox()
        {
            this.InitializeComponent();

            // These bounds are dependency properties registered without a default value, so
            // without these lines they would read 0.
            this.MinExpressionLenght = 1;
            this.MaxExpressionLenght = 8;

            Loaded += (s, e) =>
            {
                if (txtNum != null)
                {
                    // Подписываемся на получение и потерю фокуса. Loaded fires again after each
                    // unload, so an earlier subscription is dropped first.
                    txtNum.GotFocus -= TxtNum_GotFocus;
                    txtNum.LostFocus -= TxtNum_LostFocus;
                    txtNum.GotFocus += TxtNum_GotFocus;
                    txtNum.LostFocus += TxtNum_LostFocus;
                }
            };
        }

        // Запоминаем старое значение при входе
        private char[] _oldChars;

        private void TxtNum_GotFocus(object sender, RoutedEventArgs e)
        {
            // The array is cloned so the snapshot stays separate from the array held by the
            // property. Null becomes an empty array, so on exit a null value and an empty box
            // compare as equal.
            _oldChars = this.ExpressionText != null ? (char[])this.ExpressionText.Clone() : new char[0];
        }
        
        // Ловим потерю фокуса
        private void TxtNum_LostFocus(object sender, RoutedEventArgs e)
        {
            // The exit value is cloned and mapped the same way, so leaving a box that started null
            // and is still empty records nothing.
            char[] newChars = this.ExpressionText != null ? (char[])this.ExpressionText.Clone() : new char[0];

            // Если не изменились - выходим
            if (_oldChars != null && newChars != null && _oldChars.SequenceEqual(newChars))
            {
                return;
            }

            // The context is captured here so that undo and redo act on the object that was bound
            // at edit time, even if DataContext changes later. With no context there is nothing to
            // write back, so no history entry is made.
            var context = this.DataContext;
            if (context == null) return;

            // Пытаемся получить понятное название из контекста (например, "Код зоны" для ЗонаКонтроля)
            dynamic dc = context;
            string propDescription = "параметра";
            ImageSource icon = null;
            
            // Dynamic member access throws at run time when the context has no ZoneID or
            // IconImage. If ZoneID exists but IconImage does not, the zone text set on the first
            // line is replaced by the catch block's text.
            try
            {
                propDescription = $"кода зоны №{dc.ZoneID}";
                icon = dc.IconImage;
            }
            catch
            {
                // The fallback names the bound property path; for example, a binding to Code gives
                // "поля 'Code'". With no binding, the generic word set above stays.
                BindingExpression be = BindingOperations.GetBindingExpression(this, PropAlfaNumericBox.ExpressionTextProperty);
                if (be != null && be.ParentBinding != null)
                    propDescription = "поля '" + be.ParentBinding.Path.Path + "'";
            }

            string oldStr = _oldChars != null ? new string(_oldChars) : "";
            string newStr = newChars != null ? new string(newChars) : "";

            // Текст для истории
            string displayText = $"Изменение {propDescription}: '{oldStr}' -> '{newStr}'";

            // Делегаты
            char[] undoValue = _oldChars;
            char[] redoValue = newChars;

            // Registers one history entry. The two lambdas close over the captured context and the
            // two arrays, so every undo or redo restores exactly these values. Each action writes
            // the model property first and then sets the box text, keeping the visible text in
            // step with the restored value.
            ConfigHistoryManager.PlaceCommand(
                displayText,
                // Undo: Задаем старое значение
                () => 
                {
                    UpdateDataContextProperty(context, undoValue);
                    if (txtNum != null) txtNum.Text = undoValue != null ? new string(undoValue) : ""; 
                },
                // Redo: Задаем новое значение
                () => 
                {
                    UpdateDataContextProperty(context, redoValue);
                    if (txtNum != null) txtNum.Text = redoValue != null ? new string(redoValue) : ""; 
                },
                icon
            );
        }

        /// <summary>
        /// Writes the array to the context property whose name is the ExpressionText binding path,
        /// found by reflection. Only a path that is a single property name resolves; a dotted path
        /// or an absent property makes GetProperty return null, and nothing is written. Any
        /// exception, such as from a property whose type is not char[], is swallowed.
        /// </summary>
        private void UpdateDataContextProperty(object context, char[] value)
        {
            try 
            {
                // Получаем имя свойства из Binding контрола
                BindingExpression be = BindingOperations.GetBindingExpression(this, PropAlfaNumericBox.ExpressionTextProperty);
                if (be != null && be.ParentBinding != null)
                {
                    string propName = be.ParentBinding.Path.Path;
                    // Простая установка значения через рефлексию, чтобы вызвать обновление UI .NET
                    System.Reflection.PropertyInfo pi = context.GetType().GetProperty(propName);
                    pi?.SetValue(context, value);
                }
            } 
            catch {}
        }
        /// <summary>
        /// Sets the text box directly rather than ExpressionText.
        /// </summary>
        public void SetNewValue(string text)
        {
            txtNum.Text = text;
        }
        #region Dependency Properties

        public static readonly DependencyProperty ExpressionTextProperty =
            DependencyProperty.Register("ExpressionText", typeof(char[]), typeof(PropAlfaNumericBox));
        public char[] ExpressionText
        {
            get { return (char[])GetValue(ExpressionTextProperty); }
            set
            {
                // This compares array references, so each new array assigned from
                // TxtNum_TextChanged counts as a change even when its characters match.
                // ValueChanged fires only when the value goes through this setter; a binding or a
                // direct SetValue call bypasses it and raises nothing.
                if (this.ExpressionText != value)
                {
                    this.SetValue(ExpressionTextProperty, value);
                    // Вызываем событие, если на подписали
                    if (this.ValueChanged != null)
                    {
                        ValueChanged(this, new PropAlfaNumericBoxEventArgs(value));
                    }
                }
            }
        }

        public static readonly DependencyProperty MaxExpressionLenghtProperty =
            DependencyProperty.Register("MaxExpressionLenght", typeof(int), typeof(PropAlfaNumericBox));
        public int MaxExpressionLenght
        {
            get { return (int)GetValue(MaxExpressionLenghtProperty); }
            set { SetValue(MaxExpressionLenghtProperty, value); }
        }

        /// <summary>
        /// Selects the accepted alphabet: false allows only 0-9, and true also allows A-F in either
        /// case. Both the preview check and the TextChanged filter read it on every call.
        /// </summary>
        public static readonly DependencyProperty IsAlfaNumericProperty =
            DependencyProperty.Register("IsAlfaNumeric", typeof(bool), typeof(PropAlfaNumericBox), new PropertyMetadata(false));

        public bool IsAlfaNumeric
        {
            get { return (bool)GetValue(IsAlfaNumericProperty); }
            set { SetValue(IsAlfaNumericProperty, value); }
        }

        public static readonly DependencyProperty MinExpressionLenghtProperty =
           DependencyProperty.Register("MinExpressionLenght", typeof(int), typeof(PropAlfaNumericBox));
        public int MinExpressionLenght
        {
            get { return (int)GetValue(MinExpressionLenghtProperty); }
            set { SetValue(MinExpressionLenghtProperty, value); }
        }

        #endregion

        #region Event

        //Событие срабативает только после окончания ввода с клавиатуры
        public event EventHandler ValueChanged;

        #endregion

        /// <summary>
        /// Runs after every change to the box. It first strips characters outside the allowed set,
        /// then upper-cases the text while keeping the caret, and finally publishes the result as
        /// ExpressionText.
        /// </summary>
        private void TxtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Если контрол пуст - этому методу здесь не место
            if (this.txtNum == null) { return; }
            #region Проверка на ввод только шестнадцатиричных числе
            // Если текст содержить НЕ шестнадцатиричные значения               
            if ((IsAlfaNumeric ? new Regex("[^A-Fa-f0-9]") : new Regex("[^0-9]")).IsMatch(this.txtNum.Text))
            {
                //Чистим строку
                StringBuilder newString = new StringBuilder();
                // posСorrection ends each loop step as the zero-based index of the character just
                // examined; posDelimetr keeps the index of the first rejected character.
                int posСorrection = -1;
                int posDelimetr = -1;

                //Строку приводим к верхнему регистру
                string tempString = this.txtNum.Text.ToUpper();

                //Перебираем символы
                for (int i = 0; i < tempString.Length; i++)
                {
                    // Example with IsAlfaNumeric false and text "12X3": '1' and '2' are kept, 'X'
                    // at index 2 is rejected and sets posDelimetr to 2, and '3' is kept. The
                    // result is "123", with the caret put at 2, where the rejected character
                    // stood.
                    char symbol = tempString[i];
                    posСorrection++;
                    
                    // Если символ:
                    // 1) Цифра
                    // 2) Не цифра, но шестнадцатиричная буква при IsAlfaNumeric
                    if (Char.IsDigit(symbol) || (this.IsAlfaNumeric && symbol >= 'A' && symbol <= 'F'))
                    {
                        // Апендим его
                        newString.Append(symbol);
                    }
                    //иначе
                    else
                    {
                        // Если разделитель еще нет присваеваем ему позицию первого вхождения
                        if (posDelimetr == -1) { posDelimetr = posСorrection; }
                    }
                }

                // После фильтрации присваеваем значение 
                this.txtNum.Text = newString.ToString();

                // Если корректирующие символы все еще есть
                if (posСorrection == -1)
                {
                    // Ставим курсор в конец
                    this.txtNum.SelectionStart = this.txtNum.Text.Length;
                }
                else
                {
                    // Устанавливаем позицию первого после корретирующего символа
                    this.txtNum.SelectionStart = posDelimetr;
                }
            }
            #endregion

            #region Корректировка регистра
            // Запоминаем позицию курсора и длину выделенного текста
            int startPosition = this.txtNum.SelectionStart;
            // Assigning Text can move the caret, so its position and selection length are saved
            // here and restored after the upper-case copy is assigned. Without this, typing a
            // lowercase a-f could move the caret.
            int selectionLenght = this.txtNum.SelectionLength;

            // Корректируем регистр
            this.txtNum.Text = this.txtNum.Text.ToUpper();

            // Возвращаем позицию курсора и длину выделенного текста
            this.txtNum.SelectionStart = startPosition;
            this.txtNum.SelectionLength = selectionLenght;
            #endregion

            // The ASCII round trip builds a fresh array on every change; any non-ASCII character
            // would come out as '?'.
            this.ExpressionText = Encoding.ASCII.GetChars(Encoding.ASCII.GetBytes(this.txtNum.Text));
        }

        /// <summary>
        /// Copies the current ExpressionText into the box when the control loads. Any exception is
        /// ignored and leaves the box as it was.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtNum.Text = new string(this.ExpressionText);
            }
            catch{}
        }

        //Заменяет старый текст на вновь введенный
        private void TxtNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Runs before a typed character is inserted. It builds the text as it would look with
            // the input placed at the caret, and sets Handled to cancel the input when that text
            // would contain any disallowed character. Example in decimal mode: the box holds "12"
            // with the caret at the end, input "a" gives "12A", which matches [^0-9], so the
            // character is dropped.
            TextBox textBox = sender as TextBox;
            string newText = e.Text.ToUpper();
            string predictiveText = textBox.Text.Insert(textBox.SelectionStart, newText);

            Regex regex = IsAlfaNumeric ? new Regex("[^A-Fa-f0-9]") : new Regex("[^0-9]");

            e.Handled = regex.IsMatch(predictiveText);
        }

        private void TxtNum_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
           
        }
    }
}
