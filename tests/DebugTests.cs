/*
 * Steps, runs and breaks a compiled program on the board, then checks where the form says it
 * stopped. The board adds 2 to r14 for each step, and for each byte it echoes while running. When
 * its logic word at 0x6004 holds anything but FFFF, a run sets r14 to that word and stops at once,
 * which gives the expected addresses.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace XSOC_Gui.Tests
{
    public class DebugTests : FormTest
    {
        private RichTextBox lst => Get<RichTextBox>("lstRichTextBox");

        public DebugTests()
        {
            // Every test starts from a fresh reset, with r14 at 0000.
            Compile("debug", "int main()\n{\n    int i;\n    return i;\n}\n");
            OpenPort();
            Click("resetToolStripMenuItem");
        }

        private bool StopsRunning()
        {
            // Waits for the run to end, then reports whether the register group is enabled again.
            Pump(() => !Get<bool>("programRunning"));
            return Get<GroupBox>("registersGroupBox").Enabled;
        }

        [Fact]
        public void StepMovesTheCurrentLineAndR14()
        {
            Assert.Equal(2, Get<int>("actualLine"));
            Click("stepToolStripButton");
            Assert.Equal(("0002", 3), (Get<TextBox>("rTextBox14").Text, Get<int>("actualLine")));
            Assert.Equal("Stopped at 0002", Status);
        }

        /// <summary>Double-clicks the listing line of the address, as a user sets the breakpoint.</summary>
        private int SetBreakpoint(string address)
        {
            int line = System.Array.FindIndex(Listing, l => l.StartsWith(address + " "));
            // One character into the line, plus 1 and 2 pixels, so the click lands on that line's
            // text.
            Point at = lst.GetPositionFromCharIndex(lst.GetFirstCharIndexFromLine(line) + 1);
            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(lst, new object[] { new MouseEventArgs(MouseButtons.Left, 2, at.X + 1, at.Y + 2, 0) });
            Assert.True(Get<bool>("breakPointSet"));
            return line;
        }

        [Fact]
        public void RunStopsOnTheBreakpointLine()
        {
            int line = SetBreakpoint("0008");
            Assert.Equal((ushort)8, Get<ushort>("breakPointAddress"));
            Click("runToolStripButton");
            Assert.True(StopsRunning());
            Assert.Equal((line, true, "0008"), (Get<int>("actualLine"), Get<bool>("steppedOnBreakPoint"), Get<TextBox>("rTextBox14").Text));
        }

        [Fact]
        public void AutoStepStopsByItselfOnTheBreakpointLine()
        {
            int line = SetBreakpoint("0004");
            Click("autoStepToolStripButton");
            Pump(() => !Get<bool>("autoStepRunning"));
            // Two steps of 2 take r14 from 0000 to the breakpoint at 0004.
            Assert.Equal((line, "0004"), (Get<int>("actualLine"), Get<TextBox>("rTextBox14").Text));
        }

        [Fact]
        public void BreakStopsAProgramRunningWithoutBreakpointAndTheTerminalTalksToIt()
        {
            Click("runToolStripMenuItem");
            Assert.True(Get<bool>("programRunning"));
            Assert.False(Get<GroupBox>("ioDevicesGroupBox").Enabled);
            TextBox terminal = Get<TextBox>("terminalTextBox");
            foreach (char key in "hi")
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(terminal, new object[] { new KeyPressEventArgs(key) });
            // Each echoed key adds 2 to r14, so after h and i it is 0004.
            Pump(() => terminal.Text == "hi");
            Click("breakToolStripMenuItem");
            Assert.True(StopsRunning());
            Assert.Equal("0004", Get<TextBox>("rTextBox14").Text);
        }

        [Fact]
        public void ASignedDecimalRegisterLandsOnTheBoardAsItsWord()
        {
            Click("signedDecimalToolStripMenuItem");
            Enter("rTextBox3", "-2");
            // R3 is saved at SAVE_REG_ADDR + 4, and -2 as a 16-bit word is 0xFFFE.
            Assert.Equal(0xFFFE, ReadWord(SAVE_REG_ADDR + 4));
            Enter("rTextBox3", "x");
            Assert.StartsWith("R3: not a number", Status);
            // A bad entry is refused, and the word on the board stays unchanged.
            Assert.Equal(0xFFFE, ReadWord(SAVE_REG_ADDR + 4));
        }
    }
}
