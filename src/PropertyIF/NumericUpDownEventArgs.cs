/*
 * Carries one integer as event data; the value is fixed when the object is built and can only be
 * read afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Constructor.PropertyIF
{
    #region NumericUpDownEventArgs

    public class NumericUpDownEventArgs : EventArgs
    {
        private readonly int _value;

        public NumericUpDownEventArgs(int value)
        {
            this._value = value;
        }

        public int Value
        {
            get { return _value; }
        }
    }

    #endregion
}
