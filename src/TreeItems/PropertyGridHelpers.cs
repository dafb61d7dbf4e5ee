/*
 * Changes at run time whether a named property of a component shows in a property grid or is
 * read-only. It does so by writing a new value into a private field of the attribute instance that
 * TypeDescriptor returns for that property.
 */
namespace Constructor.TreeItems
{
    using System.ComponentModel;
    using System.Reflection;

    public static class PropertyGridHelpers
    {
		public static void SetBrowsableAttributeValue(object component, string propertyName, object value)
        {
            // The indexer returns null for a propertyName that the component does not have, so the
            // next member access then throws a NullReferenceException.
            BrowsableAttribute browsableAttribute = (BrowsableAttribute)TypeDescriptor.GetProperties(component)[propertyName].Attributes[typeof(BrowsableAttribute)];
            // If no field has this name, the null-conditional call skips the write and the
            // attribute keeps its old value.
            browsableAttribute.GetType().GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(browsableAttribute, value);
        }

        public static void SetReadOnlyAttributeValue(object component, string propertyName, object value)
        {
            ReadOnlyAttribute readOnlyAttribute = (ReadOnlyAttribute)TypeDescriptor.GetProperties(component)[propertyName].Attributes[typeof(ReadOnlyAttribute)];
            // Same approach for ReadOnly, using the private field "isReadOnly".
            readOnlyAttribute.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(readOnlyAttribute, value);
        }
    }
}
