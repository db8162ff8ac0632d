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

        private System.ComponentModel.IContainer components = null;
        bool readWordSet = false;
        bool readByteSet = false;
        ushort receivedWord = 0;
        byte receivedByte = 0;
        String fullFileName = "";
        String fileName = "";
        bool asmOpened = false;
        bool alreadySaved = false;
        bool sourceTextChanged = false;
        int breakPointLine = -2;
        bool breakPointSet = false;
        ushort breakPointAddress = 0;
        int findIndex = 0;
        int actualLine = -2;
        bool steppedOnBreakPoint = false;
        bool autoStepRunning = false;
        Boolean programRunning = false;
        int activeTabIndex = 0;
        string homeDirectory = System.IO.Directory.GetCurrentDirectory();
        int[,] userIOAddressOffsetValues = new int[4, 3];
        bool[,] sizeWordArray = new bool[4, 4];
        ushort baseAddr = 0;
        int startPosition = 0;
        ushort memoryIndex = 0;
        Boolean firstTimeRun = true;
        //Initial values for Register display addresses
        private ushort itcAddr = 0x6000;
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
        ushort[] regValues = new ushort[15];
        //Register values
        private ushort ITCAddr
        {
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
        /// Builds the form, wires the fifteen register text boxes, sets the tool paths from LCCDIR
        /// and loads the I/O layout from xsoc.dat.
        /// </summary>
        public guiForm()
        {
            InitializeComponent();
            this.Text = PROGRAM_NAME;
            for (int j = 0; j < regs.Length; j++)
                regs[j] = new Register();
           
            // If LCCDIR is not set this is null and the tool paths below start with a bare
            // backslash.
            LCCDIR = System.Environment.GetEnvironmentVariable("LCCDIR");
            CRT3 = LCCDIR + "\\CRT3.s ";
            LIBXR16 = LCCDIR + "\\libxr16.s ";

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

            allowFunctionsInToolStripForNotSaved();
            setIOGroupBoxValues();
        }

        /// <summary>
        /// Writes a default xsoc.dat and throws if one already exists, because of
        /// FileMode.CreateNew.
        /// </summary>
        private void initXsocDatFile()
        {
            Boolean ShowLEDSegmentsOrSW = true;
            Boolean ShowUserIOGrounpBox = true;
            System.IO.FileStream XSOCData = new System.IO.FileStream(homeDirectory + "\\xsoc.dat", System.IO.FileMode.CreateNew);
            System.IO.BinaryWriter Binarywriter = new BinaryWriter(XSOCData);
            // The field order here must match the read order in setIOGroupBoxValues, or every
            // later value is read shifted.
            Binarywriter.Write(SwitchAddr);
            Binarywriter.Write(LEDAddr);
            Binarywriter.Write(SegmentAddr);
            Binarywriter.Write(SRAMAddr);
            Binarywriter.Write(ITCAddr);
            Binarywriter.Write(UserIO1_Addr);
            Binarywriter.Write(UserIO2_Addr);
            Binarywriter.Write(UserIO3_Addr);
            Binarywriter.Write(UserIO4_Addr);
            // Each of the four groups holds a tab name, then four entries of register label,
            // read-only flag and word-size flag, all defaulting to true.
            for (int tabNr = 1; tabNr < 5; tabNr++){
                Binarywriter.Write("UserIO " + tabNr);
                for (int regNr = 1; regNr < 5; regNr++)
                {
                    Binarywriter.Write("Reg" + regNr);
                    Binarywriter.Write(ShowLEDSegmentsOrSW);
                    Binarywriter.Write(ShowUserIOGrounpBox);

                }
            }
            Binarywriter.Close();
            XSOCData.Close();
        }

        /// <summary>
        /// Reads xsoc.dat into the address fields, tab names and user I/O register layout, creating
        /// defaults first when the file is missing.
        /// </summary>
        private void setIOGroupBoxValues()
        {
            System.IO.FileStream XSOCData;
            Boolean Rdonly = true;
            Boolean Wsize = true;
            int nextOffset;
            TextBox[,] LabelRegisters = new TextBox[4, 4];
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

            LabelRegisters[0, 0] = UserIO1_Reg1TextBox;
            LabelRegisters[0, 1] = UserIO1_Reg2TextBox;
            LabelRegisters[0, 2] = UserIO1_Reg3TextBox;
            LabelRegisters[0, 3] = UserIO1_Reg4TextBox;
            LabelRegisters[1, 0] = UserIO2_Reg1TextBox;
            LabelRegisters[1, 1] = UserIO2_Reg2TextBox;
            LabelRegisters[1, 2] = UserIO2_Reg3TextBox;
            LabelRegisters[1, 3] = UserIO2_Reg4TextBox;
            LabelRegisters[2, 0] = UserIO3_Reg1TextBox;
            LabelRegisters[2, 1] = UserIO3_Reg2TextBox;
            LabelRegisters[2, 2] = UserIO3_Reg3TextBox;
            LabelRegisters[2, 3] = UserIO3_Reg4TextBox;
            LabelRegisters[3, 0] = UserIO4_Reg1TextBox;
            LabelRegisters[3, 1] = UserIO4_Reg2TextBox;
            LabelRegisters[3, 2] = UserIO4_Reg3TextBox;
            LabelRegisters[3, 3] = UserIO4_Reg4TextBox;
            //Open/create xsoc.dat file
            if (File.Exists(homeDirectory + "\\xsoc.dat") != true)
            {
                initXsocDatFile();
                MessageBox.Show("Not able to open xsoc.dat\r\n\r\nLoading default values", "Data File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // A file shorter than the layout written by initXsocDatFile makes the reads below
            // throw EndOfStreamException, which is not caught here.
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
                nextOffset = 0;
                // The tab title is read before the group's four register entries, matching the
                // write order.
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
                    // A word register takes four hex digits and a byte register two, so the box
                    // width follows the size.
                    LabelRegisters[i, j].MaxLength = Wsize ? 4 : 2;
                    LabelRegisters[i, j].Width = Wsize ? 35 : 22;
                    LabelRegisters[i, j].ReadOnly = Rdonly;
                    // The first register sits at the group base address, so it only seeds the
                    // running offset and gets no offset label.
                    if (j == 0) nextOffset=(sizeWordArray[i, j] ? 2 : 1);
                    else {
                            // A word register is moved up to the next even offset. With byte,
                            // byte, word the offsets are 0, 1, then 2 instead of 3.
                            if (sizeWordArray[i, j] && (nextOffset % 2 == 1)) nextOffset++;
                            UserIoLabels[i, j + 3].Text = "+" + nextOffset;
                            // Column j-1 holds the offset of register j+1, so column 0 is Reg2 and
                            // column 2 is Reg4.
                            userIOAddressOffsetValues[i, (j - 1)] = nextOffset;
                            nextOffset += (sizeWordArray[i, j] ? 2 : 1);
                        }
                }
            }
            readBinary.Close();
            XSOCData.Close();
                // The first call comes from the constructor, before a port can be open, so the
                // board is read only on later reloads.
                if (!firstTimeRun) updateIOTabValues(activeTabIndex);
                firstTimeRun = false;
        }

        private void ioDevicesTabControl_Selected(object sender, TabControlEventArgs e)
        {
            updateIOTabValues(e.TabPageIndex);
            activeTabIndex = e.TabPageIndex;
        }

        /// <summary>
        /// Refreshes the controls of one I/O tab from the board. The tab index picks the device: 0
        /// switches and LEDs, 1 segments, 2 SRAM page, 3 ITC, 4 to 7 the user I/O groups.
        /// </summary>
        private void updateIOTabValues(int tabIndex)
        {
            ushort useOffset;
            Boolean b;
            try
            {
                switch (tabIndex) {
                    case 0:
                        SwitchDataTextBox.Text = debmonReadByte(SwitchAddr).ToString("X02");
                        LEDDataTextBox.Text = debmonReadByte(LEDAddr).ToString("X02");
                        break;
                    case 1:
                        SegmentAnode0TextBox.Text = debmonReadByte(SegmentAddr).ToString("X02");
                        SegmentAnode1TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 1)).ToString("X02");
                        SegmentAnode2TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 2)).ToString("X02");
                        SegmentAnode3TextBox.Text = debmonReadByte((ushort)(SegmentAddr + 3)).ToString("X02");
                        // Each anode has one byte at offsets 0 to 3, the hex data word is at
                        // offset 4, and the anode mode flag is bit 0 of the byte at offset 6.
                        SegmentHexDataTextBox.Text = debmonReadWord((ushort)(SegmentAddr + 4)).ToString("X04");
                        if ((debmonReadByte((ushort)(segmentAddr + 6)) & 0x01) == 0x01)  SegmentAnodeCheckBox.Checked = true;
                        else SegmentAnodeCheckBox.Checked = false;
                        break;
                    case 2:
                        SRAMPageTextBox.Text = debmonReadByte(SRAMAddr).ToString("X02");
                        break;
                    case 3:
                        ITCJumpVectorTextBox.Text = debmonReadWord(ITCAddr).ToString("X04");
                        ITCEnableTextBox.Text = debmonReadByte((ushort)(ITCAddr + 2)).ToString("X02");
                        ITCStatusTextBox.Text = debmonReadByte((ushort)(ITCAddr + 3)).ToString("X02");
                        break;
                    case 4:
                          b = (sizeWordArray[0, 0]);
                          if (b) UserIO1_Reg1TextBox.Text = debmonReadWord(UserIO1_Addr).ToString("X04");
                          else UserIO1_Reg1TextBox.Text = debmonReadByte(UserIO1_Addr).ToString("X02");

                          // Register addresses wrap at 16 bits because of the ushort cast.
                          useOffset=(ushort)(userIO1_Addr + userIOAddressOffsetValues[0,0]);
                          b = (sizeWordArray[0, 1]);
                          if (b)  UserIO1_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                          useOffset = (ushort)(userIO1_Addr + userIOAddressOffsetValues[0, 1]);
                          b = (sizeWordArray[0, 2]);
                          if (b) UserIO1_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                          useOffset = (ushort)(userIO1_Addr + userIOAddressOffsetValues[0, 2]);
                          b = (sizeWordArray[0, 3]);
                          if (b) UserIO1_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                          else UserIO1_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");
                        break;

                    case 5:
                        b = (sizeWordArray[1, 0]);
                        if (b) UserIO2_Reg1TextBox.Text = debmonReadWord(UserIO2_Addr).ToString("X04");
                        else UserIO2_Reg1TextBox.Text = debmonReadByte(UserIO2_Addr).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 0]);
                        b = (sizeWordArray[1, 1]);
                        if (b) UserIO2_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 1]);
                        b = (sizeWordArray[1, 2]);
                        if (b) UserIO2_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO2_Addr + userIOAddressOffsetValues[1, 2]);
                        b = (sizeWordArray[1, 3]);
                        if (b) UserIO2_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO2_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");
                        break;

                    case 6:
                        b = (sizeWordArray[2, 0]);
                        if (b) UserIO3_Reg1TextBox.Text = debmonReadWord(UserIO3_Addr).ToString("X04");
                        else UserIO3_Reg1TextBox.Text = debmonReadByte(UserIO3_Addr).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 0]);
                        b = (sizeWordArray[2, 1]);
                        if (b) UserIO3_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 1]);
                        b = (sizeWordArray[2, 2]);
                        if (b) UserIO3_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO3_Addr + userIOAddressOffsetValues[2, 2]);
                        b = (sizeWordArray[2, 3]);
                        if (b) UserIO3_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO3_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        break;
                    case 7:
                        b = (sizeWordArray[3, 0]);
                        if (b) UserIO4_Reg1TextBox.Text = debmonReadWord(UserIO4_Addr).ToString("X04");
                        else UserIO4_Reg1TextBox.Text = debmonReadByte(UserIO4_Addr).ToString("X02");
                        
                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 0]);
                        b = (sizeWordArray[3, 1]);
                        if (b) UserIO4_Reg2TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg2TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 1]);
                        b = (sizeWordArray[3, 2]);
                        if (b) UserIO4_Reg3TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg3TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        useOffset = (ushort)(userIO4_Addr + userIOAddressOffsetValues[3, 2]);
                        b=(sizeWordArray[3, 3]);
                        if (b) UserIO4_Reg4TextBox.Text = debmonReadWord(useOffset).ToString("X04");
                        else UserIO4_Reg4TextBox.Text = debmonReadByte(useOffset).ToString("X02");

                        break;
                }
            }
            catch (System.InvalidOperationException) { MessageBox.Show("Debug serial port is not open\r\nChoose a port!", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch { MessageBox.Show("Serial Port timed out\r\nCheck Port settings", "Serial Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Switching modes decides which boxes can be edited. In anode mode only the four anode
        /// bytes can be edited, otherwise only the hex word. The choice is then written to bit 0 at
        /// offset 6.
        /// </summary>
        private void SegmentAnodeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ushort addr = (ushort)(segmentAddr + 6);
            if (SegmentAnodeCheckBox.Checked)
            {
                SegmentHexDataTextBox.ReadOnly = true;
                SegmentAnode0TextBox.ReadOnly = false;
                SegmentAnode1TextBox.ReadOnly = false;
                SegmentAnode2TextBox.ReadOnly = false;
                SegmentAnode3TextBox.ReadOnly = false;
                // Setting Checked in updateIOTabValues also raises this handler, so a refresh
                // writes the same flag back to the board.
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
            if (temp.Equals(SegmentAnode0TextBox)) offsetAnodes = segmentAddr;
            else if (temp.Equals(SegmentAnode1TextBox)) offsetAnodes = (ushort)(segmentAddr + 1);
            else if (temp.Equals(SegmentAnode2TextBox)) offsetAnodes = (ushort)(segmentAddr + 2);
            else offsetAnodes = (ushort)(segmentAddr + 3);
            // Only Enter sends a value. Text that does not parse as hex is not written, but the
            // box is still reloaded from the board so it shows the real contents.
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
                    // Bit 0 is always set before the byte is written, whatever the user typed.
                    itcData |= 1; // Always insert on lsb bit
                    debmonWriteByte(ITCAddr, itcData);
                }
                readITC = debmonReadByte(ITCAddr);
                ITCEnableTextBox.Text = readITC.ToString("X02");
            }
        }

        /// <summary>
        /// Finds the group and register from the sender's control name, so the user I/O text boxes
        /// must keep their UserIO1 to UserIO4 and Reg1 to Reg4 names. A name that matches none of
        /// them falls to group 4 or Reg4.
        /// </summary>
        private void UserIO_RegTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            ushort writeData,readData;
            byte writeDataByte, readDataByte;
            ushort offset ;
            int indexUserIOGroup;
            bool sizeWord;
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
            // Reg1 sits at the group base. The other registers add the offsets worked out in
            // setIOGroupBoxValues.
            if (tempBox.Name.Contains("Reg1")) sizeWord = sizeWordArray[indexUserIOGroup,0];
            else if (tempBox.Name.Contains("Reg2"))
            {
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

        /// <summary>
        /// Double-clicking a listing line toggles the single breakpoint. The line must begin with a
        /// four-digit hex address, and that address becomes the breakpoint.
        /// </summary>
        private void lstRichTextBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int index = lstRichTextBox.GetCharIndexFromPosition(e.Location);
            int line = lstRichTextBox.GetLineFromCharIndex(index);
            int lineStart, lineLength;

            // The box is disabled while the selection moves for colouring, and enabled again at
            // the end.
            lstRichTextBox.Enabled = false;
            if (breakPointSet)
            {

                lineStart = lstRichTextBox.GetFirstCharIndexFromLine(breakPointLine);
                // If the line has no trailing newline, IndexOf returns -1 and the select length
                // turns negative.
                lineLength = lstRichTextBox.Text.IndexOf("\n", lineStart);
                lstRichTextBox.Select(lineStart, lineLength - lineStart);
                // The old breakpoint line is restored first: plain colours, or yellow if it is the
                // current line, so only one line keeps breakpoint colouring.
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
            lstRichTextBox.Select(lineStart, lineLength - lineStart);

            // At least six characters are needed so the four address digits are followed by more
            // text on the line.
            if( (lstRichTextBox.SelectedText.Length > 5) &&
                ushort.TryParse(lstRichTextBox.SelectedText.Substring(0, 4),System.Globalization.NumberStyles.HexNumber, null, out breakPointAddress))
            {
                // Double-clicking the line that already holds the breakpoint clears it. Its
                // colours were already restored above.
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
                        // Orange marks a breakpoint on the current line, dark red one on any other
                        // line.
                        lstRichTextBox.SelectionBackColor = Color.DarkOrange;
                        steppedOnBreakPoint = true;
                    }
                }
                else
                    breakPointSet = false;

            }
            else
            {
                breakPointSet = false;
                lstRichTextBox.Enabled = true;
                MessageBox.Show("Unable to set breakpoint", "Set Breakpoint Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            lstRichTextBox.DeselectAll();
            lstRichTextBox.Enabled = true;
            lstRichTextBox.Focus();
        }

        /// <summary>
        /// Reads memory from the typed hex address and re-spaces the dump text into word or byte
        /// columns.
        /// </summary>
        private void readMemoryButton_Click(object sender, EventArgs e)
        {
            ushort addr;
            bool oddStartAddr = false;
            int j, i, MopBack;
            string linebuf;
            string buf = string.Empty;

            if (ushort.TryParse(addrTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out addr))
            {
                // Reads start on an even address, so an odd address is moved down by one. 0x1235
                // becomes 0x1234.
                if (addr % 2 == 1)
                {
                    oddStartAddr = true;
                    addr--;
                }
                baseAddr = addr;
                if (oddStartAddr)
                    processToolStripStatusLabel.Text += "  (Cannot set odd memory address)";

                if (wordRadioButton.Checked)
                {
                    // This is the column spacing: five for a four-digit word plus a space, three
                    // for a two-digit byte plus a space.
                    MopBack = 5;
                    editorTextBox.MaxLength = 4;
                    editorTextBox.Size = new Size(40, 20);
                    editorTextBox.Visible = false;
                }
                else
                {
                    MopBack = 3;
                    editorTextBox.Visible = false;
                    editorTextBox.MaxLength = 2;
                    editorTextBox.Size = new Size(25, 20);
                }

                for (j = 0; j < memoryTextBox.Lines.Length; j++)
                {
                    //Put the line in temporary buffer
                    linebuf = memoryTextBox.Lines[j];
                    //Clean up remove all spaces
                    linebuf = linebuf.Replace(" ", "");
                    //Insert spaces to form columns
                    for (i = 5; i < linebuf.Length; i += MopBack)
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
                readMemoryButton_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the edited value to baseAddr plus memoryIndex, reads it back and puts the read
        /// value into the dump text at startPosition.
        /// </summary>
        private void editorTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            ushort newWordData, readData;
            byte readDataByte, newByteData;
            ushort address = (ushort)(baseAddr + memoryIndex);
            if (e.KeyChar == '\r')
            {
                try
                {
                    if (wordRadioButton.Checked)
                    {
                        if (ushort.TryParse(editorTextBox.Text, System.Globalization.NumberStyles.HexNumber, null, out newWordData))
                        {
                            debmonWriteWord(address, newWordData);
                            readData = debmonReadWord(address);
                            // Text that does not parse is skipped, so the board and dump are left
                            // unchanged, but the editor box is still hidden.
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
    }
}
