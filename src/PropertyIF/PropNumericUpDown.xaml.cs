/*
 * Edits an integer within MinValue..MaxValue through a text box and up/down buttons, and records
 * each change as an undoable command in ConfigHistoryManager. The Value setter raises ValueChanged
 * and then PropertyChanged only when the number really changes. Button clicks record a step at
 * once, while typing is recorded once per focus: GotFocus keeps the starting value and LostFocus
 * records the net change. Undo and redo write the number back, through reflection, into the
 * DataContext property named by the Value binding path and into the control itself.
 */
using Constructor.UIForms;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Constructor.PropertyIF
{
	/// <summary>
	/// Логика взаимодействия для PropNumericUpDown.xaml
	/// </summary>
	public partial class PropNumericUpDown : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ValueChanged;

		public static readonly DependencyProperty ValueCommentProperty = DependencyProperty.Register("ValueComment", typeof(string), typeof(PropNumericUpDown));

		public string ValueComment
		{
			get { return (string)GetValue(ValueCommentProperty); }
			set
			{
				SetValue(ValueCommentProperty, value);

				// The label is filled by hand and only through this setter; a null value leaves
				// the old label text, and UserControl_Loaded copies both label texts again.
				if (lbValueComment != null)
				{
					if (ValueComment != null)
					{
						lbValueComment.Content = ValueComment;
					}
				}

				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ValueComment"));
			}
		}

		public static readonly DependencyProperty ValueNameProperty = DependencyProperty.Register("ValueName", typeof(string), typeof(PropNumericUpDown));
		public string ValueName
		{
			get { return (string)GetValue(ValueNameProperty); }
			set
			{
				SetValue(ValueNameProperty, value);

				if (ValueName != null)
				{
					if (textComment != null)
					{
						textComment.Content = ValueName;
					}
				}
				PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ValueName"));
			}
		}

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(PropNumericUpDown));
		
		public int Value
		{
			get { return  (int)GetValue(ValueProperty); }
			set
			{
				// The guard stops repeated assignments, such as the one made when
				// txtNum_TextChanged parses back the text it was just given, from firing events
				// again.
				if (Value != value)
				{
					SetValue(ValueProperty, value);
					ValueChanged?.Invoke(this, new NumericUpDownEventArgs(value));
					PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
				}
			}
		}

		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(PropNumericUpDown));
		public int MaxValue
		{
			get { return (int)GetValue(MaxValueProperty); }
			set
			{
				SetValue(MaxValueProperty, value);
				// Lowering the limit below the current number pulls Value down and rewrites the
				// text, e.g. Value 500 with MaxValue set to 100 gives 100; raising it changes
				// nothing.
				if (Value > value)
				{
					Value = value;
					txtNum.Text = Value.ToString();
				}
			}
		}

		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(PropNumericUpDown));
		public int MinValue
		{
			get { return (int)GetValue(MinValueProperty); }
			set
			{
				SetValue(MinValueProperty, value);
				if (Value < value)
				{
					Value = value;
					txtNum.Text = Value.ToString();
				}
			}
		}

		#region Constructors
		public PropNumericUpDown()
		{
			InitializeComponent();

			MinValue = 0;
			MaxValue = 32767;

			// Focus handlers are attached on Loaded, so any edit made before the control loads is
			// not recorded in the history. Loaded fires again after each unload, so an earlier
			// subscription is dropped first.
			this.Loaded += (s, e) =>
			{
				if (txtNum != null)
				{
					txtNum.GotFocus -= TxtNum_GotFocus;
					txtNum.LostFocus -= TxtNum_LostFocus;
					txtNum.GotFocus += TxtNum_GotFocus;
					txtNum.LostFocus += TxtNum_LostFocus;
				}
			};
		}
		#endregion
		int _oldValue = 0;
		private void TxtNum_GotFocus(object sender, RoutedEventArgs e)
		{
			_oldValue = Value;
		}
		private void TxtNum_LostFocus(object sender, RoutedEventArgs e)
		{
			RegisterValueChangeHistory(_oldValue, Value);
		}

		#region Private Methods

		/// <summary>
		/// ++Value runs the setter and raises both events; writing the text then re-enters
		/// txtNum_TextChanged, which parses the same number and leaves Value as is.
		/// </summary>
		private void cmdUp_Click(object sender, RoutedEventArgs e)
		{
			if (Value < MaxValue)
			{
				int oldVal = Value;
				txtNum.Text = (++Value).ToString();
				RegisterValueChangeHistory(oldVal, Value);
			}
		}

		private void cmdDown_Click(object sender, RoutedEventArgs e)
		{
			if (Value > MinValue)
			{	
				int oldVal = Value;
				txtNum.Text = (--Value).ToString();
				RegisterValueChangeHistory(oldVal, Value);
			}
		}
		/// <summary>
		/// Records nothing unless the value changed and the control has a DataContext and a binding
		/// on Value; the binding path is later used as a property name on the DataContext itself,
		/// so a nested path such as A.B finds no property and undo only resets the control.
		/// </summary>
		private void RegisterValueChangeHistory(int oldVal, int newVal)
		{
			if (oldVal == newVal) return;
			var context = this.DataContext;
			if (context == null) return;
			var binding = BindingOperations.GetBindingExpression(this, ValueProperty);
			if (binding == null || binding.ParentBinding == null) return;
			string propName = binding.ParentBinding.Path.Path;

			dynamic dc = context;
			string objDescription = "параметра";
			ImageSource icon = null;

			// Each dynamic member read throws if the DataContext lacks it; since IconImage is read
			// after the description is built, a context with Адрес and Наименование but no
			// IconImage still ends with the fallback description.
			try
			{
				objDescription = string.Format("АИ №{0} '{1}'", dc.Адрес, dc.Наименование);
				icon = dc.IconImage;
			}
			catch
			{
				objDescription = "свойства '" + propName + "'";
			}
			string параметр = !string.IsNullOrEmpty(ValueName) ? ValueName : propName;
			// The first action restores oldVal and the second reapplies newVal; both target the
			// context captured now, not whatever DataContext the control has later.
			ConfigHistoryManager.PlaceCommand(
				string.Format("Изменение параметра '{0}' для {1}: {2} -> {3}", параметр, objDescription, oldVal, newVal),
				() => { context.GetType().GetProperty(propName)?.SetValue(context, oldVal); this.Value = oldVal; if (txtNum != null) { txtNum.Text = oldVal.ToString(); } }, 
				() => { context.GetType().GetProperty(propName)?.SetValue(context, newVal); this.Value = newVal; if (txtNum != null) { txtNum.Text = newVal.ToString(); } },
				icon
			);
		}
		private void txtNum_TextChanged(object sender, TextChangedEventArgs e)
		{
			int num = 0;
			if (txtNum == null) return;

			// Strips every non-digit, so a minus sign is dropped and a negative number cannot be
			// typed; the caret goes where the first removed character stood, e.g. 12a3 becomes 123
			// with the caret at 2.
			var r = new Regex("[^0-9]+");
			if (r.IsMatch(txtNum.Text))
			{
				var newString = new StringBuilder();
				int index = -1;
				int selectionindex = -1;
				for(int j=0;j<txtNum.Text.Length; j++)
				{  char ch = txtNum.Text[j];
					index++;
					if (char.IsDigit(ch))
					{
						newString.Append(ch);
					}
					else
					{
						if (selectionindex == -1)
						{
							selectionindex = index;
						}
					}
				}

				txtNum.Text = newString.ToString();
				if (index == -1)
				{
					txtNum.SelectionStart = txtNum.Text.Length;
				}
				else
				{
					txtNum.SelectionStart = selectionindex;
				}
			}

			// Saved because assigning Text below moves the caret; out-of-range numbers are then
			// clamped, e.g. 40000 with MaxValue 32767 shows 32767, and leading zeros vanish, so
			// 007 becomes 7.
			int caretPosition = txtNum.SelectionStart;

			if (int.TryParse(txtNum.Text, out num))
			{
				if (num < MinValue)
				{
					num = MinValue;
				}
				if (num > MaxValue)
				{
					num = MaxValue;
				}

				txtNum.Text = num.ToString();
				txtNum.SelectionStart = caretPosition;

				Value = num;
			}
			else
			{
				// Only digits are left, so the parse fails on an empty box, read as 0, or on a
				// number past int, which is above MaxValue; both are held to the range.
				num = txtNum.Text.Length == 0 ? Math.Max(0, MinValue) : MaxValue;
				Value = num;
				txtNum.Text = num.ToString();
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Copies the current state into the inner controls and clamps Value to the range; any
			// exception is swallowed, which can leave the control partly filled.
			try
			{
				txtNum.Text = Value.ToString();
				textComment.Content = ValueName;
				lbValueComment.Content = ValueComment;

				if (Value < MinValue) Value = MinValue;

				if (Value > MaxValue) Value = MaxValue;

				txtNum.Text = Value.ToString();
			}
			catch
			{
			}
		}

		private void txtNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			var textbox = sender as TextBox;
			var newInput = textbox.Text.Insert(textbox.SelectionStart, e.Text);

			// Rejects a keystroke when the text with it inserted at the caret would not parse as
			// an int, such as a letter or a digit that overflows int; a leading sign or whitespace
			// passes int.TryParse and is later stripped by txtNum_TextChanged.
			e.Handled = !int.TryParse(newInput, out _);
		}
		#endregion
	}
}
