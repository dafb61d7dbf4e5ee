/*
 * Event data that carries one string value, set at construction and read back through Value.
 */
using System;

namespace Constructor.PropertyIF
{
	public class PropTextBoxEventArgs : EventArgs
	{
		private readonly string _value;
		public PropTextBoxEventArgs(string value)
		{
			_value = value;
		}
		public string Value { get { return _value; } }
	}
}
