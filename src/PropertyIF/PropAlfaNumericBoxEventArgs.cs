/*
 * Event data holding a char array. Value returns the same array reference the constructor
 * received, not a copy.
 */
using System;

namespace Constructor.PropertyIF
{
    public class PropAlfaNumericBoxEventArgs : EventArgs
    {
        private readonly char[] _value;

        public PropAlfaNumericBoxEventArgs(char[] value)
        {
            _value = value;
        }

        public char[] Value => _value;
    }
}
