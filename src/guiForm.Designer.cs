using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Resources;
using System.Drawing.Text;

namespace XSOC_Gui
{
    public partial class guiForm : Form
    {
        /// <summary>
        /// Addresses are typed as UInt16, so every constant here must fit in 0x0000 to 0xFFFF. A
        /// value outside that range is a compile error, not a silent wrap.
        /// </summary>
        private const UInt16 BP_LOGIC_BASE_ADDR = 0x6004;
        private const UInt16 SAVE_REG_ADDR = 0x0072;
        /// <summary>
        /// This string is a compile-time constant and is baked into any caller that reads it.
        /// Changing it only takes effect once this assembly and its callers are rebuilt.
        /// </summary>
        private const string PROGRAM_NAME = "Belvavio XSOC Software Debugger";

        #region Controls

        private GroupBox registersGroupBox;
        private GroupBox projFilesGroupBox;
        private TextBox rTextBox7;
        private Label label7;
        private TextBox rTextBox6;
        private Label label6;
        private TextBox rTextBox5;
        private Label label5;
        private TextBox rTextBox4;
        private Label label4;
        private TextBox rTextBox3;
        private Label label3;
        private TextBox rTextBox2;
        private Label rLabel2;
        private TextBox rTextBox1;
        private Label rLabel1;
        private TextBox rTextBox15;
        private Label label15;
        private TextBox rTextBox14;
        private Label label8;
        private TextBox rTextBox13;
        private Label label9;
        private TextBox rTextBox12;
        private Label label10;
        private TextBox rTextBox11;
        private Label label11;
        private TextBox rTextBox10;
        private Label label12;
        private TextBox rTextBox9;
        private Label label13;
        private TextBox rTextBox8;
        private Label label14;
        private ToolTip toolTip1;
        private RichTextBox sourceRichTextBox;
        private ToolStrip toolStrip1;
        private ToolStripButton openToolStripButton;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton compileToolStripButton;
        private ToolStripButton downloadToolStripButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton runToolStripButton;
        private ToolStripButton breakToolStripButton;
        private ToolStripButton resetToolStripButton;
        private ToolStripButton stepToolStripButton;
        private ToolStripButton autoStepToolStripButton;
        private GroupBox ioDevicesGroupBox;
        private RichTextBox lstRichTextBox;
        private TabControl ioDevicesTabControl;
        private TabPage switchesTabPage;
        private TabPage SegmentTabPage;
        private TabPage SRAMTabPage;
        private Label label34;
        private TextBox SwitchAddressTextBox;
        private ToolStripSeparator toolStripSeparator3;
        private OpenFileDialog openFileDialog1;
        private TextBox terminalTextBox;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem1;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem1;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem buildToolStripMenuItem1;
        private ToolStripMenuItem compileToolStripMenuItem;
        private ToolStripMenuItem downloadToolStripMenuItem;
        private ToolStripMenuItem debugToolStripMenuItem1;
        private ToolStripMenuItem runToolStripMenuItem;
        private ToolStripMenuItem breakToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem resetToolStripMenuItem;
        private ToolStripMenuItem stepToolStripMenuItem;
        private ToolStripMenuItem autoStepToolStripMenuItem;
        private ContextMenuStrip registersContextMenuStrip;
        private ToolStripMenuItem hexadecimalToolStripMenuItem;
        private ToolStripMenuItem unsignedDecimalToolStripMenuItem;
        private ToolStripMenuItem signedDecimalToolStripMenuItem;
        /// <summary>
        /// These Process fields are fully qualified because System.Diagnostics is not among the
        /// imports. A using added for it would leave these lines valid, but a bare Process
        /// elsewhere needs one or the other.
        /// </summary>
        private System.Diagnostics.Process compilerProcess;
        private System.Diagnostics.Process assemblerProcess;
        private TabPage ITCTabPage;
        private TabPage UserIOTabPage1;
        private TabPage UserIOTabPage2;
        private TabPage UserIOTabPage3;
        private Label label33;
        private TextBox LEDAddrTextBox;
        private Label label61;
        private TextBox UserIO3_AddrTextBox;
        private TextBox UserIO2_AddrTextBox;
        private Label label54;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox memoryGroupBox;
        private Panel panel1;
        private TextBox editorTextBox;
        private RadioButton wordRadioButton;
        private RadioButton byteRadioButton;
        private Label label16;
        private TextBox addrTextBox;
        private GroupBox terminalGroupBox;
        /// <summary>
        /// The serial port and the background worker belong to the form. Whatever the form does
        /// with the port and any work still running, they should be stopped before Dispose below
        /// releases the components.
        /// </summary>
        private SerialPort serialPort1;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripLabel comPortToolStripLabel;
        private ToolStripComboBox portsToolStripComboBox;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel processToolStripStatusLabel;
        private ToolStripProgressBar processToolStripProgressBar;
        private Panel registersPanel;
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// The type is written out in full because both System.Windows.Forms and System.Threading
        /// are imported and each has a Timer class, so a bare Timer would not compile. The Forms
        /// timer raises Tick on the UI thread, so its handler can touch controls directly.
        /// </summary>
        private System.Windows.Forms.Timer autoStepTimer;
        private Label label2;
        private Label label1;
        private TabPage UserIOTabPage4;
        private Panel panel2;
        private TextBox SegmentAnode0TextBox;
        private TextBox SegmentAnode1TextBox;
        private TextBox SegmentAnode2TextBox;
        private CheckBox SegmentAnodeCheckBox;
        private Label label67;
        private Label label68;
        private Label label66;
        private TextBox SegmentAnode3TextBox;
        private Label label65;
        private Label label37;
        private Label label38;
        private TextBox SegmentHexDataTextBox;
        private TextBox SegmentAddrTextBox;
        private Label label39;
        private Label label40;
        private TextBox SRAMPageTextBox;
        private TextBox SRAMAddrTextBox;
        private Label label44;
        private Label label43;
        private Label label41;
        private Label label42;
        private TextBox ITCJumpVectorTextBox;
        private TextBox ITCAddrTextBox;
        private TextBox UserIO4_AddrTextBox;
        private Label label20;
        private TextBox LEDDataTextBox;
        private TextBox SwitchDataTextBox;
        private TextBox ITCEnableTextBox;
        private TextBox ITCStatusTextBox;
        private Label label30;
        private Label UserIO2_Reg4Label;
        private Label UserIO2_Reg2Label;
        private Label UserIO2_Reg1Label;
        private Label UserIO2_Reg3Label;
        private TextBox UserIO2_Reg4TextBox;
        private TextBox UserIO2_Reg2TextBox;
        private TextBox UserIO2_Reg3TextBox;
        private TextBox UserIO2_Reg1TextBox;
        private Label UserIO3_Reg4Label;
        private Label UserIO3_Reg2Label;
        private Label UserIO3_Reg1Label;
        private Label UserIO3_Reg3Label;
        private TextBox UserIO3_Reg4TextBox;
        private TextBox UserIO3_Reg2TextBox;
        private TextBox UserIO3_Reg3TextBox;
        private TextBox UserIO3_Reg1TextBox;
        private Label UserIO4_Reg4Label;
        private Label UserIO4_Reg2Label;
        private Label UserIO4_Reg1Label;
        private Label UserIO4_Reg3Label;
        private TextBox UserIO4_Reg4TextBox;
        private TextBox UserIO4_Reg2TextBox;
        private TextBox UserIO4_Reg3TextBox;
        private TextBox UserIO4_Reg1TextBox;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem iOAddressesToolStripMenuItem;
        private ToolStripMenuItem userIONamesToolStripMenuItem;
        private Label UserIO1_Reg4Label;
        private Label UserIO1_Reg2Label;
        private Label UserIO1_Reg1Label;
        private Label UserIO1_Reg3Label;
        private TextBox UserIO1_AddrTextBox;
        private Label label47;
        private TextBox UserIO1_Reg4TextBox;
        private TextBox UserIO1_Reg2TextBox;
        private TextBox UserIO1_Reg3TextBox;
        private TextBox UserIO1_Reg1TextBox;
        private Label userIO1_reg4AddrLabel;
        private Label userIO1_reg3AddrLabel;
        private Label userIO1_reg2AddrLabel;
        private Label label17;
        private Label userIO2_reg4AddrLabel;
        private Label userIO2_reg3AddrLabel;
        private Label userIO2_reg2AddrLabel;
        private Label label23;
        private Label userIO3_reg4AddrLabel;
        private Label userIO3_reg3AddrLabel;
        private Label userIO3_reg2AddrLabel;
        private Label label27;
        private Label userIO4_reg4AddrLabel;
        private Label userIO4_reg3AddrLabel;
        private Label userIO4_reg2AddrLabel;
        private Label label46;
        private Button readMemoryButton;
        private ToolStripButton newToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private SaveFileDialog saveFileDialog1;
        private TabControl projectSourcesTabControl;
        private TabPage sourceTabPage;
        private TabPage LSTTabPage;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel3;
        private RichTextBox memoryTextBox;
        private ToolStripButton pasteToolStripButton;
        private ToolStripButton copyToolStripButton;
        private ToolStripButton cutToolStripButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem undoToolStripMenuItem;
        private ToolStripMenuItem redoToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripStatusLabel LineToolStripLabel;
        private ToolStripStatusLabel LineNumToolStripLabel;
        private ToolStripStatusLabel ColumnToolStripLabel;
        private ToolStripStatusLabel ColumnNumToolStripLabel;

        #endregion Controls

        #region Variables

        private string LCCDIR;
        private string CRT3;
        private string LIBXR16;
        /// <summary>
        /// The two settings dialogs are held in fields, not made per click, so one instance can be
        /// kept and shown again with the values it already holds.
        /// </summary>
        IOAddressesForm ioAddrForm;
        UserIONamesForm userIONamesForm;


        #endregion Variables

        #region Windows Form Designer generated code

        /// <summary>
        /// Makes every control and component field, named after its field, then lays the window out
        /// and wires the handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            foreach (System.Reflection.FieldInfo field in typeof(guiForm).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (!typeof(Component).IsAssignableFrom(field.FieldType) || typeof(Form).IsAssignableFrom(field.FieldType)) continue;
                Component component = (Component)Activator.CreateInstance(field.FieldType);
                field.SetValue(this, component);
                if (component is Control) ((Control)component).Name = field.Name;
                else if (component is ToolStripItem) ((ToolStripItem)component).Name = field.Name;
                else components.Add(component);
            }
            this.SuspendLayout();
            System.Drawing.Font monoFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            //
            // components
            //
            foreach (System.Diagnostics.Process tool in new[] { compilerProcess, assemblerProcess })
            {
                tool.StartInfo.UseShellExecute = false;
                tool.StartInfo.CreateNoWindow = true;
                tool.StartInfo.RedirectStandardOutput = true;
                tool.StartInfo.RedirectStandardError = true;
            }
            serialPort1.ReadTimeout = 1000;
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            autoStepTimer.Interval = 500;
            autoStepTimer.Tick += new EventHandler(autoStepTimer_Tick);
            openFileDialog1.Filter = saveFileDialog1.Filter = "C and assembler files (*.c;*.s)|*.c;*.s|C files (*.c)|*.c|Assembler files (*.s)|*.s";
            //
            // menuStrip1
            //
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                item(fileToolStripMenuItem1, "&File", null), item(editToolStripMenuItem, "&Edit", null),
                item(buildToolStripMenuItem1, "&Build", null), item(debugToolStripMenuItem1, "&Debug", null),
                item(settingsToolStripMenuItem, "&Settings", null), item(helpToolStripMenuItem1, "&Help", null) });
            fileToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                item(newToolStripMenuItem, "&New", newToolStripMenuItem_Click), item(openToolStripMenuItem, "&Open...", openToolStripMenuItem_Click),
                toolStripSeparator12, item(saveToolStripMenuItem, "&Save", saveToolStripMenuItem_Click),
                item(saveAsToolStripMenuItem, "Save &As...", saveAsToolStripMenuItem_Click), toolStripSeparator4,
                item(exitToolStripMenuItem, "E&xit", exitToolStripMenuItem_Click) });
            editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                item(undoToolStripMenuItem, "&Undo", undoToolStripMenuItem_Click), item(redoToolStripMenuItem, "&Redo", redoToolStripMenuItem_Click),
                toolStripSeparator9, item(cutToolStripMenuItem, "Cu&t", cutToolStripMenuItem_Click),
                item(copyToolStripMenuItem, "&Copy", copyToolStripMenuItem_Click), item(pasteToolStripMenuItem, "&Paste", pasteToolStripMenuItem_Click),
                toolStripSeparator10, item(selectAllToolStripMenuItem, "Select &All", selectAllToolStripMenuItem_Click) });
            buildToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                item(compileToolStripMenuItem, "&Compile", compileToolStripMenuItem_Click),
                item(downloadToolStripMenuItem, "&Download", downloadToolStripMenuItem_Click) });
            debugToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                item(runToolStripMenuItem, "&Run", runToolStripMenuItem_Click), item(breakToolStripMenuItem, "&Break", breakToolStripMenuItem_Click),
                toolStripSeparator5, item(resetToolStripMenuItem, "R&eset", resetToolStripMenuItem_Click),
                item(stepToolStripMenuItem, "&Step", stepToolStripMenuItem_Click), item(autoStepToolStripMenuItem, "&Auto Step", autoStepToolStripMenuItem_Click) });
            settingsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                item(iOAddressesToolStripMenuItem, "&I/O Addresses...", iOAddressesToolStripMenuItem_Click),
                item(userIONamesToolStripMenuItem, "&User I/O Names...", userIONamesToolStripMenuItem_Click) });
            helpToolStripMenuItem1.DropDownItems.Add(item(aboutToolStripMenuItem, "&About", aboutToolStripMenuItem_Click));
            //
            // toolStrip1
            //
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                item(newToolStripButton, "New", newToolStripMenuItem_Click), item(openToolStripButton, "Open", openToolStripMenuItem_Click),
                item(saveToolStripButton, "Save", saveToolStripMenuItem_Click), toolStripSeparator,
                item(cutToolStripButton, "Cut", cutToolStripMenuItem_Click), item(copyToolStripButton, "Copy", copyToolStripMenuItem_Click),
                item(pasteToolStripButton, "Paste", pasteToolStripMenuItem_Click), toolStripSeparator1,
                item(compileToolStripButton, "Compile", compileToolStripMenuItem_Click), item(downloadToolStripButton, "Download", downloadToolStripMenuItem_Click),
                toolStripSeparator2, item(runToolStripButton, "Run", runToolStripMenuItem_Click), item(breakToolStripButton, "Break", breakToolStripMenuItem_Click),
                item(resetToolStripButton, "Reset", resetToolStripMenuItem_Click), item(stepToolStripButton, "Step", stepToolStripMenuItem_Click),
                item(autoStepToolStripButton, "Auto Step", autoStepToolStripMenuItem_Click), toolStripSeparator3,
                item(comPortToolStripLabel, "COM Port:", null), portsToolStripComboBox, toolStripSeparator6 });
            portsToolStripComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            portsToolStripComboBox.Items.AddRange(SerialPort.GetPortNames());
            portsToolStripComboBox.DropDown += new EventHandler(portsToolStripComboBox_DropDown);
            portsToolStripComboBox.SelectedIndexChanged += new EventHandler(portsToolStripComboBox_SelectedIndexChanged);
            //
            // statusStrip1
            //
            statusStrip1.Items.AddRange(new ToolStripItem[] {
                item(toolStripStatusLabel1, "Status:", null), processToolStripStatusLabel, processToolStripProgressBar,
                item(LineToolStripLabel, "Line", null), item(LineNumToolStripLabel, "1", null),
                item(ColumnToolStripLabel, "Col", null), item(ColumnNumToolStripLabel, "1", null) });
            processToolStripStatusLabel.Spring = true;
            processToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // tableLayoutPanel1: sources and terminal on the left, registers, I/O devices and memory on the right
            //
            tableLayoutPanel1.Dock = tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 65F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 35F));
            tableLayoutPanel1.Controls.Add(projFilesGroupBox, 0, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 0);
            tableLayoutPanel1.Controls.Add(terminalGroupBox, 0, 1);
            tableLayoutPanel1.Controls.Add(memoryGroupBox, 1, 1);
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 165F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(registersGroupBox, 0, 0);
            tableLayoutPanel2.Controls.Add(ioDevicesGroupBox, 0, 1);
            terminalTextBox.Multiline = true;
            foreach (Control box in new Control[] { projFilesGroupBox, terminalGroupBox, memoryGroupBox, registersGroupBox, ioDevicesGroupBox,
                projectSourcesTabControl, sourceRichTextBox, lstRichTextBox, panel2, terminalTextBox, registersPanel, ioDevicesTabControl, panel3, memoryTextBox })
                box.Dock = DockStyle.Fill;
            //
            // projFilesGroupBox
            //
            projFilesGroupBox.Text = "Project Files";
            projFilesGroupBox.Controls.Add(projectSourcesTabControl);
            projectSourcesTabControl.TabPages.AddRange(new TabPage[] { sourceTabPage, LSTTabPage });
            sourceTabPage.Text = "Source";
            sourceTabPage.Controls.Add(sourceRichTextBox);
            LSTTabPage.Text = "LST";
            LSTTabPage.Controls.Add(lstRichTextBox);
            sourceRichTextBox.Font = lstRichTextBox.Font = terminalTextBox.Font = memoryTextBox.Font = monoFont;
            sourceRichTextBox.AcceptsTab = true;
            sourceRichTextBox.WordWrap = lstRichTextBox.WordWrap = memoryTextBox.WordWrap = false;
            sourceRichTextBox.TextChanged += new EventHandler(sourceRichTextBox_TextChanged);
            sourceRichTextBox.SelectionChanged += new EventHandler(sourceRichTextBox_SelectionChanged);
            lstRichTextBox.ReadOnly = true;
            lstRichTextBox.MouseDoubleClick += new MouseEventHandler(lstRichTextBox_MouseDoubleClick);
            toolTip1.SetToolTip(lstRichTextBox, "Double-click a line to set or clear the breakpoint");
            //
            // terminalGroupBox
            //
            terminalGroupBox.Text = "Terminal";
            terminalGroupBox.Controls.Add(panel2);
            panel2.Controls.Add(terminalTextBox);
            terminalTextBox.ScrollBars = ScrollBars.Vertical;
            terminalTextBox.KeyPress += new KeyPressEventHandler(terminalTextBox_KeyPress);
            //
            // registersGroupBox
            //
            registersGroupBox.Text = "Registers";
            registersGroupBox.ContextMenuStrip = registersContextMenuStrip;
            registersGroupBox.Controls.Add(registersPanel);
            registersContextMenuStrip.Items.AddRange(new ToolStripItem[] {
                item(hexadecimalToolStripMenuItem, "Hexadecimal", radixToolStripMenuItem_Click),
                item(unsignedDecimalToolStripMenuItem, "Unsigned Decimal", radixToolStripMenuItem_Click),
                item(signedDecimalToolStripMenuItem, "Signed Decimal", radixToolStripMenuItem_Click) });
            Label[] regLabels = { rLabel1, rLabel2, label3, label4, label5, label6, label7, label14, label13, label12, label11, label10, label9, label8, label15 };
            TextBox[] regBoxes = { rTextBox1, rTextBox2, rTextBox3, rTextBox4, rTextBox5, rTextBox6, rTextBox7, rTextBox8,
                rTextBox9, rTextBox10, rTextBox11, rTextBox12, rTextBox13, rTextBox14, rTextBox15 };
            for (int j = 0; j < regBoxes.Length; j++)
            {
                place(registersPanel, regLabels[j], 6 + j / 5 * 120, 8 + j % 5 * 26, 34, 20, "R" + (j + 1));
                place(registersPanel, regBoxes[j], 42 + j / 5 * 120, 5 + j % 5 * 26, 60, 20, "0000").KeyPress += new KeyPressEventHandler(rTextBox_KeyPress);
            }
            toolTip1.SetToolTip(registersPanel, "Right-click to choose the radix; Enter writes a register");
            //
            // ioDevicesGroupBox
            //
            ioDevicesGroupBox.Text = "I/O Devices";
            ioDevicesGroupBox.Controls.Add(ioDevicesTabControl);
            ioDevicesTabControl.TabPages.AddRange(new TabPage[] { switchesTabPage, SegmentTabPage, SRAMTabPage, ITCTabPage,
                UserIOTabPage1, UserIOTabPage2, UserIOTabPage3, UserIOTabPage4 });
            ioDevicesTabControl.Selected += new TabControlEventHandler(ioDevicesTabControl_Selected);
            switchesTabPage.Text = "Switches/LEDs";
            place(switchesTabPage, label34, 6, 9, 90, 20, "Switches addr");
            place(switchesTabPage, SwitchAddressTextBox, 100, 6, 40, 20);
            place(switchesTabPage, label1, 6, 35, 90, 20, "Switches");
            place(switchesTabPage, SwitchDataTextBox, 100, 32, 25, 20).ReadOnly = true;
            place(switchesTabPage, label33, 6, 61, 90, 20, "LEDs addr");
            place(switchesTabPage, LEDAddrTextBox, 100, 58, 40, 20);
            place(switchesTabPage, label2, 6, 87, 90, 20, "LEDs");
            place(switchesTabPage, LEDDataTextBox, 100, 84, 25, 20).KeyPress += new KeyPressEventHandler(LEDDataTextBox_KeyPress);
            SegmentTabPage.Text = "7-Segment";
            place(SegmentTabPage, label37, 6, 9, 90, 20, "Address");
            place(SegmentTabPage, SegmentAddrTextBox, 100, 6, 40, 20);
            place(SegmentTabPage, SegmentAnodeCheckBox, 160, 6, 110, 20, "Anode mode").CheckedChanged += new EventHandler(SegmentAnodeCheckBox_CheckedChanged);
            TextBox[] anodeBoxes = { SegmentAnode0TextBox, SegmentAnode1TextBox, SegmentAnode2TextBox, SegmentAnode3TextBox };
            Label[] anodeLabels = { label65, label66, label67, label68 };
            for (int j = 0; j < anodeBoxes.Length; j++)
            {
                place(SegmentTabPage, anodeLabels[j], 6 + j * 70, 35, 64, 20, "Anode " + j);
                place(SegmentTabPage, anodeBoxes[j], 6 + j * 70, 58, 25, 20).ReadOnly = true;
                anodeBoxes[j].KeyPress += new KeyPressEventHandler(SegmentAnodeTextBox_KeyPress);
            }
            place(SegmentTabPage, label38, 6, 95, 90, 20, "Hex data");
            place(SegmentTabPage, SegmentHexDataTextBox, 100, 92, 40, 20).KeyPress += new KeyPressEventHandler(SegmentHexDataTextBox_KeyPress);
            SRAMTabPage.Text = "SRAM";
            place(SRAMTabPage, label39, 6, 9, 90, 20, "Address");
            place(SRAMTabPage, SRAMAddrTextBox, 100, 6, 40, 20);
            place(SRAMTabPage, label40, 6, 35, 90, 20, "Page");
            place(SRAMTabPage, SRAMPageTextBox, 100, 32, 25, 20).KeyPress += new KeyPressEventHandler(SRAMPageTextBox_KeyPress);
            ITCTabPage.Text = "ITC";
            place(ITCTabPage, label41, 6, 9, 90, 20, "Address");
            place(ITCTabPage, ITCAddrTextBox, 100, 6, 40, 20);
            place(ITCTabPage, label42, 6, 35, 90, 20, "Jump vector");
            place(ITCTabPage, ITCJumpVectorTextBox, 100, 32, 40, 20).ReadOnly = true;
            place(ITCTabPage, label43, 6, 61, 90, 20, "Enable");
            place(ITCTabPage, ITCEnableTextBox, 100, 58, 25, 20).KeyPress += new KeyPressEventHandler(ITCEnableTextBox_KeyPress);
            place(ITCTabPage, label44, 6, 87, 90, 20, "Status");
            place(ITCTabPage, ITCStatusTextBox, 100, 84, 25, 20).ReadOnly = true;
            place(ITCTabPage, label30, 160, 61, 130, 20, "(bit 0 always set)");
            userIOTab(UserIOTabPage1, label47, UserIO1_AddrTextBox, new Label[] { UserIO1_Reg1Label, UserIO1_Reg2Label, UserIO1_Reg3Label, UserIO1_Reg4Label },
                new TextBox[] { UserIO1_Reg1TextBox, UserIO1_Reg2TextBox, UserIO1_Reg3TextBox, UserIO1_Reg4TextBox },
                new Label[] { label17, userIO1_reg2AddrLabel, userIO1_reg3AddrLabel, userIO1_reg4AddrLabel });
            userIOTab(UserIOTabPage2, label54, UserIO2_AddrTextBox, new Label[] { UserIO2_Reg1Label, UserIO2_Reg2Label, UserIO2_Reg3Label, UserIO2_Reg4Label },
                new TextBox[] { UserIO2_Reg1TextBox, UserIO2_Reg2TextBox, UserIO2_Reg3TextBox, UserIO2_Reg4TextBox },
                new Label[] { label23, userIO2_reg2AddrLabel, userIO2_reg3AddrLabel, userIO2_reg4AddrLabel });
            userIOTab(UserIOTabPage3, label61, UserIO3_AddrTextBox, new Label[] { UserIO3_Reg1Label, UserIO3_Reg2Label, UserIO3_Reg3Label, UserIO3_Reg4Label },
                new TextBox[] { UserIO3_Reg1TextBox, UserIO3_Reg2TextBox, UserIO3_Reg3TextBox, UserIO3_Reg4TextBox },
                new Label[] { label27, userIO3_reg2AddrLabel, userIO3_reg3AddrLabel, userIO3_reg4AddrLabel });
            userIOTab(UserIOTabPage4, label20, UserIO4_AddrTextBox, new Label[] { UserIO4_Reg1Label, UserIO4_Reg2Label, UserIO4_Reg3Label, UserIO4_Reg4Label },
                new TextBox[] { UserIO4_Reg1TextBox, UserIO4_Reg2TextBox, UserIO4_Reg3TextBox, UserIO4_Reg4TextBox },
                new Label[] { label46, userIO4_reg2AddrLabel, userIO4_reg3AddrLabel, userIO4_reg4AddrLabel });
            foreach (TextBox addrBox in new TextBox[] { SwitchAddressTextBox, LEDAddrTextBox, SegmentAddrTextBox, SRAMAddrTextBox, ITCAddrTextBox })
                addrBox.ReadOnly = true;
            //
            // memoryGroupBox
            //
            memoryGroupBox.Text = "Memory";
            memoryGroupBox.Controls.Add(panel3);
            memoryGroupBox.Controls.Add(panel1);
            panel1.Dock = DockStyle.Top;
            panel1.Height = 30;
            place(panel1, label16, 6, 7, 55, 20, "Address");
            place(panel1, addrTextBox, 62, 4, 45, 20, "0000").KeyPress += new KeyPressEventHandler(addrTextBox_KeyPress);
            place(panel1, wordRadioButton, 120, 4, 60, 22, "Word").Checked = true;
            place(panel1, byteRadioButton, 180, 4, 60, 22, "Byte");
            wordRadioButton.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
            byteRadioButton.CheckedChanged += new EventHandler(RadioButton_CheckedChanged);
            place(panel1, readMemoryButton, 250, 3, 60, 23, "Read").Click += new EventHandler(readMemoryButton_Click);
            panel3.Controls.Add(editorTextBox);
            panel3.Controls.Add(memoryTextBox);
            memoryTextBox.ReadOnly = true;
            memoryTextBox.MouseClick += new MouseEventHandler(memoryTextBox_MouseClick);
            editorTextBox.Font = monoFont;
            editorTextBox.Visible = false;
            editorTextBox.KeyPress += new KeyPressEventHandler(editorTextBox_KeyPress);
            //
            // guiForm
            //
            this.ClientSize = new System.Drawing.Size(1150, 760);
            this.Controls.Add(tableLayoutPanel1);
            this.Controls.Add(statusStrip1);
            this.Controls.Add(toolStrip1);
            this.Controls.Add(menuStrip1);
            this.MainMenuStrip = menuStrip1;
            this.FormClosing += new FormClosingEventHandler(guiForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Lays out one user I/O tab: base address, then each register's label, box and offset.
        /// </summary>
        private void userIOTab(TabPage page, Label addrLabel, TextBox addrBox, Label[] regLabels, TextBox[] regBoxes, Label[] offsetLabels)
        {
            place(page, addrLabel, 6, 9, 90, 20, "Base address");
            place(page, addrBox, 100, 6, 40, 20).ReadOnly = true;
            for (int j = 0; j < regBoxes.Length; j++)
            {
                place(page, regLabels[j], 6, 35 + j * 26, 90, 20);
                place(page, regBoxes[j], 100, 32 + j * 26, 35, 20).KeyPress += new KeyPressEventHandler(UserIO_RegTextBox_KeyPress);
                place(page, offsetLabels[j], 145, 35 + j * 26, 40, 20, "+0");
            }
        }

        private static T place<T>(Control parent, T control, int x, int y, int width, int height, string text = null) where T : Control
        {
            control.SetBounds(x, y, width, height);
            if (text != null) control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        private static ToolStripItem item(ToolStripItem item, string text, EventHandler click)
        {
            item.Text = text;
            if (click != null) item.Click += click;
            return item;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The disposing flag is true only when the form is disposed from code, not from the
            // finalizer, so managed components are released only on that path. components can be
            // null when the form holds no components that need disposing, so the null check keeps
            // a plain form from throwing here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call runs last so the form's own window handle and child controls are
            // released after the components that may still refer to them, and it runs whether or
            // not disposing is true.
            base.Dispose(disposing);
        }


    }
}
