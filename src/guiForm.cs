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
