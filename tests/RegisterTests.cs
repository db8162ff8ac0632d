/*
 * Checks Register on its own, without a form: how each radix formats the value and sizes and
 * colours the box, and how parsing keeps, normalises or clears the value.
 */
using System.Drawing;
using Xunit;

namespace XSOC_Gui.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void RadixShowsTheValueWithItsLengthAndColour()
        {
            Register reg = new Register();
            reg.RegValue = 0xFFFE;
            Assert.Equal(("FFFE", 4), (reg.RegTextBox.Text, reg.RegTextBox.MaxLength));
            reg.RegRadix = "Unsigned Decimal";
            // 0xFFFE is 65534 unsigned and -2 signed; the signed box allows six characters to fit
            // -32768.
            Assert.Equal(("65534", 5, Color.Moccasin), (reg.RegTextBox.Text, reg.RegTextBox.MaxLength, reg.RegTextBox.BackColor));
            reg.RegRadix = "Signed Decimal";
            Assert.Equal(("-2", 6, Color.PaleTurquoise), (reg.RegTextBox.Text, reg.RegTextBox.MaxLength, reg.RegTextBox.BackColor));
            reg.RegRadix = "Octal";
            reg.RegValue = 1;
            // After Octal, setting the value leaves the text as it was.
            Assert.Equal("-2", reg.RegTextBox.Text);
        }

        [Fact]
        public void TryParseKeepsTheOldValueOnBadTextAndClearsOnEmpty()
        {
            Register reg = new Register();
            reg.RegTextBox.Text = "1a2b";
            Assert.True(reg.TryParseRegTextBox());
            Assert.Equal(("1A2B", (ushort)0x1A2B), (reg.RegTextBox.Text, reg.RegValue));
            reg.RegTextBox.Text = "xyz";
            Assert.False(reg.TryParseRegTextBox());
            Assert.Equal(("1A2B", (ushort)0x1A2B), (reg.RegTextBox.Text, reg.RegValue));
            reg.RegRadix = "Unsigned Decimal";
            reg.RegTextBox.Text = "70000";
            Assert.False(reg.TryParseRegTextBox());
            // 70000 is over 65535, so the text reverts to the kept 0x1A2B in decimal, 6699.
            Assert.Equal(((ushort)0x1A2B).ToString(), reg.RegTextBox.Text);
            reg.RegRadix = "Signed Decimal";
            reg.RegTextBox.Text = "-32768";
            Assert.True(reg.TryParseRegTextBox());
            // -32768 maps to the word 0x8000.
            Assert.Equal(("-32768", (ushort)0x8000), (reg.RegTextBox.Text, reg.RegValue));
            reg.RegTextBox.Text = "";
            Assert.False(reg.TryParseRegTextBox());
            // An empty box parses as false, yet it sets both the value and the text to zero.
            Assert.Equal(("0", (ushort)0), (reg.RegTextBox.Text, reg.RegValue));
        }
    }
}
