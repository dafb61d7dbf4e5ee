using System;
using System.ComponentModel;
using Constructor.TreeItems;
using Xunit;

namespace Constructor.Tests
{
    public class EnumConverterHelperTests
    {
        enum Сторона { [Description("Налево")] Левая, Правая }

        [Fact]
        public void ConverterAttachedToAnEnumShowsAndParsesDescriptions()
        {
            Type helper = typeof(ПеречислениеТипКлапана).Assembly.GetType("Constructor.TreeItems.EnumConverterHelper");
            TypeDescriptor.AddAttributes(typeof(Сторона), new TypeConverterAttribute(helper));

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Сторона));

            Assert.IsType(helper, converter);
            Assert.Equal("Налево", converter.ConvertToString(Сторона.Левая));
            Assert.Equal("Правая", converter.ConvertToString(Сторона.Правая));
            Assert.Equal(Сторона.Левая, converter.ConvertFromString("Налево"));
            Assert.Equal(Сторона.Правая, converter.ConvertFromString("Правая"));
        }
    }
}
