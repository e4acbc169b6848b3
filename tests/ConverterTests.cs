using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using EldaLix.Forms;
using Xunit;

namespace EldaLix.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void MarginConvertsToTextAndBackAndToAnInstanceDescriptor()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Margin));
            Margin margin = new Margin(1, 2, 3, 4);
            string text = converter.ConvertToString(null, CultureInfo.InvariantCulture, margin);
            Assert.Equal(margin, converter.ConvertFromString(null, CultureInfo.InvariantCulture, text));
            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(margin, typeof(InstanceDescriptor));
            Assert.Equal(margin, descriptor.Invoke());
            Assert.Null(converter.ConvertFromString(null, CultureInfo.InvariantCulture, "  "));
        }
    }
}
