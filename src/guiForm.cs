/*
 * Runs a debugger window for a board reached through a debug monitor on a serial port. It edits a
 * C or assembler source, builds it with external compiler and assembler processes, and downloads
 * the resulting hex words. It then runs, steps, breaks and resets the program while showing
 * registers, memory and memory-mapped I/O device values. Every board access goes through the
 * debmon helpers, which send a command letter, a big-endian address and, for writes, the data.
 * Reads block the UI thread: it sets readByteSet or readWordSet, sends the request and polls until
 * backgroundWorker1, the only code that reads the port, stores the answer and clears the flag.
 * Every other incoming byte reaches the UI thread as program output or, as 0x00 while running, as
 * the stop signal; I/O addresses and user I/O register settings come from xsoc.dat.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;

namespace XSOC_Gui
{
    public partial class guiForm : Form
    {
        #region Form Variables

        /// <summary>
        /// Filled by InitializeComponent with the non-control components such as the timer, the
        /// tool processes and the port, and disposed with them in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set by debmonRead on the UI thread just before a read request is sent, and cleared by
        /// backgroundWorker1_DoWork once the answer is stored; while one is set, incoming bytes are
        /// taken as that answer rather than as terminal output.
        /// </summary>
        bool readWordSet = false;
        bool readByteSet = false;
        /// <summary>
        /// Written only by the worker thread; debmonReadWord and debmonReadByte return these after
        /// their flag has been cleared.
        /// </summary>
        ushort receivedWord = 0;
        byte receivedByte = 0;
        /// <summary>
        /// fileName is the bare name without extension; compile and download build NAME.c, NAME.s,
        /// NAME.lst and NAME.hex from it in the folder of fullFileName.
        /// </summary>
        String fullFileName = "";
        String fileName = "";
        /// <summary>
        /// True for a .s source, which makes compile skip the C compiler and hand the file straight
        /// to the assembler.
        /// </summary>
        bool asmOpened = false;
        /// <summary>
        /// True once the source has a path on disk; it enables Compile and lets Save write without
        /// asking for a name.
        /// </summary>
        bool alreadySaved = false;
        /// <summary>
        /// Set by every TextChanged event, including the one raised when code loads or clears the
        /// text, so setSourceFile and the New handler clear it afterwards.
        /// </summary>
        bool sourceTextChanged = false;
        /// <summary>
        /// Listing line of the breakpoint; -2 means none and is restored after each successful
        /// compile, because the old line numbers no longer fit the new listing.
        /// </summary>
        int breakPointLine = -2;
        bool breakPointSet = false;
        /// <summary>
        /// Filled from the first four hex digits of the breakpoint's listing line, and written to
        /// BP_LOGIC_BASE_ADDR when the program is run.
        /// </summary>
        ushort breakPointAddress = 0;
        int findIndex = 0;
        /// <summary>
        /// Listing line of the program counter after the last stop; -1 when no listing line carries
        /// that address, -2 before the first stop after a compile.
        /// </summary>
        int actualLine = -2;
        /// <summary>
        /// True while the program counter sits on the breakpoint line; Run then steps once before
        /// going, and auto step ends.
        /// </summary>
        bool steppedOnBreakPoint = false;
        bool autoStepRunning = false;
        /// <summary>
        /// True from Run until the board sends the 0x00 stop byte; it decides whether 0x00 means a
        /// stop and whether terminal keys go to the board.
        /// </summary>
        Boolean programRunning = false;
        /// <summary>
        /// Index of the I/O tab last selected; after a settings reload that tab is read again from
        /// the board.
        /// </summary>
        int activeTabIndex = 0;
        /// <summary>
        /// Fixed at start-up, so xsoc.dat is always looked for in the directory the program was
        /// started from.
        /// </summary>
        string homeDirectory = System.IO.Directory.GetCurrentDirectory();
        /// <summary>
        /// Per user I/O group, the byte offsets of registers 2, 3 and 4 from the group's base
        /// address, computed in setIOGroupBoxValues; register 1 sits at the base itself.
        /// </summary>
        int[,] userIOAddressOffsetValues = new int[4, 3];
        /// <summary>
        /// Per user I/O group and register, true for a 16-bit register, read and written as a word
        /// with four hex digits, and false for an 8-bit one.
        /// </summary>
        bool[,] sizeWordArray = new bool[4, 4];
        /// <summary>
        /// Even start address of the memory view; editorTextBox_KeyPress adds memoryIndex to it to
        /// find the edited value.
        /// </summary>
        ushort baseAddr = 0;
        /// <summary>
        /// Character index in memoryTextBox of the first digit of the value being edited, set by
        /// memoryTextBox_MouseClick.
        /// </summary>
        int startPosition = 0;
        /// <summary>
        /// Byte offset of the edited value from baseAddr.
        /// </summary>
        ushort memoryIndex = 0;
        /// <summary>
        /// Makes the constructor's call of setIOGroupBoxValues skip reading the board, so only
        /// later reloads from the settings dialogs query it.
        /// </summary>
        Boolean firstTimeRun = true;
        //Initial values for Register display addresses
        private ushort itcAddr = 0x6000;
        /// <summary>
        /// These defaults, like itcAddr above, are what initXsocDatFile writes when xsoc.dat is
        /// missing; setIOGroupBoxValues then replaces them all with the file's values.
        /// </summary>
        private ushort switchAddr = 0x6020;
        private ushort ledAddr = 0x6030;
        private ushort segmentAddr = 0x6040;
        private ushort sramAddr = 0x6060;
        private ushort userIO1_Addr = 0x6100;
        private ushort userIO2_Addr = 0x6200;
        private ushort userIO3_Addr = 0x6300;
        private ushort userIO4_Addr = 0x6400;
        //Array of Register objects to manipulate registers
        Register[] regs = new Register[15];
        /// <summary>
        /// Last values read from or written to the register save area, index j holding R(j+1);
        /// index 13, R14, is taken as the program counter in showStop.
        /// </summary>
        ushort[] regValues = new ushort[15];
        //Register values
        private ushort ITCAddr
        {
            // Each address property pairs its field with a read-only text box, so setting it also
            // shows the value as four hex digits, 0x6000 as 6000. Code elsewhere reads the field
            // and the property interchangeably; only the setter refreshes the box.
            get { return itcAddr; }
            set
            {
                itcAddr = value;
                ITCAddrTextBox.Text = itcAddr.ToString("X04");
            }
        }
        private ushort SwitchAddr
        {
            get { return switchAddr; }
            set
            {
                switchAddr = value;
                SwitchAddressTextBox.Text = switchAddr.ToString("X04");
            }
        }
        private ushort LEDAddr
        {
            get { return ledAddr; }
            set
            {
                ledAddr = value;
                LEDAddrTextBox.Text = ledAddr.ToString("X04");
            }
        }
        private ushort SegmentAddr
        {
            get { return segmentAddr; }
            set
            {
                segmentAddr = value;
                SegmentAddrTextBox.Text = segmentAddr.ToString("X04");
            }
        }
        private ushort SRAMAddr
        {
            get { return sramAddr; }
            set
            {
                sramAddr = value;
                SRAMAddrTextBox.Text = sramAddr.ToString("X04");
            }
        }
        private ushort UserIO1_Addr
        {
            get { return userIO1_Addr; }
            set
            {
                userIO1_Addr = value;
                UserIO1_AddrTextBox.Text = userIO1_Addr.ToString("X04");
            }
        }
        private ushort UserIO2_Addr
        {
            get { return userIO2_Addr; }
            set
            {
                userIO2_Addr = value;
                UserIO2_AddrTextBox.Text = userIO2_Addr.ToString("X04");
            }
        }
        private ushort UserIO3_Addr
        {
            get { return userIO3_Addr; }
            set
            {
                userIO3_Addr = value;
                UserIO3_AddrTextBox.Text = userIO3_Addr.ToString("X04");
            }
        }
        private ushort UserIO4_Addr
        {
            get { return userIO4_Addr; }
            set
            {
                userIO4_Addr = value;
                UserIO4_AddrTextBox.Text = userIO4_Addr.ToString("X04");
            }
        }
        #endregion
        #region Form Creation and Initialization

        /// <summary>
        /// InitializeComponent must run first because it creates every control and component this
        /// constructor and the field setters touch.
        /// </summary>
        public guiForm()
        {
            InitializeComponent();
            this.Text = PROGRAM_NAME;
            for (int j = 0; j < regs.Length; j++)
                regs[j] = new Register();
           
            // If LCCDIR is not set, the null value concatenates as an empty string, so the tool
            // and library paths begin with a backslash.
            LCCDIR = System.Environment.GetEnvironmentVariable("LCCDIR");
            // The trailing spaces belong to the assembler's argument line: for NAME prog it
            // becomes "-o prog LCCDIR\CRT3.s prog.s LCCDIR\libxr16.s ".
            CRT3 = LCCDIR + "\\CRT3.s ";
            LIBXR16 = LCCDIR + "\\libxr16.s ";

            // Each register object gets its box, in the order R1 to R15, so rTextBox_KeyPress can
            // find the register index from the box that sent the key.
            regs[0].RegTextBox = rTextBox1;
            regs[1].RegTextBox = rTextBox2;
            regs[2].RegTextBox = rTextBox3;
            regs[3].RegTextBox = rTextBox4;
            regs[4].RegTextBox = rTextBox5;
            regs[5].RegTextBox = rTextBox6;
            regs[6].RegTextBox = rTextBox7;
            regs[7].RegTextBox = rTextBox8;
            regs[8].RegTextBox = rTextBox9;
            regs[9].RegTextBox = rTextBox10;
            regs[10].RegTextBox = rTextBox11;
            regs[11].RegTextBox = rTextBox12;
            regs[12].RegTextBox = rTextBox13;
            regs[13].RegTextBox = rTextBox14;
            regs[14].RegTextBox = rTextBox15;

            compilerProcess.StartInfo.FileName = LCCDIR + "\\lcc-xr16.exe";
            assemblerProcess.StartInfo.FileName = LCCDIR + "\\xr16.exe";

            // alreadySaved is still false here, so Compile and Download start disabled.
            allowFunctionsInToolStripForNotSaved();
            // Loads xsoc.dat into the address boxes and user I/O tabs; firstTimeRun keeps it from
            // reading the board before a port is chosen.
            setIOGroupBoxValues();
        }

        /// <summary>
        /// Writes the file layout that setIOGroupBoxValues reads back in the same order: nine
        /// little-endian UInt16 addresses for switches, LEDs, 7-segment, SRAM, ITC and user I/O 1
        /// to 4, then per group a length-prefixed name followed by four register records.
        /// FileMode.CreateNew throws if the file exists, so this runs only when it is absent.
        /// </summary>
        private void initXsocDatFile()
        {
            Boolean Rdonly = true;
            Boolean Wsize = true;
            System.IO.FileStream XSOCData = new System.IO.FileStream(homeDirectory + "\\xsoc.dat", System.IO.FileMode.CreateNew);
            System.IO.BinaryWriter Binarywriter = new BinaryWriter(XSOCData);
            Binarywriter.Write(SwitchAddr);
            Binarywriter.Write(LEDAddr);
            Binarywriter.Write(SegmentAddr);
            Binarywriter.Write(SRAMAddr);
            Binarywriter.Write(ITCAddr);
            Binarywriter.Write(UserIO1_Addr);
            Binarywriter.Write(UserIO2_Addr);
            Binarywriter.Write(UserIO3_Addr);
            Binarywriter.Write(UserIO4_Addr);
            // Each of the four groups is named "UserIO 1" to "UserIO 4", and each register gets
            // the name "Reg1" to "Reg4" and the flags read-only and word-sized.
            for (int tabNr = 1; tabNr < 5; tabNr++){
                Binarywriter.Write("UserIO " + tabNr);
                for (int regNr = 1; regNr < 5; regNr++)
                {
                    Binarywriter.Write("Reg" + regNr);
                    Binarywriter.Write(Rdonly);
                    Binarywriter.Write(Wsize);

                }
            }
            Binarywriter.Close();
            XSOCData.Close();
        }

        /// <summary>
        /// Reads xsoc.dat into the address properties, the user I/O tab names, the register labels,
        /// box widths, lengths and read-only states, and derives the register offsets.
        /// </summary>
        private void setIOGroupBoxValues()
        {
            System.IO.FileStream XSOCData;
            Boolean Rdonly = true;
            Boolean Wsize = true;
            int nextOffset;
            TextBox[,] UserIoTextBoxes = new TextBox[4, 4];
            // Columns 0 to 3 hold the four register name labels of a group; columns 4 to 6 hold
            // the offset labels of registers 2 to 4, so register j's offset label is at j + 3.
            Label[,] UserIoLabels = new Label[4, 7];
            UserIoLabels[0, 0] = UserIO1_Reg1Label;
            UserIoLabels[0, 1] = UserIO1_Reg2Label;
            UserIoLabels[0, 2] = UserIO1_Reg3Label;
            UserIoLabels[0, 3] = UserIO1_Reg4Label;
            UserIoLabels[0, 4] = userIO1_reg2AddrLabel;
            UserIoLabels[0, 5] = userIO1_reg3AddrLabel;
            UserIoLabels[0, 6] = userIO1_reg4AddrLabel;
            UserIoLabels[1, 0] = UserIO2_Reg1Label;
            UserIoLabels[1, 1] = UserIO2_Reg2Label;
            UserIoLabels[1, 2] = UserIO2_Reg3Label;
            UserIoLabels[1, 3] = UserIO2_Reg4Label;
            UserIoLabels[1, 4] = userIO2_reg2AddrLabel;
            UserIoLabels[1, 5] = userIO2_reg3AddrLabel;
            UserIoLabels[1, 6] = userIO2_reg4AddrLabel;
            UserIoLabels[2, 0] = UserIO3_Reg1Label;
            UserIoLabels[2, 1] = UserIO3_Reg2Label;
            UserIoLabels[2, 2] = UserIO3_Reg3Label;
            UserIoLabels[2, 3] = UserIO3_Reg4Label;
            UserIoLabels[2, 4] = userIO3_reg2AddrLabel;
            UserIoLabels[2, 5] = userIO3_reg3AddrLabel;
            UserIoLabels[2, 6] = userIO3_reg4AddrLabel;
            UserIoLabels[3, 0] = UserIO4_Reg1Label;
            UserIoLabels[3, 1] = UserIO4_Reg2Label;
            UserIoLabels[3, 2] = UserIO4_Reg3Label;
            UserIoLabels[3, 3] = UserIO4_Reg4Label;
            UserIoLabels[3, 4] = userIO4_reg2AddrLabel;
            UserIoLabels[3, 5] = userIO4_reg3AddrLabel;
            UserIoLabels[3, 6] = userIO4_reg4AddrLabel;

            UserIoTextBoxes[0, 0] = UserIO1_Reg1TextBox;
            UserIoTextBoxes[0, 1] = UserIO1_Reg2TextBox;
            UserIoTextBoxes[0, 2] = UserIO1_Reg3TextBox;
            UserIoTextBoxes[0, 3] = UserIO1_Reg4TextBox;
            UserIoTextBoxes[1, 0] = UserIO2_Reg1TextBox;
            UserIoTextBoxes[1, 1] = UserIO2_Reg2TextBox;
            UserIoTextBoxes[1, 2] = UserIO2_Reg3TextBox;
            UserIoTextBoxes[1, 3] = UserIO2_Reg4TextBox;
            UserIoTextBoxes[2, 0] = UserIO3_Reg1TextBox;
            UserIoTextBoxes[2, 1] = UserIO3_Reg2TextBox;
            UserIoTextBoxes[2, 2] = UserIO3_Reg3TextBox;
            UserIoTextBoxes[2, 3] = UserIO3_Reg4TextBox;
            UserIoTextBoxes[3, 0] = UserIO4_Reg1TextBox;
            UserIoTextBoxes[3, 1] = UserIO4_Reg2TextBox;
            UserIoTextBoxes[3, 2] = UserIO4_Reg3TextBox;
            UserIoTextBoxes[3, 3] = UserIO4_Reg4TextBox;
            //Open/create xsoc.dat file
            if (File.Exists(homeDirectory + "\\xsoc.dat") != true)
            {
                initXsocDatFile();
                MessageBox.Show("Not able to open xsoc.dat\r\n\r\nLoading default values", "Data File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            XSOCData = new FileStream(homeDirectory + "\\xsoc.dat", FileMode.Open,FileAccess.Read);
            BinaryReader readBinary = new BinaryReader(XSOCData);
            SwitchAddr = readBinary.ReadUInt16();
            LEDAddr = readBinary.ReadUInt16();
            SegmentAddr = readBinary.ReadUInt16();
            SRAMAddr = readBinary.ReadUInt16();
            ITCAddr = readBinary.ReadUInt16();
            UserIO1_Addr = readBinary.ReadUInt16();
            UserIO2_Addr = readBinary.ReadUInt16();
            UserIO3_Addr = readBinary.ReadUInt16();
            UserIO4_Addr = readBinary.ReadUInt16();
            for (int i = 0; i < 4; i++)
            {
                // Offsets pack byte registers one after another but move a word register to the
                // next even offset. For word, byte, word, byte the labels read +2, +4 and +6:
                // after register 2 the next offset is 3, which is odd, so register 3 moves to 4
                // and register 4 follows at 6.
                nextOffset = 0;
                if (i == 0) UserIOTabPage1.Text = readBinary.ReadString();
                else if (i == 1) UserIOTabPage2.Text = readBinary.ReadString();
                else if (i == 2) UserIOTabPage3.Text = readBinary.ReadString();
                else UserIOTabPage4.Text = readBinary.ReadString();
                for (int j = 0; j < 4; j++)
                {
                    UserIoLabels[i, j].Text = readBinary.ReadString();
                    Rdonly = readBinary.ReadBoolean();
                    Wsize = readBinary.ReadBoolean();
                    sizeWordArray[i, j] = Wsize;
                    // Words take four hex digits and bytes two, matching the ushort or byte parse
                    // in UserIO_RegTextBox_KeyPress.
                    UserIoTextBoxes[i, j].MaxLength = Wsize ? 4 : 2;
                    UserIoTextBoxes[i, j].Width = Wsize ? 35 : 22;
                    UserIoTextBoxes[i, j].ReadOnly = Rdonly;
                    // Register 1 is always at +0, so only its size is counted before offsets are
                    // assigned to registers 2 to 4.
                    if (j == 0) nextOffset=(sizeWordArray[i, j] ? 2 : 1);
                    else {
                            if (sizeWordArray[i, j] && (nextOffset % 2 == 1)) nextOffset++;
                            UserIoLabels[i, j + 3].Text = "+" + nextOffset;
                            userIOAddressOffsetValues[i, (j - 1)] = nextOffset;
                            nextOffset += (sizeWordArray[i, j] ? 2 : 1);
                        }
                }
            }
            readBinary.Close();
            XSOCData.Close();
                // Only reloads after the constructor's first call refresh the visible tab from the
                // board, so the new addresses show at once.
                if (!firstTimeRun) updateIOTabValues(activeTabIndex);
                firstTimeRun = false;
        }

        /// <summary>
        /// Each time a tab is selected, its device values are read from the board again.
        /// </summary>
        private void ioDevicesTabControl_Selected(object sender, TabControlEventArgs e)
        {
            updateIOTabValues(e.TabPageIndex);
            activeTabIndex = e.TabPageIndex;
        }

        /// <summary>
        /// The tab index follows the page order of ioDevicesTabControl: 0 switches and LEDs, 1
        /// 7-segment, 2 SRAM, 3 ITC, 4 to 7 user I/O 1 to 4. A closed port stops the reads with
        /// InvalidOperationException and a missing answer with TimeoutException, and the boxes
        /// filled before the failure keep their new values.
        /// </summary>
        private void updateIOTabValues(int tabIndex)
        {
            ushort useOffset;
            try
            {
                switch (tabIndex) {
                    case 0:
                        SwitchDataTextBox.Text = debmonReadByte(SwitchAddr).ToString("X02");
                        LEDDataTextBox.Text = debmonReadByte(LEDAddr).ToString("X02");
                        break;
                    case 1:
                        // The 7-segment device has anode bytes at +0 to +3, the hex data word at
                        // +4 and a mode byte at +6 whose bit 0 selects anode mode.
                        SegmentAnode0TextBox.Text = debmonReadByte(SegmentAddr).ToString("X02");
                        SegmentAnode1TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 1)).ToString("X02");
                        SegmentAnode2TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 2)).ToString("X02");
                        SegmentAnode3TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 3)).ToString("X02");
                        SegmentHexDataTextBox.Text = debmonReadWord((ushort)(SegmentAddr + 4)).ToString("X04");
                        // When this changes Checked, SegmentAnodeCheckBox_CheckedChanged runs and
                        // writes the bit just read back to +6 while swapping which boxes can be
                        // edited.
                        if ((debmonReadByte((ushort)(segmentAddr + 6)) & 0x01) == 0x01)  SegmentAnodeCheckBox.Checked = true;
                        else SegmentAnodeCheckBox.Checked = false;
                        break;
                    case 2:
                        SRAMPageTextBox.Text = debmonReadByte(SRAMAddr).ToString("X02");
                        break;
                    case 3:
                        // The ITC has its jump vector word at +0, the enable byte at +2 and the
                        // status byte at +3.
                        ITCJumpVectorTextBox.Text = debmonReadWord(ITCAddr).ToString("X04");
                        ITCEnableTextBox.Text = debmonReadByte((ushort)(ITCAddr + 2)).ToString("X02");
                        ITCStatusTextBox.Text = debmonReadByte((ushort)(ITCAddr + 3)).ToString("X02");
                        break;
                    case 4:
                          // Register 1 is read at the base address and registers 2 to 4 at base
                          // plus their offsets; each register is read as a word or a byte
                          // according to sizeWordArray.
                          if (sizeWordArray[0, 0]) UserIO1_Reg1TextBox.Text = debmonReadWord(UserIO1_Addr).ToString("X04");
                          else UserIO1_Reg1TextBox.Text = debmonReadByte(UserIO1_Addr).ToString("X02");

                          useOffset=(ushort)(userIO1_Addr + userIOAddressOffsetValues[0,0]);
                          if (sizeWordArray[0, 1]) UserIO1_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                          useOffset = (ushort)(userIO1_Addr + userIOAddressOffsetValues[0, 1]);
                          if (sizeWordArray[0, 2]) UserIO1_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                          useOffset = (ushort)(userIO1_Addr + userIOAddressOffsetValues[0, 2]);
                          if (sizeWordArray[0, 3]) UserIO1_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");
                        break;

                    case 5:
                        if (sizeWordArray[1, 0]) UserIO2_Reg1TextBox.Text = debmonReadWord(UserIO2_Addr).ToString("X04");
                        else UserIO2_Reg1TextBox.Text = debmonReadByte(UserIO2_Addr).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 0]);
                        if (sizeWordArray[1, 1]) UserIO2_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 1]);
                        if (sizeWordArray[1, 2]) UserIO2_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 2]);
                        if (sizeWordArray[1, 3]) UserIO2_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");
                        break;

                    case 6:
                        if (sizeWordArray[2, 0]) UserIO3_Reg1TextBox.Text = debmonReadWord(UserIO3_Addr).ToString("X04");
                        else UserIO3_Reg1TextBox.Text = debmonReadByte(UserIO3_Addr).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 0]);
                        if (sizeWordArray[2, 1]) UserIO3_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 1]);
                        if (sizeWordArray[2, 2]) UserIO3_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 2]);
                        if (sizeWordArray[2, 3]) UserIO3_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        break;
                    case 7:
                        if (sizeWordArray[3, 0]) UserIO4_Reg1TextBox.Text = debmonReadWord(UserIO4_Addr).ToString("X04");
                        else UserIO4_Reg1TextBox.Text = debmonReadByte(UserIO4_Addr).ToString("X02");
                        
                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 0]);
                        if (sizeWordArray[3, 1]) UserIO4_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 1]);
                        if (sizeWordArray[3, 2]) UserIO4_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 2]);
                        if (sizeWordArray[3, 3]) UserIO4_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        break;
                }
            }
            catch (System.InvalidOperationException) { MessageBox.Show("Debug serial port is not open\r\nChoose a port!", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch { MessageBox.Show("Serial Port timed out\r\nCheck Port settings", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        private void SegmentAnodeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Bit 0 of the mode byte at +6 holds the anode mode: checked writes 0x01 and makes
            // only the four anode boxes editable, unchecked writes 0x00 and makes only the hex
            // data box editable.
            ushort addr = (ushort)(segmentAddr + 6);
            if (SegmentAnodeCheckBox.Checked)
            {
                SegmentHexDataTextBox.ReadOnly = true;
                SegmentAnode0TextBox.ReadOnly = false;
                SegmentAnode1TextBox.ReadOnly = false;
                SegmentAnode2TextBox.ReadOnly = false;
                SegmentAnode3TextBox.ReadOnly = false;
                debmonWriteByte(addr, 0x01);
            }
            else
            {
                SegmentHexDataTextBox.ReadOnly = false;
                SegmentAnode0TextBox.ReadOnly = true;
                SegmentAnode1TextBox.ReadOnly = true;
                SegmentAnode2TextBox.ReadOnly = true;
                SegmentAnode3TextBox.ReadOnly = true;
                debmonWriteByte(addr, 0x00);
            }
        }

        private void SegmentAnodeTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            byte segAnodeByteData;
            byte readAnodeByteValue;
            ushort offsetAnodes;
            TextBox temp = (TextBox)sender;
            // The sending box picks the anode byte, from segmentAddr + 0 for anode 0 to + 3 for
            // anode 3.
            if (temp.Equals(SegmentAnode0TextBox)) offsetAnodes = segmentAddr;
            else if (temp.Equals(SegmentAnode1TextBox)) offsetAnodes = (ushort)(segmentAddr + 1);
            else if (temp.Equals(SegmentAnode2TextBox)) offsetAnodes = (ushort)(segmentAddr + 2);
            else offsetAnodes = (ushort)(segmentAddr + 3);
            // On Enter, valid hex is written, then the byte is read back in every case, so the box
            // shows what the board holds. For text such as "1FF", which overflows a byte, or "zz",
            // nothing is written and the box returns to the board's value.
            if (e.KeyChar == '\r')
            {
                if (byte.TryParse(temp.Text, System.Globalization.NumberStyles.HexNumber, null, out segAnodeByteData))
                {
                    debmonWriteByte(offsetAnodes, segAnodeByteData);
                }
                readAnodeByteValue = debmonReadByte(offsetAnodes);
                temp.Text = readAnodeByteValue.ToString("X02");
            }
        }

        private void SegmentHexDataTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            ushort segHexData, readHexData;
            if (e.KeyChar == '\r')
            {
                // A value above FFFF fails to parse and skips the write; the read-back then
                // restores the board's word.
                if (ushort.TryParse(SegmentHexDataTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out segHexData))
                {
                    debmonWriteWord((ushort)(segmentAddr + 4), segHexData);
                }
                readHexData = debmonReadWord((ushort)(segmentAddr + 4));
                SegmentHexDataTextBox.Text = readHexData.ToString("X04");
            }
        }

        private void LEDDataTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            byte ledData, readLED;
            if (e.KeyChar == '\r')
            {
                if (byte.TryParse(LEDDataTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out ledData))
                {
                    debmonWriteByte(LEDAddr, ledData);
                }
                readLED = debmonReadByte(LEDAddr);
                LEDDataTextBox.Text = readLED.ToString("X02");
            }
        }

        private void SRAMPageTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            byte sramData, readSRAM;
            if (e.KeyChar == '\r')
            {
                if (byte.TryParse(SRAMPageTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out sramData))
                {
                    debmonWriteByte(SRAMAddr, sramData);
                }
                readSRAM = debmonReadByte(SRAMAddr);
                SRAMPageTextBox.Text = readSRAM.ToString("X02");
            }
        }

        private void ITCEnableTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            byte itcData, readITC;
            if (e.KeyChar == '\r')
            {
                if (byte.TryParse(ITCEnableTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out itcData))
                {
                    // Bit 0 of the enable byte is kept set: typing 02 writes 0x03, and the
                    // read-back shows 03.
                    itcData |= 1; // Always insert on lsb bit
                    debmonWriteByte((ushort)(ITCAddr + 2), itcData);
                }
                readITC = debmonReadByte((ushort)(ITCAddr + 2));
                ITCEnableTextBox.Text = readITC.ToString("X02");
            }
        }

        private void UserIO_RegTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            ushort writeData,readData;
            byte writeDataByte, readDataByte;
            ushort offset ;
            int indexUserIOGroup;
            bool sizeWord;
            // The group and register are taken from the box's Name, which InitializeComponent sets
            // to the field name. For UserIO3_Reg2TextBox, the group is 2 and the address is
            // userIO3_Addr plus userIOAddressOffsetValues[2, 0], read as a word or a byte
            // according to sizeWordArray[2, 1].
            TextBox tempBox = (TextBox)sender;
            if (tempBox.Name.Contains("UserIO1")) {
                offset = userIO1_Addr;
                indexUserIOGroup=0;
            }
            else if (tempBox.Name.Contains("UserIO2")) {
                offset = userIO2_Addr;
                indexUserIOGroup=1;
            }
            else if (tempBox.Name.Contains("UserIO3")) {
                offset = userIO3_Addr;
                indexUserIOGroup=2;
            }
            else {
                offset = userIO4_Addr;
                indexUserIOGroup=3;
            }
            if (tempBox.Name.Contains("Reg1")) sizeWord = sizeWordArray[indexUserIOGroup,0];
            else if (tempBox.Name.Contains("Reg2"))
            {
                // The compound assignment stays a ushort, so a base near FFFF plus an offset wraps
                // around to the bottom of the address space.
                offset += (ushort)userIOAddressOffsetValues[indexUserIOGroup,0];
                sizeWord = sizeWordArray[indexUserIOGroup,1];
            }
            else if (tempBox.Name.Contains("Reg3"))
            {
                offset += (ushort)userIOAddressOffsetValues[indexUserIOGroup,1];
                sizeWord = sizeWordArray[indexUserIOGroup,2];
            } 
                else
                {
                    offset += (ushort)userIOAddressOffsetValues[indexUserIOGroup,2];
                    sizeWord = sizeWordArray[indexUserIOGroup,3];
                }
            if (e.KeyChar == '\r')
            {
                // Word registers accept four hex digits and byte registers two; text that does not
                // fit is not written, and the read-back shows the register's current value.
                if (sizeWord) {
                    if (ushort.TryParse(tempBox.Text, System.Globalization.NumberStyles.HexNumber, null, out writeData))
                    {
                        debmonWriteWord(offset, writeData);
                    }
                    readData = debmonReadWord(offset);
                    tempBox.Text = readData.ToString("X04");
                }
                else
                {
                    if (byte.TryParse(tempBox.Text, System.Globalization.NumberStyles.HexNumber, null, out writeDataByte))
                    {
                        debmonWriteByte(offset, writeDataByte);
                    }
                    readDataByte = debmonReadByte(offset);
                    tempBox.Text = readDataByte.ToString("X02");
                }
                
            }
        }

        private void lstRichTextBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking a listing line sets a breakpoint there, moves an existing one there,
            // or clears it when the same line is clicked again; only one breakpoint exists.
            int index = lstRichTextBox.GetCharIndexFromPosition(e.Location);
            int line = lstRichTextBox.GetLineFromCharIndex(index);
            int lineStart, lineLength;

            lstRichTextBox.Enabled = false;
            // The old breakpoint line's colours are put back first: default colours, or yellow
            // when the program counter is on it, in which case it is no longer counted as a stop
            // on a breakpoint.
            if (breakPointSet)
            {

                lineStart = lstRichTextBox.GetFirstCharIndexFromLine(breakPointLine);
                // lineLength is really the index of the line's newline, or the text length on the
                // last line, so the selection length is that index minus lineStart.
                lineLength = lstRichTextBox.Text.IndexOf("\n", lineStart);
                if (lineLength < 0) lineLength = lstRichTextBox.Text.Length;
                lstRichTextBox.Select(lineStart, lineLength - lineStart);
                if (breakPointLine != actualLine)
                {
                    lstRichTextBox.SelectionBackColor = lstRichTextBox.BackColor;
                    lstRichTextBox.SelectionColor = lstRichTextBox.ForeColor;
                }
                else
                {
                    lstRichTextBox.SelectionBackColor = Color.Yellow;
                    lstRichTextBox.SelectionColor = lstRichTextBox.ForeColor;
                    steppedOnBreakPoint = false;
                }
            }

            lineStart = lstRichTextBox.GetFirstCharIndexFromLine(line);
            lineLength = lstRichTextBox.Text.IndexOf("\n", lineStart);
            if (lineLength < 0) lineLength = lstRichTextBox.Text.Length;
            lstRichTextBox.Select(lineStart, lineLength - lineStart);

            // A usable line is longer than five characters and starts with four hex digits, its
            // address, e.g. "0012 ..." gives 0x0012. TryParse writes breakPointAddress even when
            // it fails, but then breakPointSet is cleared.
            if( (lstRichTextBox.SelectedText.Length > 5) &&
                ushort.TryParse(lstRichTextBox.SelectedText.Substring(0, 4),System.Globalization.NumberStyles.HexNumber, null, out breakPointAddress))
            {
                // A different line, or no breakpoint yet, sets the breakpoint, shown white on dark
                // red, or white on dark orange when the program counter is already there. Clicking
                // the breakpoint's own line again clears it.
                if (line != breakPointLine || !breakPointSet)
                {
                    breakPointSet = true;
                    breakPointLine = line;
                    lstRichTextBox.SelectionColor = Color.White;
                    if (breakPointLine != actualLine)
                    {
                        lstRichTextBox.SelectionBackColor = Color.DarkRed;
                    }
                    else
                    {
                        lstRichTextBox.SelectionBackColor = Color.DarkOrange;
                        steppedOnBreakPoint = true;
                    }
                }
                else
                    breakPointSet = false;

            }
            else
            {
                // On an unusable line any old breakpoint is already uncoloured, so clearing the
                // flag leaves no breakpoint at all.
                breakPointSet = false;
                lstRichTextBox.Enabled = true;
                MessageBox.Show("Unable to set breakpoint", "Set Breakpoint Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            lstRichTextBox.DeselectAll();
            lstRichTextBox.Enabled = true;
            lstRichTextBox.Focus();
        }

        private void readMemoryButton_Click(object sender, EventArgs e)
        {
            ushort addr;
            bool oddStartAddr = false;
            int j, i, columnSpacing;
            string linebuf;
            string buf = string.Empty;

            // An odd address is rounded down to the even word boundary, so 0013 views from 0012,
            // and a note is added to the status line.
            if (ushort.TryParse(addrTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out addr))
            {
                if (addr % 2 == 1)
                {
                    oddStartAddr = true;
                    addr--;
                }
                baseAddr = addr;
                if (oddStartAddr)
                    processToolStripStatusLabel.Text += "  (Cannot set odd memory address)";

                // Words are shown as four digits and a space, five characters, and bytes as two
                // and a space, three; the hidden editor box is sized to cover one value.
                if (wordRadioButton.Checked)
                {
                    columnSpacing = 5;
                    editorTextBox.MaxLength = 4;
                    editorTextBox.Size = new Size(40, 20);
                    editorTextBox.Visible = false;
                }
                else
                {
                    columnSpacing = 3;
                    editorTextBox.Visible = false;
                    editorTextBox.MaxLength = 2;
                    editorTextBox.Size = new Size(25, 20);
                }

                // The current text is first re-spaced into the chosen column width.
                // "0010:00112233" becomes "0010: 0011 2233" in word mode and "0010: 00 11 22 33"
                // in byte mode. readMemoryValues replaces it when all its reads succeed; otherwise
                // the re-spaced text stays.
                for (j = 0; j < memoryTextBox.Lines.Length; j++)
                {
                    //Put the line in temporary buffer
                    linebuf = memoryTextBox.Lines[j];
                    //Clean up remove all spaces
                    linebuf = linebuf.Replace(" ", "");
                    //Insert spaces to form columns
                    for (i = 5; i < linebuf.Length; i += columnSpacing)
                    {
                        linebuf = linebuf.Insert(i, " ");
                    }
                    buf += linebuf;
                    if (j < memoryTextBox.Lines.Length - 1) buf += "\r\n";
                }
                memoryTextBox.Text = buf;
                memoryTextBox.Refresh();
                readMemoryValues();
            }
            else
            {
                MessageBox.Show("Wrong address!", "MemoryBox Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void addrTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter in the address box does the same as the Read button.
                readMemoryButton_Click(sender, EventArgs.Empty);
            }
        }

        private void editorTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            ushort newWordData, readData;
            byte readDataByte, newByteData;
            // The address is the view's base plus the offset memoryTextBox_MouseClick stored for
            // the clicked value.
            ushort address = (ushort)(baseAddr + memoryIndex);
            if (e.KeyChar == '\r')
            {
                try
                {
                    // The value is written and read back, and the read-back digits replace the old
                    // ones at startPosition, four characters for a word and two for a byte.
                    // Unparseable text writes nothing, and in every case the editor box is hidden
                    // again.
                    if (wordRadioButton.Checked)
                    {
                        if (ushort.TryParse(editorTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out newWordData))
                        {
                            debmonWriteWord(address, newWordData);
                            readData = debmonReadWord(address);
                            memoryTextBox.Text = memoryTextBox.Text.Remove(startPosition, 4);
                            memoryTextBox.Text = memoryTextBox.Text.Insert(startPosition, readData.ToString("X04"));
                        }
                    }
                    else
                    {
                        if (byte.TryParse(editorTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out newByteData))
                        {
                            debmonWriteByte(address, newByteData);
                            readDataByte = debmonReadByte(address);
                            memoryTextBox.Text = memoryTextBox.Text.Remove(startPosition, 2);
                            memoryTextBox.Text = memoryTextBox.Text.Insert(startPosition, readDataByte.ToString("X02"));
                        }
                    }
                }
                catch (System.InvalidOperationException) { MessageBox.Show("Debug serial port is not open\r\nChoose a port!  memtextbox", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                catch { MessageBox.Show("Serial Port timed out\r\nCheck Port settings", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                finally {
                    editorTextBox.Visible = false;
                    memoryTextBox.Focus();
                    memoryTextBox.DeselectAll();
                }
            }
        }
        #endregion

        #region Debug Monitor

        /// <summary>
        /// The board's debug monitor is reached through serialPort1. A closed port throws
        /// InvalidOperationException, an answer that does not come within ReadTimeout throws
        /// TimeoutException.
        /// </summary>
        private byte debmonReadByte(ushort addr)
        {
            // Sends 'b' and the address high byte first, e.g. 0x6020 as 'b', 0x60, 0x20; the
            // answer byte is stored by the worker.
            debmonRead(ref readByteSet, 'b', addr);
            return receivedByte;
        }

        private ushort debmonReadWord(ushort addr)
        {
            // Sends 'w' and the address; the worker waits for both answer bytes and takes the
            // first as the high byte.
            debmonRead(ref readWordSet, 'w', addr);
            return receivedWord;
        }

        private void debmonWriteByte(ushort addr, byte data)
        {
            // Writes send no answer, so nothing waits here; the command is 'B', address high,
            // address low, data.
            serialPort1.Write(new byte[] { (byte)'B', (byte)(addr >> 8), (byte)addr, data }, 0, 4);
        }

        private void debmonWriteWord(ushort addr, ushort data)
        {
            // Address and data both go high byte first: writing 0x1234 to 0x0072 sends 'W', 0x00,
            // 0x72, 0x12, 0x34.
            serialPort1.Write(new byte[] { (byte)'W', (byte)(addr >> 8), (byte)addr, (byte)(data >> 8), (byte)data }, 0, 5);
        }

        /// <summary>
        /// Sets the read flag, sends the command and waits until backgroundWorker1 has stored the
        /// answer and cleared the flag.
        /// </summary>
        private void debmonRead(ref bool readSet, char command, ushort addr)
        {
            Stopwatch waited = Stopwatch.StartNew();
            // The flag must be set before the request goes out so the worker takes the answer as
            // the reply and not as terminal output. On a closed port it stays false, and Write
            // then throws InvalidOperationException.
            readSet = serialPort1.IsOpen;
            serialPort1.Write(new byte[] { (byte)command, (byte)(addr >> 8), (byte)addr }, 0, 3);
            // Polls every millisecond up to ReadTimeout, 1000 ms as set in InitializeComponent; on
            // time-out the flag is cleared so late bytes go to the terminal, and TimeoutException
            // is thrown.
            while (readSet)
            {
                if (waited.ElapsedMilliseconds > serialPort1.ReadTimeout)
                {
                    readSet = false;
                    throw new TimeoutException();
                }
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Runs a board action, turning a closed port or a time-out into the usual messages.
        /// Returns false when the action failed.
        /// </summary>
        private bool debmonTry(Action action)
        {
            // Many actions are lambdas doing several transfers; a failure stops them part way, so
            // the transfers before it have already reached the board.
            try
            {
                action();
                return true;
            }
            catch (System.InvalidOperationException) { MessageBox.Show("Debug serial port is not open\r\nChoose a port!", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch { MessageBox.Show("Serial Port timed out\r\nCheck Port settings", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return false;
        }

        /// <summary>
        /// The port's reader while it is open: answers to a read go to receivedByte or receivedWord,
        /// every other byte is reported to the UI thread.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!backgroundWorker1.CancellationPending)
            {
                // A word answer is only taken when both bytes are buffered, so the two ReadByte
                // calls do not block; readWordSet is checked before readByteSet.
                if (!serialPort1.IsOpen || serialPort1.BytesToRead < (readWordSet ? 2 : 1))
                    System.Threading.Thread.Sleep(1);
                else if (readWordSet)
                {
                    receivedWord = (ushort)(serialPort1.ReadByte() << 8 | serialPort1.ReadByte());
                    readWordSet = false;
                }
                else if (readByteSet)
                {
                    receivedByte = (byte)serialPort1.ReadByte();
                    readByteSet = false;
                }
                else backgroundWorker1.ReportProgress(0, (byte)serialPort1.ReadByte());
            }
        }

        /// <summary>
        /// 0x00 while the program runs means the board has stopped; anything else is program output.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            byte received = (byte)e.UserState;
            // Outside a run, 0x00 is appended like any other byte; any other byte is shown as its
            // character, 0x41 as "A".
            if (programRunning && received == 0)
            {
                setProgramRunning(false);
                // The stop reads the registers and marks the program counter's listing line.
                debmonTry(showStop);
            }
            else terminalTextBox.AppendText(((char)received).ToString());
        }

        private void portsToolStripComboBox_DropDown(object sender, EventArgs e)
        {
            // The list is refreshed on every opening, so ports plugged in later show up.
            portsToolStripComboBox.Items.Clear();
            portsToolStripComboBox.Items.AddRange(SerialPort.GetPortNames());
        }

        private void portsToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The old port is closed before the new name is set. The worker is started only
                // once and keeps polling IsOpen across port changes. A failing Open, e.g. a port
                // in use, leaves the port closed and shows the exception message.
                serialPort1.Close();
                serialPort1.PortName = portsToolStripComboBox.Text;
                serialPort1.Open();
                if (!backgroundWorker1.IsBusy) backgroundWorker1.RunWorkerAsync();
                processToolStripStatusLabel.Text = serialPort1.PortName + " open";
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Fills memoryTextBox with 16 lines of 16 bytes from baseAddr, as words or bytes.
        /// </summary>
        private void readMemoryValues()
        {
            string buf = string.Empty;
            // The view covers 256 bytes as 16 lines of 16 bytes, each a separate request: 8 word
            // reads or 16 byte reads per line. A line looks like "0010: 0011 2233 ..." and the
            // lines are joined with "\n".
            int step = wordRadioButton.Checked ? 2 : 1;
            if (debmonTry(() =>
            {
                for (int line = 0; line < 16; line++)
                {
                    // The ushort cast wraps, so a base of FFF0 shows its second line at 0000.
                    ushort addr = (ushort)(baseAddr + line * 16);
                    buf += addr.ToString("X04") + ":";
                    for (int i = 0; i < 16; i += step)
                        buf += " " + (step == 2 ? debmonReadWord((ushort)(addr + i)).ToString("X04") : debmonReadByte((ushort)(addr + i)).ToString("X02"));
                    if (line < 15) buf += "\n";
                }
            }))
                memoryTextBox.Text = buf;
        }

        /// <summary>
        /// Shows editorTextBox over the clicked value, with memoryIndex and startPosition set for
        /// editorTextBox_KeyPress.
        /// </summary>
        private void memoryTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Each line starts with "AAAA: ", so values begin at column 6 and each takes width
            // characters, 5 for words and 3 for bytes.
            int width = wordRadioButton.Checked ? 5 : 3;
            int index = memoryTextBox.GetCharIndexFromPosition(e.Location);
            int line = memoryTextBox.GetLineFromCharIndex(index);
            int lineStart = memoryTextBox.GetFirstCharIndexFromLine(line);
            // Integer division truncates toward zero, so clicks left of column 6 would also give
            // column 0; the check below rejects them.
            int column = (index - lineStart - 6) / width;
            // Clicks before the values, past the text's end or past the last column are ignored,
            // with 8 word columns or 16 byte columns per line.
            if (index - lineStart < 6 || lineStart + 6 + column * width + width - 1 > memoryTextBox.Text.Length || column >= 16 / (width / 2)) return;
            memoryIndex = (ushort)(line * 16 + column * (width / 2));
            startPosition = lineStart + 6 + column * width;
            editorTextBox.Text = memoryTextBox.Text.Substring(startPosition, width - 1);
            editorTextBox.Location = memoryTextBox.GetPositionFromCharIndex(startPosition);
            editorTextBox.Visible = true;
            editorTextBox.BringToFront();
            editorTextBox.Focus();
            editorTextBox.SelectAll();
        }

        #endregion

        #region Source Files

        /// <summary>
        /// Compile and Download need a saved source; a save or open enables Compile, a successful
        /// compile Download.
        /// </summary>
        private void allowFunctionsInToolStripForNotSaved()
        {
            // Download is always disabled here and enabled again only by a successful compile, so
            // a new or reloaded source must be compiled before it can be downloaded.
            compileToolStripMenuItem.Enabled = compileToolStripButton.Enabled = alreadySaved;
            downloadToolStripMenuItem.Enabled = downloadToolStripButton.Enabled = false;
        }

        /// <summary>
        /// Asks to save a changed source. Returns false when the user cancels or the save did not
        /// happen.
        /// </summary>
        private bool askSaveChanges()
        {
            // On Yes, Save may open the Save As dialog; cancelling it leaves sourceTextChanged
            // set, so false is returned and the caller stops. No discards the changes, and Cancel
            // or closing the box returns false.
            if (!sourceTextChanged) return true;
            switch (MessageBox.Show("The source has changed.\r\n\r\nSave it first?", PROGRAM_NAME, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    saveToolStripMenuItem_Click(this, EventArgs.Empty);
                    return !sourceTextChanged;
                case DialogResult.No:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Makes the given path the source's file: names, title and the functions that need it.
        /// </summary>
        private void setSourceFile(string path)
        {
            fullFileName = path;
            fileName = Path.GetFileNameWithoutExtension(path);
            // The extension check ignores case, so .S also counts as assembler.
            asmOpened = Path.GetExtension(path).ToLower() == ".s";
            alreadySaved = true;
            // Cleared here, after any text load, because setting the text has already raised
            // TextChanged.
            sourceTextChanged = false;
            this.Text = PROGRAM_NAME + " - " + Path.GetFileName(path);
            allowFunctionsInToolStripForNotSaved();
        }

        private void openSourceFile(string path)
        {
            // The text must be set before setSourceFile, whose clearing of sourceTextChanged
            // undoes the flag this assignment sets.
            sourceRichTextBox.Text = File.ReadAllText(path);
            setSourceFile(path);
        }

        private void saveSourceFile(string path)
        {
            File.WriteAllText(path, sourceRichTextBox.Text);
            setSourceFile(path);
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!askSaveChanges()) return;
            // Clear raises TextChanged, so the flags are reset after it.
            sourceRichTextBox.Clear();
            fullFileName = fileName = "";
            alreadySaved = sourceTextChanged = false;
            this.Text = PROGRAM_NAME;
            allowFunctionsInToolStripForNotSaved();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (askSaveChanges() && openFileDialog1.ShowDialog() == DialogResult.OK)
                openSourceFile(openFileDialog1.FileName);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A source that was never saved goes to Save As, which asks for a path.
            if (alreadySaved) saveSourceFile(fullFileName);
            else saveAsToolStripMenuItem_Click(sender, e);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog changes nothing, so sourceTextChanged stays set for
            // askSaveChanges.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                saveSourceFile(saveFileDialog1.FileName);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops the port and its reader before the form is disposed.
        /// </summary>
        private void guiForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Declining to save or cancelling keeps the window open.
            if (!askSaveChanges())
            {
                e.Cancel = true;
                return;
            }
            // CancelAsync only asks the worker to stop; its loop sees CancellationPending on its
            // next pass.
            backgroundWorker1.CancelAsync();
            serialPort1.Close();
        }

        private void sourceRichTextBox_TextChanged(object sender, EventArgs e)
        {
            sourceTextChanged = true;
        }

        private void sourceRichTextBox_SelectionChanged(object sender, EventArgs e)
        {
            int line = sourceRichTextBox.GetLineFromCharIndex(sourceRichTextBox.SelectionStart);
            LineNumToolStripLabel.Text = (line + 1).ToString();
            ColumnNumToolStripLabel.Text = (sourceRichTextBox.SelectionStart - sourceRichTextBox.GetFirstCharIndexFromLine(line) + 1).ToString();
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.Undo(); }
        private void redoToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.Redo(); }
        private void cutToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.Cut(); }
        private void copyToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.Copy(); }
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.Paste(); }
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e) { sourceRichTextBox.SelectAll(); }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(PROGRAM_NAME, "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Build

        /// <summary>
        /// Compiles a .c source to NAME.s, assembles it with the start-up and library sources to
        /// NAME.lst and NAME.hex, and shows the listing.
        /// </summary>
        private void compileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A changed source is saved first, so the tools always read what is on screen.
            if (sourceTextChanged) saveToolStripMenuItem_Click(sender, e);
            string dir = Path.GetDirectoryName(fullFileName);
            // The tools run in the source's folder with bare file names. A .c source is compiled
            // with -S and the assembler then reads NAME.s, while a .s source skips the compiler
            // because asmOpened short-circuits it. The assembler gets CRT3.s before NAME.s and
            // libxr16.s after it.
            if ((asmOpened || runTool(compilerProcess, "-S " + fileName + ".c", dir)) &&
                runTool(assemblerProcess, "-o " + fileName + " " + CRT3 + fileName + ".s " + LIBXR16, dir))
            {
                lstRichTextBox.Text = File.ReadAllText(Path.Combine(dir, fileName + ".lst"));
                projectSourcesTabControl.SelectedTab = LSTTabPage;
                // A new listing makes old line numbers meaningless, so the breakpoint and the
                // program counter line are cleared.
                breakPointSet = steppedOnBreakPoint = false;
                breakPointLine = actualLine = -2;
                processToolStripStatusLabel.Text = "Compile succeeded";
                downloadToolStripMenuItem.Enabled = downloadToolStripButton.Enabled = true;
            }
            else processToolStripStatusLabel.Text = "Compile failed";
        }

        /// <summary>
        /// Runs one tool of the tool chain in dir; a non-zero exit shows the tool's error text.
        /// </summary>
        private bool runTool(Process tool, string arguments, string dir)
        {
            // Both output streams are redirected in InitializeComponent; standard output is read
            // to its end before standard error. Exit code 0 means success, otherwise the error
            // text, then the output, is shown.
            tool.StartInfo.Arguments = arguments;
            tool.StartInfo.WorkingDirectory = dir;
            tool.Start();
            string output = tool.StandardOutput.ReadToEnd();
            string errors = tool.StandardError.ReadToEnd();
            tool.WaitForExit();
            if (tool.ExitCode == 0) return true;
            MessageBox.Show(errors + output, "Compile Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Writes NAME.hex to the board from address 0, one word a line, then resets the program.
        /// </summary>
        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] words = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(fullFileName), fileName + ".hex"));
            processToolStripStatusLabel.Text = "Downloading " + fileName + ".hex";
            processToolStripProgressBar.Maximum = words.Length;
            if (debmonTry(() =>
            {
                for (int i = 0; i < words.Length; i++)
                {
                    // A line that is not hex makes ushort.Parse throw; debmonTry's catch-all
                    // reports it with its time-out message, and the words before it stay written.
                    debmonWriteWord((ushort)(2 * i), ushort.Parse(words[i], NumberStyles.HexNumber));
                    processToolStripProgressBar.Value = i + 1;
                }
                // The reset after the last word reads the registers and marks the start line in
                // the listing.
                resetProgram();
            }))
                processToolStripStatusLabel.Text = "Downloaded " + words.Length + " words";
        }

        #endregion

        #region Debug

        /// <summary>
        /// Shows a stop: reads r1 to r15 from SAVE_REG_ADDR and colours the listing line of the
        /// program counter (r14), giving the line it left its old colours back.
        /// </summary>
        private void showStop()
        {
            // R1 to R15 sit in consecutive words from SAVE_REG_ADDR: R1 at 0x0072, R14 at 0x008C,
            // R15 at 0x008E.
            for (int j = 0; j < regs.Length; j++)
            {
                regValues[j] = debmonReadWord((ushort)(SAVE_REG_ADDR + 2 * j));
                regs[j].RegValue = regValues[j];
            }
            string pc = regValues[13].ToString("X04");
            lstRichTextBox.Enabled = false;
            // The line left behind gets back white on dark red if it is the breakpoint, otherwise
            // the default colours.
            if (actualLine >= 0)
            {
                if (breakPointSet && actualLine == breakPointLine) colourLstLine(actualLine, Color.DarkRed, Color.White);
                else colourLstLine(actualLine, lstRichTextBox.BackColor, lstRichTextBox.ForeColor);
            }
            // The program counter line is the first listing line starting with the four hex digits
            // and a space, "0012 " for 0x0012. If there is none, actualLine becomes -1 and nothing
            // is marked.
            actualLine = Array.FindIndex(lstRichTextBox.Lines, l => l.StartsWith(pc + " "));
            steppedOnBreakPoint = breakPointSet && actualLine == breakPointLine;
            if (actualLine >= 0)
            {
                findIndex = lstRichTextBox.GetFirstCharIndexFromLine(actualLine);
                // The current line is yellow, or white on dark orange when it is the breakpoint
                // line.
                colourLstLine(actualLine, steppedOnBreakPoint ? Color.DarkOrange : Color.Yellow, steppedOnBreakPoint ? Color.White : lstRichTextBox.ForeColor);
                lstRichTextBox.Select(findIndex, 0);
                lstRichTextBox.ScrollToCaret();
            }
            lstRichTextBox.Enabled = true;
            processToolStripStatusLabel.Text = "Stopped at " + pc;
        }

        private void colourLstLine(int line, Color back, Color fore)
        {
            // Unlike the double-click handler, this takes the line's length from Lines, so the
            // line break itself is not coloured.
            lstRichTextBox.Select(lstRichTextBox.GetFirstCharIndexFromLine(line), lstRichTextBox.Lines[line].Length);
            lstRichTextBox.SelectionBackColor = back;
            lstRichTextBox.SelectionColor = fore;
            lstRichTextBox.DeselectAll();
        }

        /// <summary>
        /// While the program runs, the groups that talk to the board are disabled.
        /// </summary>
        private void setProgramRunning(bool running)
        {
            programRunning = running;
            // While the board runs, its bytes are program output or the stop byte, so the groups
            // whose handlers read or write the board are disabled until the stop.
            registersGroupBox.Enabled = ioDevicesGroupBox.Enabled = memoryGroupBox.Enabled = !running;
            if (running) processToolStripStatusLabel.Text = "Program running";
        }

        private void stepProgram()
        {
            // The register reads in showStop are sent after the step command, so they see the
            // state after the step.
            serialPort1.Write("s");
            showStop();
        }

        private void resetProgram()
        {
            serialPort1.Write("r");
            showStop();
        }

        private void stepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Step and Reset are ignored while the program runs.
            if (!programRunning) debmonTry(stepProgram);
        }

        private void resetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!programRunning) debmonTry(resetProgram);
        }

        /// <summary>
        /// Arms the breakpoint (0xFFFF for none), steps off the breakpoint line first and lets the
        /// program go.
        /// </summary>
        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!programRunning) debmonTry(() =>
            {
                // The breakpoint word at BP_LOGIC_BASE_ADDR gets the breakpoint's address, or
                // 0xFFFF when none is set.
                debmonWriteWord(BP_LOGIC_BASE_ADDR, breakPointSet ? breakPointAddress : (ushort)0xFFFF);
                // When stopped on the breakpoint's own address, one step moves off it before 'g'
                // is sent.
                if (steppedOnBreakPoint) serialPort1.Write("s");
                setProgramRunning(true);
                serialPort1.Write("g");
            });
        }

        private void breakToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The single 0x03 byte is only sent while running; the board's reply 0x00 is handled
            // in backgroundWorker1_ProgressChanged.
            if (programRunning) debmonTry(() => serialPort1.Write(new byte[] { 0x03 }, 0, 1));
        }

        private void autoStepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Works as a toggle: clicking while auto-stepping stops it, and it only starts while
            // the program is not running.
            autoStepRunning = !autoStepRunning && !programRunning;
            autoStepTimer.Enabled = autoStepRunning;
        }

        /// <summary>
        /// Each tick steps once; auto step ends on the breakpoint line or when the board fails.
        /// </summary>
        private void autoStepTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped during the step and restarted only if auto step is still on,
            // the step succeeded and it did not land on the breakpoint line. The interval is 500
            // ms as set in InitializeComponent.
            autoStepTimer.Stop();
            autoStepRunning = autoStepRunning && debmonTry(stepProgram) && !steppedOnBreakPoint;
            autoStepTimer.Enabled = autoStepRunning;
        }

        private void radixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Every register gets the clicked item's text as its radix, so all fifteen change
            // together.
            foreach (Register reg in regs)
                reg.RegRadix = ((ToolStripItem)sender).Text;
        }

        /// <summary>
        /// Enter writes the register's value to its word at SAVE_REG_ADDR.
        /// </summary>
        private void rTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != '\r') return;
            // j is found from the sending box, so R3's box gives j = 2 and the word at 0x0076.
            int j = Array.FindIndex(regs, r => r.RegTextBox == sender);
            // When the text does not parse, the status line says so, and whatever RegValue then
            // holds is still written.
            if (!regs[j].TryParseRegTextBox())
                processToolStripStatusLabel.Text = "R" + (j + 1) + ": not a number, " + regs[j].RegTextBox.Text + " written";
            regValues[j] = regs[j].RegValue;
            debmonTry(() => debmonWriteWord((ushort)(SAVE_REG_ADDR + 2 * j), regValues[j]));
        }

        /// <summary>
        /// While the program runs, typed keys go to the board; what it sends back is shown.
        /// </summary>
        private void terminalTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key handled keeps it out of the box, which only shows what the board
            // sends.
            e.Handled = true;
            if (programRunning) debmonTry(() => serialPort1.Write(e.KeyChar.ToString()));
        }

        #endregion

        #region Settings

        private void iOAddressesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each dialog is created once with the path of xsoc.dat and reused; OK reloads the
            // file, and because firstTimeRun is now false the visible I/O tab is read again with
            // the new settings.
            if (ioAddrForm == null) ioAddrForm = new IOAddressesForm(homeDirectory + "\\xsoc.dat");
            if (ioAddrForm.ShowDialog(this) == DialogResult.OK) setIOGroupBoxValues();
        }

        private void userIONamesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (userIONamesForm == null) userIONamesForm = new UserIONamesForm(homeDirectory + "\\xsoc.dat");
            if (userIONamesForm.ShowDialog(this) == DialogResult.OK) setIOGroupBoxValues();
        }

        #endregion
    }
}
