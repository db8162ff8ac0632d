/*
 * Edits the bytes of xsoc.dat that follow the eighteen address bytes. For each of four user I/O
 * groups they hold a tab name, then, for each of four registers, a name and two flags. The
 * constructor seeks past the addresses and reads these in that order into a 4×4 grid of controls.
 * OK truncates the file to the addresses and writes the same sequence back, so the reader and the
 * writer must keep one order.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace XSOC_Gui
{
    /// <summary>
    /// Settings > User I/O Names: edits the part of xsoc.dat after the nine addresses: each user
    /// I/O tab's name and, per register, its label and its read-only and word-size flags.
    /// </summary>
    public class UserIONamesForm : Form
    {
        /// <summary>
        /// Nine ushorts written by IOAddressesForm, two bytes each.
        /// </summary>
        private const int ADDRESSES_SIZE = 9 * 2;
        private string xsocDatFile;
        private TextBox[] tabNameTextBoxes = new TextBox[4];
        private TextBox[,] regNameTextBoxes = new TextBox[4, 4];
        private CheckBox[,] readOnlyCheckBoxes = new CheckBox[4, 4];
        private CheckBox[,] wordSizeCheckBoxes = new CheckBox[4, 4];
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public UserIONamesForm(string xsocDatFile)
        {
            this.xsocDatFile = xsocDatFile;
            BinaryReader readBinary = new BinaryReader(new FileStream(xsocDatFile, FileMode.Open, FileAccess.Read));
            // Skips the addresses, which this dialog never touches.
            readBinary.BaseStream.Seek(ADDRESSES_SIZE, SeekOrigin.Begin);
            for (int i = 0; i < 4; i++)
            {
                // Columns are 220 pixels apart; the fourth starts at 672, and its 195-pixel boxes
                // end at 867, inside the 880-wide client area.
                int left = 12 + i * 220;
                Controls.Add(new Label { Text = "Tab name", Left = left, Top = 15, Width = 70 });
                // ReadString takes the length-prefixed strings that BinaryWriter.Write(string)
                // produces, and ReadBoolean takes one byte per flag.
                tabNameTextBoxes[i] = new TextBox { Left = left + 75, Top = 12, Width = 120, Text = readBinary.ReadString() };
                Controls.Add(tabNameTextBoxes[i]);
                for (int j = 0; j < 4; j++)
                {
                    int top = 45 + j * 52;
                    regNameTextBoxes[i, j] = new TextBox { Left = left, Top = top, Width = 195, Text = readBinary.ReadString() };
                    readOnlyCheckBoxes[i, j] = new CheckBox { Left = left, Top = top + 24, Width = 90, Text = "Read only", Checked = readBinary.ReadBoolean() };
                    wordSizeCheckBoxes[i, j] = new CheckBox { Left = left + 100, Top = top + 24, Width = 90, Text = "Word", Checked = readBinary.ReadBoolean() };
                    Controls.AddRange(new Control[] { regNameTextBoxes[i, j], readOnlyCheckBoxes[i, j], wordSizeCheckBoxes[i, j] });
                }
            }
            readBinary.Close();
            okButton.Click += new EventHandler(okButton_Click);
            IOAddressesForm.setDialogFrame(this, "User I/O Names", okButton, cancelButton, 880, 295);
        }

        /// <summary>
        /// Rewrites everything after the addresses, in the order setIOGroupBoxValues reads it.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            FileStream XSOCData = new FileStream(xsocDatFile, FileMode.Open, FileAccess.Write);
            // Names can change length, which shifts every later field; cutting the file to
            // eighteen bytes and appending everything leaves no old bytes after the new end.
            XSOCData.SetLength(ADDRESSES_SIZE);
            XSOCData.Seek(ADDRESSES_SIZE, SeekOrigin.Begin);
            BinaryWriter writeBinary = new BinaryWriter(XSOCData);
            for (int i = 0; i < 4; i++)
            {
                writeBinary.Write(tabNameTextBoxes[i].Text);
                for (int j = 0; j < 4; j++)
                {
                    writeBinary.Write(regNameTextBoxes[i, j].Text);
                    writeBinary.Write(readOnlyCheckBoxes[i, j].Checked);
                    writeBinary.Write(wordSizeCheckBoxes[i, j].Checked);
                }
            }
            writeBinary.Close();
            DialogResult = DialogResult.OK;
        }
    }
}
