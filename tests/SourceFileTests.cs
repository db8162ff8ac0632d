/*
 * Covers source file handling: opening C and assembler files, saving, New and Exit with unsaved
 * edits, and the Edit menu. Each is tracked through sourceTextChanged and the enabled state of the
 * compile items.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace XSOC_Gui.Tests
{
    public class SourceFileTests : FormTest
    {
        private string Source => Get<RichTextBox>("sourceRichTextBox").Text;
        private bool CompileEnabled => Get<ToolStripItem>("compileToolStripMenuItem").Enabled && Get<ToolStripItem>("compileToolStripButton").Enabled;

        [Fact]
        public void OpeningACOrAssemblerFileSetsTheSourceAndEnablesCompile()
        {
            // With no source open, both compile items start disabled.
            Assert.False(CompileEnabled);
            string asm = Path.Combine(dir, "boot.s"), c = Path.Combine(dir, "main.c");
            File.WriteAllText(asm, "\tnop\n");
            File.WriteAllText(c, "int main() { return 0; }\n");
            Call("openSourceFile", asm);
            // fileName drops the folder and the extension, and loading the text does not count as
            // an edit.
            Assert.Equal((asm, "boot", true, false), (Get<string>("fullFileName"), Get<string>("fileName"), Get<bool>("asmOpened"), Get<bool>("sourceTextChanged")));
            Call("openSourceFile", c);
            Assert.Equal(("main", false, "int main() { return 0; }\n"), (Get<string>("fileName"), Get<bool>("asmOpened"), Source));
            Assert.EndsWith(" - main.c", form.Text);
            Assert.True(CompileEnabled);
        }

        [Fact]
        public void SaveWritesTheEditedSource()
        {
            string c = Path.Combine(dir, "save.c");
            File.WriteAllText(c, "int x;\n");
            Call("openSourceFile", c);
            Get<RichTextBox>("sourceRichTextBox").AppendText("int y;\n");
            // Appending text sets the change flag, and saving clears it again.
            Assert.True(Get<bool>("sourceTextChanged"));
            Click("saveToolStripButton");
            Assert.Equal("int x;\nint y;\n", File.ReadAllText(c));
            Assert.False(Get<bool>("sourceTextChanged"));
        }

        [Fact]
        public void NewAfterAnEditAnsweredNoLeavesAnEmptyUnsavedSource()
        {
            string c = Path.Combine(dir, "new.c");
            File.WriteAllText(c, "int x;\n");
            Call("openSourceFile", c);
            Get<RichTextBox>("sourceRichTextBox").AppendText("int y;\n");
            // Answering No to the save question discards the edit without writing the file.
            Answer(DialogResult.No);
            // The answer is queued before the click because the question box is modal and is
            // answered from its own loop.
            Click("newToolStripMenuItem");
            Assert.StartsWith("The source has changed.", LastMessage);
            // New empties both the source and its path, which disables compile again.
            Assert.Equal(("", "", false), (Source, Get<string>("fullFileName"), CompileEnabled));
            Assert.Equal("int x;\n", File.ReadAllText(c));
        }

        [Fact]
        public void EditMenuActsOnTheSource()
        {
            RichTextBox source = Get<RichTextBox>("sourceRichTextBox");
            source.Text = "int x;";
            Click("selectAllToolStripMenuItem");
            // Select all followed by cut empties the source and leaves "int x;" on the clipboard.
            Click("cutToolStripButton");
            Assert.Equal("", Source);
            Click("pasteToolStripMenuItem");
            // Two pastes of the cut text give it twice.
            Click("pasteToolStripButton");
            Assert.StartsWith("int x;int x;", Source);
        }

        [Fact]
        public void ClosingAChangedSourceAsksAndCancelKeepsTheWindow()
        {
            Get<RichTextBox>("sourceRichTextBox").AppendText("int y;\n");
            // Cancel on the save question stops the close, so the window stays open.
            Answer(DialogResult.Cancel);
            Click("exitToolStripMenuItem");
            Assert.StartsWith("The source has changed.", LastMessage);
            Assert.True(form.Visible);
        }
    }
}
