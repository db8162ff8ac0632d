/*
 * Checks the defaults written when xsoc.dat is missing, and the two Settings dialogs that rewrite
 * it, reaching each dialog's controls from inside its modal loop.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace XSOC_Gui.Tests
{
    /// <summary>Each test starts in a new folder, with no xsoc.dat.</summary>
    public class SettingsTests : FormTest
    {
        public SettingsTests() : base(NewDir()) { }

        [Fact]
        public void MissingXsocDatGivesTheDefaultsAndItsMessage()
        {
            // FormTest's constructor answered this message because the new folder had no xsoc.dat.
            Assert.StartsWith("Not able to open xsoc.dat", LastMessage);
            Assert.True(File.Exists(Path.Combine(dir, "xsoc.dat")));
            Assert.Equal(("6000", "6400", "UserIO 1", "Reg2"), (Get<TextBox>("ITCAddrTextBox").Text, Get<TextBox>("UserIO4_AddrTextBox").Text,
                Get<TabPage>("UserIOTabPage1").Text, Get<Label>("UserIO1_Reg2Label").Text));
            Assert.Equal(new[] { "+2", "+4", "+6" }, new[] { "userIO1_reg2AddrLabel", "userIO1_reg3AddrLabel", "userIO1_reg4AddrLabel" }.Select(l => Get<Label>(l).Text));
        }

        [Fact]
        public void IOAddressesOkRefusesBadHexThenChangesTheAddresses()
        {
            string refused = null;
            Answer(dialog =>
            {
                TextBox[] boxes = Field<TextBox[]>(dialog, "addrTextBoxes");
                // Box 4 is ITC; five hex digits do not fit in 16 bits, so OK is refused with an
                // ITC message.
                boxes[4].Text = "12345";
                // The nested answer is queued before the click because the refusal box is modal.
                Answer(DialogResult.OK);
                Field<Button>(dialog, "okButton").PerformClick();
                refused = LastMessage;
                boxes[4].Text = "7000";
                boxes[0].Text = "a020";
                Answer(DialogResult.OK);
                Field<Button>(dialog, "okButton").PerformClick();
            });
            Click("iOAddressesToolStripMenuItem");
            Assert.StartsWith("ITC", refused);
            // The last message is the closed-port one, since no port is open in this test.
            Assert.StartsWith("Debug serial port is not open", LastMessage);
            // The LEDs address was not edited and keeps its default of 6030; a020 shows in upper
            // case.
            Assert.Equal(("7000", "A020", "6030"), (Get<TextBox>("ITCAddrTextBox").Text, Get<TextBox>("SwitchAddressTextBox").Text, Get<TextBox>("LEDAddrTextBox").Text));
            Assert.Equal((ushort)0x7000, Get<ushort>("itcAddr"));
        }

        [Fact]
        public void UserIONamesOkChangesTabsLabelsOffsetsAndSizes()
        {
            SetUserIOLayout(1, new[] { false, true, false, true }, new[] { true, false, true, true }, "Timer");
            Assert.Equal("Timer", Get<TabPage>("UserIOTabPage2").Text);
            // Byte, word, byte, word: each word moves up to the next even offset.
            Assert.Equal(new[] { "+2", "+4", "+6" }, new[] { "userIO2_reg2AddrLabel", "userIO2_reg3AddrLabel", "userIO2_reg4AddrLabel" }.Select(l => Get<Label>(l).Text));
            TextBox reg1 = Get<TextBox>("UserIO2_Reg1TextBox"), reg2 = Get<TextBox>("UserIO2_Reg2TextBox");
            // Register 1 is a read-only byte of two hex digits; register 2 is a writable word of
            // four.
            Assert.Equal((2, true, 4, false), (reg1.MaxLength, reg1.ReadOnly, reg2.MaxLength, reg2.ReadOnly));
            // Group 0 keeps its own offsets.
            Assert.Equal("+4", Get<Label>("userIO1_reg3AddrLabel").Text);
        }
    }
}
