/*
 * Drives guiForm's board-facing views against the board program on the serial port, whose memory
 * keeps each word high byte first. The tests cover user I/O registers of mixed sizes, the ITC
 * enable box, the memory view with its in-place editor, and the messages for a closed port and a
 * silent board.
 */
using System.Windows.Forms;
using Xunit;

namespace XSOC_Gui.Tests
{
    public class BoardTests : FormTest
    {
        [Fact]
        public void UserIOTabReadsAndWritesByteAndWordRegisters()
        {
            OpenPort();
            // Group 0 gets a byte register followed by three word registers, none of them
            // read-only.
            SetUserIOLayout(0, new[] { false, true, true, true }, new[] { false, false, false, false }, "Board");
            WriteWord(0x6100, 0x1122);
            // Index 4 is the first user I/O tab; selecting it reads its registers from the board.
            Get<TabControl>("ioDevicesTabControl").SelectedIndex = 4;
            // The byte register shows 11, the high byte at 0x6100; the word register starts at the
            // next even offset, 0x6102.
            Assert.Equal(("11", "0000"), (Get<TextBox>("UserIO1_Reg1TextBox").Text, Get<TextBox>("UserIO1_Reg2TextBox").Text));
            Enter("UserIO1_Reg1TextBox", "5a");
            Enter("UserIO1_Reg2TextBox", "BEEF");
            Assert.Equal(("5A", "BEEF"), (Get<TextBox>("UserIO1_Reg1TextBox").Text, Get<TextBox>("UserIO1_Reg2TextBox").Text));
            // Writing the byte 5A replaces only 0x6100, so the word there becomes 0x5A22.
            Assert.Equal((0x5A22, 0xBEEF), (ReadWord(0x6100), ReadWord(0x6102)));
        }

        [Fact]
        public void ITCEnableWritesTheEnableByteNotTheJumpVector()
        {
            OpenPort();
            WriteWord(0x6000, 0x1234);
            TabControl tabs = Get<TabControl>("ioDevicesTabControl");
            tabs.SelectedIndex = 3;
            Enter("ITCEnableTextBox", "04");
            Assert.Equal("05", Get<TextBox>("ITCEnableTextBox").Text);
            tabs.SelectedIndex = 0;
            // Leaving the tab and coming back rereads it from the board, so the jump vector at
            // 0x6000 shows whether the enable write reached it.
            tabs.SelectedIndex = 3;
            Assert.Equal(("1234", "05"), (Get<TextBox>("ITCJumpVectorTextBox").Text, Get<TextBox>("ITCEnableTextBox").Text));
        }

        [Fact]
        public void MemoryViewReadsWordsAndBytesAndEditsAClickedValue()
        {
            OpenPort();
            WriteWord(0x0200, 0xA1B2);
            WriteWord(0x0202, 0xC3D4);
            Get<TextBox>("addrTextBox").Text = "201";
            Press("readMemoryButton");
            RichTextBox memory = Get<RichTextBox>("memoryTextBox");
            Assert.StartsWith("0200: A1B2 C3D4 ", memory.Text);
            // The odd address 201 is read from 200, with a status note.
            Assert.Contains("(Cannot set odd memory address)", Status);
            Get<RadioButton>("byteRadioButton").Checked = true;
            Press("readMemoryButton");
            Assert.StartsWith("0200: A1 B2 C3 D4 ", memory.Text);
            // Sixteen lines of sixteen bytes, the second starting at 0x0210.
            Assert.Equal(16, memory.Lines.Length);
            Assert.StartsWith("0210: ", memory.Lines[1]);

            // In "0200: A1 B2 C3", character 13 is the 3 of C3, the third byte, so memoryIndex is
            // 2.
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(memory, new object[] { new MouseEventArgs(MouseButtons.Left, 1, memory.GetPositionFromCharIndex(13).X + 2, memory.GetPositionFromCharIndex(13).Y + 2, 0) });
            TextBox editor = Get<TextBox>("editorTextBox");
            Assert.Equal((true, "C3", (ushort)2), (editor.Visible, editor.Text, Get<ushort>("memoryIndex")));
            Enter("editorTextBox", "7e");
            Assert.StartsWith("0200: A1 B2 7E D4 ", memory.Text);
            // The byte at 0x0202 is the high byte of the word, giving 0x7ED4.
            Assert.Equal(0x7ED4, ReadWord(0x0202));

            // The answer is queued first because the error box is modal.
            Answer(DialogResult.OK);
            Get<TextBox>("addrTextBox").Text = "XYZ";
            Press("readMemoryButton");
            Assert.Equal("Wrong address!", LastMessage);
        }

        [Fact]
        public void BoardActionsGiveTheClosedPortAndTimeOutMessages()
        {
            TabControl tabs = Get<TabControl>("ioDevicesTabControl");
            Answer(DialogResult.OK);
            tabs.SelectedIndex = 2;
            Assert.StartsWith("Debug serial port is not open", LastMessage);
            OpenPort();
            // A write command left without its data swallows the next read, so no answer comes.
            Get<System.IO.Ports.SerialPort>("serialPort1").Write("B");
            Answer(DialogResult.OK);
            tabs.SelectedIndex = 0;
            Assert.StartsWith("Serial Port timed out", LastMessage);
        }

        private void Press(string button) => Get<Button>(button).PerformClick();
    }
}
