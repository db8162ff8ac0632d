/*
 * Compiles small C sources through the form and checks the listing, the error path, and the
 * download of the hex file to the board.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace XSOC_Gui.Tests
{
    public class BuildTests : FormTest
    {
        [Fact]
        public void CompilingACSourceFillsTheListingAndEnablesDownload()
        {
            Compile("prog", "int main()\n{\n\n    return 0;\n}\n");
            Assert.Equal("Compile succeeded", Status);
            Assert.Contains(Listing, l => l.StartsWith("0000 "));
            // The nop at 0008 carries the source line "return 0;" as its comment.
            Assert.Contains(Listing, l => l.EndsWith("\tnop\t;     return 0;") && l.StartsWith("0008 "));
            Assert.Same(Get<TabPage>("LSTTabPage"), Get<TabControl>("projectSourcesTabControl").SelectedTab);
            Assert.True(Get<ToolStripItem>("downloadToolStripMenuItem").Enabled);
        }

        [Fact]
        public void ACompilerErrorIsShownAndLeavesDownloadDisabled()
        {
            Answer(DialogResult.OK);
            Compile("broken", "int main()\n{\n");
            Assert.Equal("broken.c: unbalanced braces\n", LastMessage);
            Assert.Equal("Compile failed", Status);
            Assert.False(Get<ToolStripItem>("downloadToolStripMenuItem").Enabled);
        }

        [Fact]
        public void DownloadWritesTheHexWordsToTheBoardAndResets()
        {
            Compile("down", "int main()\n{\n    return 1;\n}\n");
            OpenPort();
            // SAVE_REG_ADDR + 26 is r14's saved slot. Setting it nonzero means the 0000 asserted
            // below shows that the reset after the download cleared it.
            WriteWord(SAVE_REG_ADDR + 26, 0x0042);
            Click("downloadToolStripButton");
            string[] words = File.ReadAllLines(Path.Combine(dir, "down.hex"));
            // Each hex line is one word, so line i sits at byte address 2*i.
            Assert.Equal(words, Enumerable.Range(0, words.Length).Select(i => ReadWord(2 * i).ToString("X4")));
            Assert.Equal(("0000", 2), (Get<TextBox>("rTextBox14").Text, Get<int>("actualLine")));
        }
    }
}
