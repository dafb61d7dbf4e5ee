/*
 * A text box that turns every double quote into a single quote as text changes, mirrors the result
 * into ExpressionText and raises ValueChanged when that value changes. On Loaded the text is taken
 * from ExpressionText. On losing focus, a change since focus was gained is placed in
 * ConfigHistoryManager as a property command whose apply action writes the value, through
 * reflection, into the DataContext property named by the Text binding path.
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
	public class PropTextBox : System.Windows.Controls.TextBox
	{
		public event EventHandler ValueChanged;

		public static readonly DependencyProperty ExpressionTextProperty = DependencyProperty.Register("ExpressionText", typeof(string), typeof(PropTextBox));
		public string ExpressionText
		{
			get { return (string)GetValue(ExpressionTextProperty); }
			set
			{
				if (ExpressionText != value)
				{
					SetValue(ExpressionTextProperty, value);
					ValueChanged?.Invoke(this, new PropTextBoxEventArgs(value));
				}
			}
		}

		#region Constructors
		public PropTextBox()
		{
			TextChanged += PropTextBox_TextChanged;

			Loaded += PropTextBox_Loaded;
			PreviewTextInput += PropTextBox_PreviewTextInput;
			GotFocus += PropTextBox_GotFocus;
			LostFocus += PropTextBox_LostFocus;
		}

		private void PropTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			_oldText = Text;
		}

		private void PropTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			string newText = Text;
			if (_oldText == newText) return;
			var context = this.DataContext;
			if (context == null) return;
			dynamic dc = context;
			string propDescription = "параметра";
			ImageSource icon = null;
			// ZoneID and IconImage are read dynamically; if either is missing, the catch replaces
			// the description with one built from the Text binding path.
			try
			{
				propDescription = string.Format("имени зоны №{0}", dc.ZoneID);
				icon = dc.IconImage;
			}
			catch
			{
				var binding = BindingOperations.GetBindingExpression(this, TextBox.TextProperty);
				if (binding != null && binding.ParentBinding != null)
					propDescription = "поля '" + binding.ParentBinding.Path.Path + "'";
			}
			ConfigHistoryManager.PlacePropertyCommand(
				this, _oldText, newText, propDescription, icon, 
				(value) => 
				{ 
					// The binding is looked up when the action runs, while context is the object
					// captured at focus loss; any failure is swallowed.
					try
					{
						var binding = BindingOperations.GetBindingExpression(this, TextBox.TextProperty);
						if (binding != null && binding.ParentBinding != null)
						{
							string propName = binding.ParentBinding.Path.Path;
							context.GetType().GetProperty(propName)?.SetValue(context, value);
						}
					}
					catch
					{
					}
				});
		}
		#endregion
		string _oldText = null;

		/// <summary>
		/// Example: a"b"c becomes a'b'c with the caret at 4, just after the last replaced quote;
		/// the assignment re-enters this handler, which finds no quotes left.
		/// </summary>
		private void PropTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (Text == null) return;
			var r = new Regex("\"");
			if (r.IsMatch(Text))
			{
				var newString = new StringBuilder();
				int index = -1;
				int selectionindex = -1;
				for (int j = 0; j < Text.Length; j++)
				{
					char ch = Text[j];
					index++;
					if (ch != '"')
					{
						newString.Append(ch);
					}
					else
					{
						newString.Append('\'');
						selectionindex = index + 1;
					}
				}

				Text = newString.ToString();
				if (index == -1)
				{
					SelectionStart = Text.Length;
				}
				else
				{
					SelectionStart = selectionindex;
				}
			}
			int start = SelectionStart;
			int len = SelectionLength;
			SelectionStart = start;
			SelectionLength = len;
			
			// Runs on every text change, including the one made by PropTextBox_Loaded, so
			// ValueChanged can fire while loading.
			ExpressionText = Text;
		}

		#region Private Methods
		private void PropTextBox_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				Text = ExpressionText;
			}
			catch
			{
			}
		}

		private void PropTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
		}
		#endregion
	}
}
