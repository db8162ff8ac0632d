/*
 * Shows and edits the nine 16-bit base addresses held in the first eighteen bytes of xsoc.dat. The
 * constructor reads them in order into one hex box per device name. OK parses every box before it
 * rewrites those bytes in place, so the rest of the file is kept. The static setDialogFrame also
 * frames UserIONamesForm.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace XSOC_Gui
{
    /// <summary>
    /// Settings > I/O Addresses: edits the nine device base addresses at the start of xsoc.dat,
    /// in the order initXsocDatFile writes them.
    /// </summary>
    public class IOAddressesForm : Form
    {
        /// <summary>
        /// Index i names the i-th ushort in the file.
        /// </summary>
        private static readonly string[] DEVICE_NAMES = { "Switches", "LEDs", "7-Segment", "SRAM", "ITC", "UserIO 1", "UserIO 2", "UserIO 3", "UserIO 4" };
        private string xsocDatFile;
        private TextBox[] addrTextBoxes = new TextBox[9];
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public IOAddressesForm(string xsocDatFile)
        {
            this.xsocDatFile = xsocDatFile;
            // The file must hold at least eighteen bytes, or ReadUInt16 throws.
            BinaryReader readBinary = new BinaryReader(new FileStream(xsocDatFile, FileMode.Open, FileAccess.Read));
            for (int i = 0; i < addrTextBoxes.Length; i++)
            {
                Controls.Add(new Label { Text = DEVICE_NAMES[i], Left = 12, Top = 15 + i * 26, Width = 80 });
                addrTextBoxes[i] = new TextBox { Left = 100, Top = 12 + i * 26, Width = 50, MaxLength = 4 };
                // BinaryReader reads little-endian; "X04" gives four upper-case digits, so 0x30
                // shows as 0030.
                addrTextBoxes[i].Text = readBinary.ReadUInt16().ToString("X04");
                Controls.Add(addrTextBoxes[i]);
            }
            readBinary.Close();
            okButton.Click += new EventHandler(okButton_Click);
            setDialogFrame(this, "I/O Addresses", okButton, cancelButton, 175, 290);
        }

        /// <summary>
        /// Gives a settings dialog its OK and Cancel buttons under the fields, and its fixed frame.
        /// UserIONamesForm uses it too.
        /// </summary>
        internal static void setDialogFrame(Form dialog, string text, Button okButton, Button cancelButton, int width, int height)
        {
            // The buttons sit 35 pixels above the bottom of the client area, leaving 10 pixels
            // under them.
            okButton.SetBounds(12, height - 35, 65, 25);
            okButton.Text = "OK";
            cancelButton.SetBounds(90, height - 35, 65, 25);
            cancelButton.Text = "Cancel";
            // Only Cancel carries a DialogResult; OK closes the dialog only when its handler sets
            // one.
            cancelButton.DialogResult = DialogResult.Cancel;
            dialog.Controls.Add(okButton);
            dialog.Controls.Add(cancelButton);
            dialog.AcceptButton = okButton;
            dialog.CancelButton = cancelButton;
            dialog.Text = text;
            dialog.ClientSize = new System.Drawing.Size(width, height);
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.MaximizeBox = dialog.MinimizeBox = dialog.ShowInTaskbar = false;
        }

        /// <summary>
        /// Refuses text that is not a 16-bit hex number; otherwise rewrites the addresses in place.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            ushort[] addrs = new ushort[addrTextBoxes.Length];
            for (int i = 0; i < addrs.Length; i++)
            {
                // Hex without a 0x prefix, in either case: "a020" gives 0xA020, while "12345"
                // overflows 16 bits and fails.
                if (!ushort.TryParse(addrTextBoxes[i].Text, System.Globalization.NumberStyles.HexNumber, null, out addrs[i]))
                {
                    MessageBox.Show(DEVICE_NAMES[i] + ": not a 16-bit hex address", "I/O Addresses", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    addrTextBoxes[i].Focus();
                    // Returning before any write leaves the file unchanged and keeps the dialog
                    // open on the bad box.
                    return;
                }
            }
            // Writing from position 0 in FileMode.Open overwrites only the first eighteen bytes.
            BinaryWriter writeBinary = new BinaryWriter(new FileStream(xsocDatFile, FileMode.Open, FileAccess.Write));
            foreach (ushort addr in addrs)
                writeBinary.Write(addr);
            writeBinary.Close();
            DialogResult = DialogResult.OK;
        }
    }
}
