/*
 * Programs a connected unit in two stages from one window: first a microcontroller image from a
 * DFU file through the IFirmwareUpdate object, then a DSP image sent byte by byte over a serial
 * port. The Program button checks the chosen DFU file against the model and version read at
 * startup. It runs the micro update while pumping messages until the progress handler reports 100,
 * then DAELoad swaps the extension to .dsp and calls eraseProgramVerify. That method finds the
 * port, enters boot mode, resets, streams the built-in BootFile words, waits for replies, streams
 * the parsed .dsp words, compares checksums and resets again. CmdLine runs the same DSP sequence
 * from a FILE= argument and exits with its result code, and the steps share _Port, InputFile and
 * the firmware array, which must be filled in that order.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace MimeVo
{
    /// <summary>
    /// Single window class whose static Instance is set in the constructor. The serial helpers are
    /// called both directly and through Instance, which refer to the same object once construction
    /// has finished.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Result codes of eraseProgramVerify. CmdLine also uses them, together with NO_COMM_FOUND
        /// and INVALID_OPTION, as the process exit code, and NO_ERROR is the only success value.
        /// </summary>
        const int NO_ERROR = 0;
        const int NO_COMM_FOUND = 1;
        const int SET_BOOT_MODE_FAILED = 2;
        const int RESET_FAILED = 3;
        const int SEND_BOOTLOADER_FAILED = 4;
        const int NO_RESPONSE_FROM_DAE_AFTER_BOOT = 5;
        const int PROGRAMMING_FAILED = 6;
        const int VERIFY_FAILED = 7;
        const int FINAL_RESET_FAILED = 8;
        const int INVALID_OPTION = 9;

        /// <summary>
        /// Opened by FindComPort and left open when a unit answers; every later command and read
        /// goes through it. It is null until the first search, and after that it is a SerialPort
        /// that may be closed.
        /// </summary>
        protected SerialPort _Port;
        /// <summary>
        /// Address byte sent in the *x and *R commands. Both clear bit 0 before sending, which
        /// leaves 0x88 unchanged.
        /// </summary>
        int BootAdd =0x88;
        /// <summary>
        /// Six-hex-digit words kept from the last ReadInputFile call. sendAsmFile sends them and
        /// verifyCheckSum sums the same array, so the checksum only matches if the array is not
        /// replaced between those two calls.
        /// </summary>
        public string[] firmware ;
        /// <summary>
        /// When false, eraseProgramVerify opens the file dialog between the erase and programming
        /// steps. It starts true, and CmdLine sets it true again.
        /// </summary>
        bool CommandLine = true;
        /// <summary>
        /// Compared with the VID and PID read in the constructor. They accept a DFU file by its
        /// file-name prefix when the IDs in its header do not match.
        /// </summary>
        const UInt16 ValriVexVID = 0x2BD4;
        const UInt16 FiX82PID = 0xE2;
        const UInt16 TwK88PID = 0xE3;
        const UInt16 TwKD8PID = 0xE4;
        const UInt16 FiX86PID = 0xF3;
        /// <summary>
        /// Taken from DFUReadBlock bytes 4-5 and 6-7 in the constructor.
        /// </summary>
        UInt16 devicePID, deviceVID; 
        /// <summary>
        /// Sixteen bytes copied from DFUReadBlock offset 8 and turned into the readable serial
        /// text.
        /// </summary>
        byte[] bSerial = new byte[16];
        string strSerial;
	    
	    /// <summary>
	    /// Set in the constructor and read by code that reaches members through MainForm.Instance.
	    /// </summary>
	    public static MainForm Instance;

        /// <summary>
        /// Path read by ReadInputFile, whose extension test picks the parser. It is set by CmdLine,
        /// the file dialog or DAELoad.
        /// </summary>
        public string InputFile = "{empty}";
        /// <summary>
        /// Bootloader image that sendBootLoader sends in exactly this order, one *y command per
        /// entry. Each entry is six hex digits, a 24-bit word that Star_y(string) splits into three
        /// bytes, high byte first. An entry shorter than three characters makes Star_y return
        /// false, and the download then stops.
        /// </summary>
        public string[] BootFile = new string[] {
        "000001",
        "000000",
        "000002",
        "0AF080",
        "000100",
        "F50E7D",
        "000001",
        "000100",
        "00006A",
        "08F497",
        "000D0D",
        "08F495",
        "040181",
        "0A9733",
        "0A9786",
        "000105",
        "0A9526",
        "0A9512",
        "0BF080",
        "00018D",
        "0BF080",
        "00016A",
        "00FCB8",
        "44F400",
        "726479",
        "0BF080",
        "000230",
        "05F420",
        "00FFFF",
        "0BF080",
        "000243",
        "0BF080",
        "0002C5",
        "0BF080",
        "0002A6",
        "0BF080",
        "0002A8",
        "0BF080",
        "00029E",
        "0BF080",
        "0002A8",
        "0BF080",
        "00029E",
        "0BF080",
        "0002A8",
        "0BF080",
        "00029E",
        "0BF080",
        "0002A0",
        "0BF080",
        "000294",
        "0BF080",
        "000298",
        "44F400",
        "6F6B21",
        "0BF080",
        "000230",
        "2C0100",
        "218400",
        "0BF080",
        "00023F",
        "0BF080",
        "000225",
        "0BF080",
        "000225",
        "209000",
        "0BF080",
        "00024A",
        "0BF080",
        "000225",
        "208500",
        "208E00",
        "219500",
        "0BF080",
        "000225",
        "06C500",
        "000147",
        "0BF080",
        "000225",
        "0BF080",
        "00027E",
        "0BF080",
        "0002C3",
        "0BF080",
        "000294",
        "200013",
        "218400",
        "0BF080",
        "00023F",
        "44F400",
        "6F6B21",
        "0BF080",
        "000230",
        "300000",
        "0BF080",
        "000257",
        "20001B",
        "06D500",
        "00015D",
        "0BF080",
        "00026A",
        "200048",
        "2B0000",
        "21A400",
        "0BF080",
        "000230",
        "0BF080",
        "0002C3",
        "0BF080",
        "000294",
        "44F400",
        "6F6B21",
        "0BF080",
        "000230",
        "050C00",
        "6B7677",
        "000001",
        "00016A",
        "000023",
        "200013",
        "547000",
        "004002",
        "2C0000",
        "547000",
        "004000",
        "547000",
        "004001",
        "05F421",
        "003FFF",
        "0462A1",
        "00000C",
        "208C00",
        "61F000",
        "004000",
        "63F000",
        "004002",
        "545900",
        "617000",
        "004000",
        "205B00",
        "637000",
        "004002",
        "00000C",
        "63F000",
        "004002",
        "205300",
        "637000",
        "004002",
        "62F000",
        "004001",
        "44DA00",
        "627000",
        "004001",
        "00000C",
        "976A6D",
        "000001",
        "000086",
        "000002",
        "0BF080",
        "0001A4",
        "F40D53",
        "000001",
        "00018D",
        "000017",
        "07B489",
        "000000",
        "56F400",
        "000088",
        "04CE2E",
        "07B489",
        "000649",
        "07B488",
        "00000E",
        "200013",
        "547000",
        "00400A",
        "547000",
        "004004",
        "547000",
        "004006",
        "547000",
        "00400B",
        "084C3E",
        "0140C2",
        "010000",
        "08CC3E",
        "00000C",
        "06FE38",
        "000001",
        "0001A4",
        "00009F",
        "0D1080",
        "000069",
        "5CF000",
        "FFFF8A",
        "015E86",
        "218E00",
        "000000",
        "547000",
        "004009",
        "60F000",
        "00400A",
        "4DF000",
        "FFFF8B",
        "205800",
        "607000",
        "00400A",
        "220F00",
        "014F8E",
        "015485",
        "05A443",
        "015685",
        "05A441",
        "014E85",
        "05A404",
        "015085",
        "05A402",
        "050C54",
        "56F000",
        "004008",
        "0C1E90",
        "200062",
        "547000",
        "004008",
        "56F000",
        "00400B",
        "014185",
        "052406",
        "01468D",
        "05A406",
        "01438D",
        "05A404",
        "050C48",
        "01478D",
        "052446",
        "44F000",
        "004008",
        "0D0176",
        "200013",
        "547000",
        "00400A",
        "050C1F",
        "547000",
        "004003",
        "050C1C",
        "56F000",
        "004004",
        "014085",
        "05A413",
        "01468D",
        "05A406",
        "01478D",
        "05A407",
        "07B08D",
        "004005",
        "050C11",
        "07B08C",
        "004005",
        "050C0E",
        "07B08B",
        "004005",
        "200013",
        "567000",
        "004004",
        "547000",
        "00400A",
        "050C06",
        "010948",
        "050C04",
        "200013",
        "547000",
        "00400A",
        "07B489",
        "0006C9",
        "60F400",
        "00400D",
        "000000",
        "000000",
        "52D800",
        "54D800",
        "50D800",
        "45D800",
        "44D800",
        "53D800",
        "55D800",
        "51D800",
        "47D800",
        "46D800",
        "61D800",
        "70D800",
        "71D800",
        "60F000",
        "00400C",
        "05F020",
        "00401A",
        "000004",
        "607000",
        "00400C",
        "057020",
        "00401A",
        "05F420",
        "FFFFFF",
        "60F400",
        "00400D",
        "000000",
        "000000",
        "525800",
        "545800",
        "505800",
        "455800",
        "445800",
        "535800",
        "555800",
        "515800",
        "475800",
        "465800",
        "615800",
        "705800",
        "715800",
        "00000C",
        "56F000",
        "004002",
        "014085",
        "05A7DD",
        "0003F8",
        "000000",
        "000000",
        "0D0182",
        "00FCB8",
        "208C00",
        "00000C",
        "56F000",
        "004004",
        "014185",
        "05A7DD",
        "2C0100",
        "447000",
        "004005",
        "547000",
        "004004",
        "010968",
        "56F000",
        "004004",
        "014185",
        "05A7DD",
        "00000C",
        "208C00",
        "547000",
        "00400B",
        "00000C",
        "9C9C9D",
        "000001",
        "000243",
        "000085",
        "0A8628",
        "08F487",
        "000007",
        "0A8620",
        "08F482",
        "400001",
        "00000C",
        "0D029E",
        "0D02C1",
        "2C0200",
        "0D02B0",
        "220C00",
        "0C1EE0",
        "0D02B0",
        "220C00",
        "0C1ED0",
        "0D02B0",
        "220C00",
        "0D02B0",
        "00000C",
        "0D029C",
        "0D02C1",
        "2C0300",
        "0D02B0",
        "220C00",
        "0C1EE0",
        "0D02B0",
        "220C00",
        "0C1ED0",
        "0D02B0",
        "220C00",
        "0D02B0",
        "00000C",
        "2CAB00",
        "0D02C1",
        "0D02B0",
        "0D026A",
        "0D02C3",
        "00000C",
        "200013",
        "08C404",
        "0CC302",
        "000000",
        "084405",
        "200042",
        "0C1E90",
        "08C404",
        "0CC302",
        "000000",
        "084405",
        "200042",
        "0C1E90",
        "08C404",
        "0CC302",
        "000000",
        "084405",
        "200042",
        "218400",
        "00000C",
        "208C00",
        "218500",
        "0C1EE0",
        "0D02B0",
        "0D028B",
        "20AC00",
        "0C1ED0",
        "0D02B0",
        "0D028B",
        "20AC00",
        "0D02B0",
        "0D028B",
        "00000C",
        "205800",
        "200013",
        "220C00",
        "014086",
        "052404",
        "0D02C3",
        "0D0294",
        "0D024A",
        "00000C",
        "0D02B5",
        "0CCCA0",
        "FFFFFF",
        "00000C",
        "0D02B5",
        "0CCCA1",
        "FFFFFF",
        "00000C",
        "2C0400",
        "050C05",
        "2C0600",
        "050C03",
        "2C6000",
        "050C01",
        "0D02C1",
        "0D02B0",
        "0D02C3",
        "00000C",
        "2C5000",
        "050FDB",
        "0D02C1",
        "2C0100",
        "0D02B0",
        "200013",
        "0D02B0",
        "0D02C3",
        "0D0294",
        "00000C",
        "08CC04",
        "0CC302",
        "000000",
        "084C05",
        "00000C",
        "0D02C1",
        "08F484",
        "000005",
        "0CC302",
        "000000",
        "084C05",
        "08CC04",
        "0CC302",
        "000000",
        "084C05",
        "0D02C3",
        "00000C",
        "0A8600",
        "050C03",
        "0A8620",
        "050C01",
        "0655A0",
        "000000",
        "00000C",
        "74E309",
        "000004",
        "000000",
        "000001",
        "000100",
        "FFFEFB",
        "000080",
        "FFFFFE",
        "000001",
        "000100",
        "FFFE81",
        };

        /// <summary>
        /// Field initializers have already created firmwareUpdate and the 2048-byte DFUReadBlock,
        /// so the block can be filled before anything reads it. The unit fields are cut from fixed
        /// offsets with BitConverter, which follows machine byte order. On a little-endian PC,
        /// bytes 34 12 78 56 at offset 4 give PID 0x1234, VID 0x5678 and a Model text of 56781234.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Instance = this;
            // Every read below depends on the block that this call fills.
            firmwareUpdate.FetchDFUParameters(DFUReadBlock);  // for GUI
            devicePID = BitConverter.ToUInt16(DFUReadBlock, 4);
            deviceVID = BitConverter.ToUInt16(DFUReadBlock, 6);
            // Model shows PID and VID together as one 32-bit value. btnProgram_Click parses this
            // text back, and FFFFFFFF there accepts any DFU file.
            txtModel.Text = BitConverter.ToUInt32(DFUReadBlock, 4).ToString("X8");
            txtSerialNumber1.Text = BitConverter.ToUInt32(DFUReadBlock, 8).ToString("X8");
            txtSerialNumber2.Text = BitConverter.ToUInt32(DFUReadBlock, 12).ToString("X8");
            txtSerialNumber3.Text = BitConverter.ToUInt32(DFUReadBlock, 16).ToString("X8");
            // Version word at offset 40. btnProgram_Click compares the DFU file's version with
            // this text.
            txtFWVersion.Text = BitConverter.ToUInt32(DFUReadBlock, 40).ToString("X8");
            // Serial bytes 8 to 23 cover the same bytes as the three hidden 32-bit serial boxes
            // filled above.
            for (int i = 0; i < 16; i++)
            {
                bSerial[i] = DFUReadBlock[i + 8];
            }
            // Invalid UTF-8 sequences decode to U+FFFD, and the replace below turns that into a
            // dot, as it does a zero byte.
            strSerial = System.Text.Encoding.UTF8.GetString(bSerial); 
            strSerial = Regex.Replace(strSerial, @"[^\u0020-\u007E]", "."); //only readable characters for display
            txtSerialString.Text = strSerial;
        }
        /// <summary>
        /// Standard designer disposal. InitializeComponent never assigns components, so only the
        /// base disposal does any work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Does anything only when arguments are given; with none it returns and the form runs
        /// interactively. Environment.Exit ends the process, so nothing after any Exit call in this
        /// method runs.
        /// </summary>
        public void CmdLine(string[] args)
        {

            if (args.Length != 0)
            {
                // we want either a DEVCON command line or the standard file selection dialog.  But not both.
                if (FindComPort().Contains("--No COM--"))  // if there no FIX plugged in.
                {
                    System.Environment.ExitCode = NO_COMM_FOUND;  // no fixes attached
                    System.Environment.Exit(NO_COMM_FOUND);  // no Fix attached
                }

                // Only the first argument is read; any others are ignored.
                InputFile = args[0];
                if (InputFile.Contains("FILE=") == true)
                {
                    InputFile = InputFile.Substring(5);
                    dlgOpenFile.FileName = InputFile;
                    CommandLine = true;
                    // eraseProgramVerify calls FindComPort again, which closes the port opened by
                    // the check above and searches all ports once more.
                    int rc = eraseProgramVerify();
                    System.Environment.ExitCode = rc;
                    System.Environment.Exit(rc);

                }
                else
                {
                    System.Environment.ExitCode = INVALID_OPTION;
                    System.Environment.Exit(INVALID_OPTION);
                }

            }


        }
        // read in program from hex file
        private Boolean ReadInputFile()
        {
            // Returns false only when the file cannot be opened. A file whose name has neither
            // extension, or one with no lines that qualify, gives an empty firmware array and a
            // result of true.
            int address = 0;
            string NextLine;
            // Scratch buffer of 65536 lines. Only the open is inside a try, so an index past that
            // size throws out of this method.
            string[] tempFirmware = new string[65536];  // maximum number of lines in the dsp program
                                                        // verify we can open a file
            StreamReader ip;
            try
            {
                // The true argument lets StreamReader pick the encoding from a byte-order mark.
                ip = new StreamReader(InputFile, true);
            }
            catch
            {
                return (false);
            }

            using (ip)
            {

                // Uses Contains, so .hex or .dsp anywhere in the path selects a parser, and .hex
                // is tested first.
                if (InputFile.Contains(".hex"))  // file type for individual micros
                {
                    // End of file returns NULL
                    {
                        while (!ip.EndOfStream)
                        {
                            NextLine = ip.ReadLine();
                            NextLine = NextLine.Trim();
                            if (NextLine != null)
                            {
                                // Keeps each trimmed line whole, skipping blank lines and lines
                                // that start with //.
                                if (NextLine.Length > 0 && !NextLine.StartsWith("//"))
                                {
                                    tempFirmware[address] = NextLine;
                                    address++;
                                }
                            }
                        }
                    }
                }
                else if (InputFile.Contains(".dsp")) // file type for SAM DSP
                {
                    while (!ip.EndOfStream)
                    {
                        NextLine = ip.ReadLine();
                        NextLine = NextLine.Trim();
                        // Keeps only lines of at least nine characters that have quotes at
                        // positions 0 and 7, so "12ABCD", becomes 12ABCD. Any other line is
                        // skipped without a message.
                        if ((NextLine != null) && (NextLine.Length >= 9) && (NextLine.Substring(0, 1) == "\"") && (NextLine.Substring(7, 1) == "\""))
                        {
                            NextLine = NextLine.Substring(1, 6);
                            tempFirmware[address] = NextLine;
                            address++;
                        }
                    }
                }
            }



            // Copies into an array sized to the count of kept lines, and sendAsmFile sends that
            // count as its length word.
            firmware = new string[address];

            for (int i = 0; i < address; i++)
            {
                firmware[i] = tempFirmware[i];
            }

            return true;
        }

        /// <summary>
        /// Loads the file and sends it to the bootloader: *x with sub-address 0, three header words
        /// (0, the word count, 0), one *y per word, and then *z. It returns true only when the
        /// reply ok! arrives within the wait.
        /// </summary>
        private Boolean sendAsmFile()
        {
            if (ReadInputFile() == false)
            {
                return false;
            }
            else
            {

                AddText("Downloading firmware to DAE ...");
                Instance.Star_x((byte)BootAdd, 0);

                Instance.Star_y(0);
                // The word count goes out as a 24-bit value, because Star_y(uint) drops bits above
                // 23.
                Instance.Star_y((uint)firmware.Length);
                Instance.Star_y(0);
                for (int i = 0; i < firmware.Length; i++)
                {
                    // Stops at the first word that fails to send. Text that is not hex throws from
                    // Convert inside Star_y before anything is sent.
                    if (!Instance.Star_y(firmware[i]))
                        return false;

                    // Updates every 500 words within the 15 to 95 band. With 2000 words, word 1000
                    // sets 15 + 80*1000/2000 = 55.
                    if ((i % 500) == 0)
                    {
                        Instance.Progress.Value = 15 + 80 * i / firmware.Length;
                    }

                }
                AddText("Download Complete!");

                // Star_z blocks until the port's output buffer is empty, so the wait below starts
                // after the last byte has left.
                Instance.Star_z();
                
                // Polls up to 5000/200 + 1 = 26 times.
                if (!Instance.WaitForResponse("ok!", 5000))
                {
                    AddText("Bootloader failed to respond!  Aborting...");
                    return false;
                }
                else
                    AddText("Bootloader finished successfully!");


                return true;
            }
        }
        private void button1_Click(object sender, EventArgs e)
        {
            eraseProgramVerify();
        }
        private void GetBootFileName()
        {
            // Any result other than OK puts InputFile back to {empty} and logs the cancel.
            DialogResult result = dlgOpenFile.ShowDialog();
            if (result == DialogResult.OK)
            {
                InputFile = dlgOpenFile.FileName;
                AddText("Input File    " + InputFile);
            }
            else
            {
                InputFile = "{empty}";
                AddText("Operation Cancelled! ");
            }
            return;
        }
        
        /// <summary>
        /// Keeps at most 20 lines by dropping the oldest, then scrolls to the newest. Refresh
        /// repaints at once because callers block the UI thread in sleeps and loops.
        /// </summary>
        private void AddText(string TextToAdd)
        {
            lstInfo.Items.Add(TextToAdd);
            if (lstInfo.Items.Count > 20)
            {
                lstInfo.Items.RemoveAt(0);
                lstInfo.Refresh();
            }
            lstInfo.TopIndex = lstInfo.Items.Count - 1;
            lstInfo.Refresh();
        }
        /// <summary>
        /// Probes each port name in turn at 57600 baud, 8 data bits and two stop bits. It sends *?,
        /// waits 100 ms and accepts the first port whose reply starts with D2A. On a match it sends
        /// *e0 and returns the name with _Port left open. Otherwise it returns --No COM--, which
        /// CmdLine tests for.
        /// </summary>
        private String FindComPort()
        {
            Byte[] TestChar = new byte[2];
            Byte[] ConnectChar = new byte[3];
            
            if (_Port != null && _Port.IsOpen) _Port.Close();  // the port of an earlier probe
            // The one SerialPort object is reused for every candidate, and only its settings
            // change while it is closed.
            _Port = new SerialPort();

            //What is being sent is "*?", the expected reply is "D2A"
            TestChar[0] = (byte)'*';
            TestChar[1] = (byte)'?';
            ConnectChar[0] = (byte)'*';
            ConnectChar[1] = (byte)'e';
            ConnectChar[2] = (byte)'0';
            string USBtest = "";

            foreach (string comport in SerialPort.GetPortNames())
            {
                try
                {

                    _Port.StopBits = StopBits.Two;
                    _Port.WriteTimeout = 1000;
                    // A port that sends nothing back throws out of ReadExisting (Mono waits for a
                    // byte there) and is closed in the catch.
                    _Port.ReadTimeout = 1000;
                    _Port.DataBits = 8;
                    _Port.PortName = comport;
                    _Port.BaudRate = 57600;
                    // Code page 28591 is ISO-8859-1, which maps each byte to the character of the
                    // same value, so the reply bytes can be compared as text.
                    _Port.Encoding = Encoding.GetEncoding(28591);
                    _Port.Open();
                    _Port.DiscardInBuffer();  // clear buffer

                    _Port.Write(TestChar, 0, TestChar.Length);

                    Thread.Sleep(100);

                    // Reads only the bytes that have arrived by the end of the 100 ms pause.
                    USBtest = _Port.ReadExisting();
                    // Cuts extra bytes, so D2A followed by anything still matches, while a reply
                    // shorter than three characters never does.
                    if (USBtest.Length > 3)
                        USBtest = USBtest.Substring(0, 3);
                    if (USBtest.Equals("D2A"))
                    {
                        _Port.Write(ConnectChar, 0, ConnectChar.Length);
                        return comport;
                    }
                    
                    if (_Port.IsOpen) _Port.Close();
                }
                catch (System.Exception)
                {
                    // An exception from open, write or read moves the search on to the next port.
                    if (_Port.IsOpen) _Port.Close();
                }
            }
            return "--No COM--";
        }
        /// <summary>
        /// Formats each byte as two lowercase hex digits plus a dot, then uppercases the whole
        /// string, so {0x0A, 0xFF} gives 0A.FF..
        /// </summary>
        private String ByteToHex(Byte[] comByte)
        {
            StringBuilder builder = new StringBuilder(comByte.Length * 3);
	        foreach (byte data in comByte)
                builder.Append(Convert.ToString(data, 16).PadLeft(2, '0').PadRight(3, '.'));
	        return builder.ToString().ToUpper();

        }
        /// <summary>
        /// Same format for the first Howmany bytes only. A Howmany larger than the array length
        /// throws.
        /// </summary>
        private String ByteToHex(Byte[] comByte, int Howmany)
        {
            StringBuilder builder = new StringBuilder(Howmany * 3);
            for (int i = 0; i < Howmany; i++)
                builder.Append(
                    Convert.ToString(comByte[i], 16).PadLeft(2, '0').PadRight(3, '.'));
            return builder.ToString().ToUpper();
        }

        /// <summary>
        /// Returns the UTF-8 bytes of the text, one byte per ASCII character.
        /// </summary>
        public static byte[] StrToByteArray(string str)
        {
            return Encoding.UTF8.GetBytes(str);

        }
        /// <summary>
        /// Runs the whole DSP sequence and returns the code of the first failing step, or NO_ERROR.
        /// The port name is not checked here: with no unit found, _Port is a closed SerialPort,
        /// Star_U's DiscardInBuffer throws, and the result is SET_BOOT_MODE_FAILED.
        /// </summary>
        public int eraseProgramVerify()
        {
            String port = FindComPort();
            Instance.lblPort.Text = port;
            Instance.lblPort.Visible = true;
            // Lets the port label repaint before the blocking steps that follow.
            Application.DoEvents();
            AddText("Set Boot Mode");
            if (!SetBootMode())
            {
                AddText("Set Boot Mode Failed");
                return SET_BOOT_MODE_FAILED;
            }
            AddText("Issue Reset");

            // Star_Pound waits 2.1 s after sending *# before it returns.
            if (!ResetChip())
            {
                AddText("Reset Failed");
                return RESET_FAILED;
            }



            if (!sendBootLoader())
                return SEND_BOOTLOADER_FAILED;

            Progress.Value = 5;
            AddText("Erasing...");
            // After this pause, erase replies are polled for up to 7000/200 + 1 = 36 attempts.
            Thread.Sleep(500);
            if (! WaitForResponse("ok!", 7000))
            {
                AddText("Bootloader failed to erase! Aborting...");
                return NO_RESPONSE_FROM_DAE_AFTER_BOOT;
            }
            else
                AddText("Erase Complete!");

            if (!CommandLine)
                GetBootFileName();

            // The bar reads 5 after the bootloader, 15 before programming, up to 95 while
            // programming, and 100 at the end.
            Progress.Value = 15;
            if (!sendAsmFile())
            {
                AddText("Programming Failed!  Aborting...");
                return PROGRAMMING_FAILED;
            }
            else
                AddText("Programming Complete!");

            //verify checksum
            if (!verifyCheckSum())
            {
                AddText("Verify Failed!  Aborting...");
                return VERIFY_FAILED;
            }
            else
                AddText("Verify Complete!");

            AddText("Reset Boot mode and Issue Reset");
            // Drops stale replies first. *B is then written as text through the Latin-1 encoding,
            // and the final reset follows.
            _Port.DiscardInBuffer();
            _Port.Write("*B");

            if (!ResetChip())
            {
                AddText("Reset Failed");
                return FINAL_RESET_FAILED;
            }
            Progress.Value = 100;
            return NO_ERROR;


        }
        /// <summary>
        /// Reads a 24-bit checksum from the DSP and recomputes it as the sum of all firmware words,
        /// masked to 24 bits. It requires the two to match and then a second read that returns ok!.
        /// </summary>
        public bool verifyCheckSum()
        {
            System.Threading.Thread.Sleep(2000);
            uint checksum_FromDAE;
            // This uint read polls for only about 110 ms, so the 2 s pause above comes before it.
            if (!GetWord((byte)Instance.BootAdd, 0x0, out checksum_FromDAE))
            {
                AddText("DSP failed to return checksum");
                return false;
            }

            string result;
            UInt32 checksum_FromPC = 0;
            for (int i = 0; i < firmware.Length; i++)
            {
                checksum_FromPC += Convert.ToUInt32(firmware[i], 16);
                // Masking at each step keeps 24 bits: 0xFFFFFF + 0x000001 gives 0x1000000, which
                // is stored as 0.
                checksum_FromPC &= (0x00ffffff);

            }
            // The cast to Int32 only feeds Convert.ToString; a 24-bit value stays positive.
            AddText("PC calculated csum = " + Convert.ToString((Int32)checksum_FromPC, 16).ToUpper().PadLeft(6, '0'));
            AddText("DSP calculated csum = " + Convert.ToString((Int32)checksum_FromDAE, 16).ToUpper().PadLeft(6, '0'));
            if (checksum_FromDAE != checksum_FromPC)
            {
                AddText("Checksums differ");
                return false;
            }
            // The second read of address 0, taken as three characters, must be exactly ok!.
            if (!Instance.GetWord((byte)Instance.BootAdd, 0x0, out result))
            {
                AddText("DSP failed to return checksum");
                return false;
            }
                
            if (result != "ok!")
            {
                AddText("Final ok! missing");
                return false;
            }
            else
                AddText("Final ok! received");
            return true;
        }

        public Boolean SetBootMode()
        {
            // Returns Star_U's result, which is false only when a port call throws.
            if (!Instance.Star_U())

                return false;
            return true;
        }
        public Boolean ResetChip()
        {
            // Returns Star_Pound's result, including its 2.1 s wait.
            if (!Instance.Star_Pound())
                return false;
            return true;
        }
        /// <summary>
        /// Clears pending input before sending *U, so later replies are not mixed with old bytes. A
        /// closed port makes either call throw, and the method then returns false.
        /// </summary>
        public Boolean Star_U()
        {
            Byte[] CmdByte = new byte[2];
            //What is being sent is "*U"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'U';
                _Port.DiscardInBuffer();
                _Port.Write(CmdByte, 0, CmdByte.Length);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Blocks the calling thread for 2.1 s after *#, so every caller, including the final
        /// reset, carries this delay.
        /// </summary>
        public Boolean Star_Pound()
        {
            Byte[] CmdByte = new byte[2];
            //What is being sent is "*#"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'#';
                _Port.Write(CmdByte, 0, CmdByte.Length);
                System.Threading.Thread.Sleep(2100);
            }

            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends BootFile with the same *x, *y and *z framing as sendAsmFile but without header
        /// words. It then waits 2.3 s and polls for rdy.
        /// </summary>
        private Boolean sendBootLoader()
        {
            AddText("Downloading Bootloader");
            Star_x((byte)Instance.BootAdd, 0);
            
            for (uint i = 0; i < BootFile.Length; i++)
		    {
                if (Star_y(BootFile[i]) == true)
                    //send hex value
                {
                }
                else
                    return false;
                
		    }
            Star_z();
            AddText("Download Complete!");
            System.Threading.Thread.Sleep(2300);
            // Polls 2000/200 + 1 = 11 times, and a read that fails ends the polling early.
            if (!WaitForResponse("rdy", 2000))
            {
                AddText("Bootloader failed to boot! Aborting...");
                return false;
            }
            else
                AddText("Bootloader booted successfully!");

            return true;

        }
        /// <summary>
        /// Sends five bytes: *, x, the address with bit 0 cleared, then the high and low bytes of
        /// SubAddr. Bits above 15 are dropped, so 0x12345 goes out as 23 45.
        /// </summary>
        public Boolean Star_x(byte i2caddr, uint SubAddr)
        {
            Byte[] CmdByte = new byte[5];
            if(_Port == null)
                return false;
            //What is being sent is "*x"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'x';
                CmdByte[2] = (byte)(i2caddr & 0xFE);
                CmdByte[3] = (byte)(SubAddr >> 8);
                CmdByte[4] = (byte)(SubAddr);
                _Port.Write(CmdByte, 0, CmdByte.Length);
            }

            catch
            {
                return false;
            }

            return true;

        }
        
        /// <summary>
        /// Sends the low 24 bits, high byte first: 0x123456 goes out as 12 34 56, and 0x01000005 as
        /// 00 00 05.
        /// </summary>
        public Boolean Star_y(uint DataWord)
        {
            Byte[] CmdByte = new byte[5];
            if(_Port == null)
                return false;
            //What is being sent is "*y"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'y';
                CmdByte[2] = (byte)(DataWord >> 16);
                CmdByte[3] = (byte)(DataWord >> 8);
                CmdByte[4] = (byte)(DataWord);
                _Port.Write(CmdByte, 0, CmdByte.Length);
            }

            catch
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// Parses hex text and sends it the same way as the uint overload. Text shorter than three
        /// characters returns false. Text that is not hex throws from Convert, which is outside the
        /// try, so the exception reaches the caller.
        /// </summary>
        public Boolean Star_y(string DataWord)
        {
            if(_Port == null)
                return false;
            Byte[] CmdByte = new byte[5];
            if (DataWord.Length < 3)
                return false;
            uint wordValue = Convert.ToUInt32(DataWord, 16);
            //What is being sent is "*y"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'y';
                CmdByte[2] = (byte)((wordValue >> 16) & 0xff);
                CmdByte[3] = (byte)((wordValue >> 8) & 0xff);
                CmdByte[4] = (byte)(wordValue & 0xff);
                _Port.Write(CmdByte, 0, CmdByte.Length);
            }

            catch
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// After *z, sleeps in 10 ms steps until BytesToWrite is zero, so callers begin their reply
        /// waits only after every queued byte has left the SerialPort buffer.
        /// </summary>
        public Boolean Star_z()
        {
            if (_Port == null)
                return false;
            Byte[] CmdByte = new byte[2];
            //What is being sent is "*z"
            try
            {
                CmdByte[0] = (byte)'*';
                CmdByte[1] = (byte)'z';
                _Port.Write(CmdByte, 0, CmdByte.Length);
                while (_Port.BytesToWrite != 0)
                    System.Threading.Thread.Sleep(10);
            }

            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Turns the time budget into attempts: 5000 ms gives 5000/200 = 25, and x runs from 0 to
        /// 25, so there are 26 reads with 300 ms sleeps between them. Each read can itself wait
        /// about 2.1 s. A failed read ends the loop at once, and a reply only has to contain the
        /// wanted text.
        /// </summary>
        public bool WaitForResponse(string desiredResponse, int mSec)
        {
            string result;
            mSec = mSec / 200;//wait between attempts
            AddText("Waiting for DAE to respond with " + desiredResponse + "' ...");
            for (int x = 0; x <= mSec; x++)
            {
                 if (!GetWord((byte)Instance.BootAdd, 0x0, out result))
                 {
                     break;
                }
                //should be ok!
                if (result.Contains(desiredResponse))
                {
                    AddText("Received " + desiredResponse + " from DAE");
                    return true;
                }
                System.Threading.Thread.Sleep(300);

            }

            AddText("Failed to respond with '" + desiredResponse + "'! Aborting...");
            return false;
        }
        //********* Read/Write USB Port

        public bool GetWord(byte i2cAddr, uint MemoryAddress, out string DspWord)
        {
            // Clears input, sends *R, then checks 21 times at 100 ms intervals, about 2.1 s in
            // all, for three bytes. Those bytes become three characters, and DspWord stays empty
            // on any failure.
            DspWord = "";

            if (_Port == null)
                return false;

            StringBuilder returnBytes = new StringBuilder(3);

            try
            {
                // Any bytes left in the input buffer would otherwise be read as the reply.
                _Port.DiscardInBuffer();
                if (!UsbReadCommand(i2cAddr, MemoryAddress))
                    return false;
                for (uint cnt = 0; cnt <= 20; cnt++)
                {
                    if (_Port.BytesToRead >= 3)
                    {
                        returnBytes.Append((char)_Port.ReadByte());
                        returnBytes.Append((char)_Port.ReadByte());
                        returnBytes.Append((char)_Port.ReadByte());
                        DspWord = returnBytes.ToString();
                       
                        return true;
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch  //timeout..shouldn't need to happen?
            {
                return false;
            }
            return false;
        }
        public bool GetWord(byte i2cAddr, uint MemoryAddress, out uint DspWord)
        {
            // Sends the same request but polls 11 times at 10 ms intervals, about 110 ms in all.
            // It builds a big-endian 24-bit value, so bytes 12 34 56 give 0x123456.
            DspWord = 0;

            if (_Port == null)
            {
                AddText("GetWord: Port connection not open!  Aborting...");
                return false;
            }

            try
            {
                _Port.DiscardInBuffer();
                if (!UsbReadCommand(i2cAddr, MemoryAddress))
                    return false;
                for (uint cnt = 0; cnt <= 10; cnt++)
                {
                    if (_Port.BytesToRead >= 3)
                    {
                        DspWord = (uint)(_Port.ReadByte() << 16);
                        DspWord += (UInt32)(_Port.ReadByte() << 8);
                        DspWord += (UInt32)_Port.ReadByte();
                        return true;
                    }

                    System.Threading.Thread.Sleep(10);  // for USB
                }
            }
            catch  //timeout..shouldn't need to happen?
            {
                AddText("GetWord: Failed to write to port!  Aborting...");
                return false;
            }

            return false;
        }


        /// <summary>
        /// Sends six bytes: *, R, BootAdd with bit 0 cleared, then bits 16-23, 8-15 and 0-7 of
        /// MemoryAddress.
        /// </summary>
        public bool UsbReadCommand(byte i2cAddress, uint MemoryAddress)
        {
            Byte[] sendbytes = new byte[6];
	        if(_Port == null)
		        return false;
	        try
	        {
		        sendbytes[0]=(byte)'*';
		        sendbytes[1]=(byte)'R';
		        sendbytes[2]=(byte)(BootAdd & 0xfe);
		        sendbytes[3]= (byte)(MemoryAddress >> 16);
		        sendbytes[4]=(byte)(MemoryAddress >> 8);
		        sendbytes[5]=(byte)MemoryAddress;
		        _Port.Write(sendbytes,0,sendbytes.Length);
	        }
	        catch	//timeout..shouldn't need to happen?
	        {
                return false;
            }
	        return true;
        }
        /// <summary>
        /// A field initializer creates it, so it already exists when the constructor body calls
        /// FetchDFUParameters.
        /// </summary>
        IFirmwareUpdate firmwareUpdate = new FirmwareUpdate();
        /// <summary>
        /// Filled by FetchDFUParameters. The constructor reads offsets 4 to 43 from it.
        /// </summary>
        public byte[] DFUReadBlock = new byte[2048];

        /// <summary>
        /// Accepts the chosen DFU file in three cases: Model reads FFFFFFFF, the file's VID and PID
        /// equal the unit's, or the unit has one of the four backup PIDs and the file name starts
        /// with the matching prefix. A file version that is not higher than the unit's asks before
        /// going on. The micro update and then the DSP load follow, and any exception is shown in a
        /// message box.
        /// </summary>
        private void btnProgram_Click(object sender, EventArgs e)
        {
            try
            {
                firmwareUpdate.OnFirmwareUpdateProgress -= FirmwareUpdateProgressHandler;  // once, however many clicks
                firmwareUpdate.OnFirmwareUpdateProgress += FirmwareUpdateProgressHandler;

                if (DialogResult.OK == dlgOpenFile.ShowDialog())
                {

                    ushort vid;
                    ushort pid;
                    ushort ver;
                    // The out parameters are always assigned when this returns normally, so vid,
                    // pid and ver are valid below.
                    MainForm.Instance.firmwareUpdate.ParseDFU_File(dlgOpenFile.FileName, out vid, out pid, out ver);
                    // Convert throws if the Model text is not hex, and the catch below then
                    // reports it.
                    bool updateCorrectSoftware = Convert.ToUInt32(txtModel.Text, 16) == 0xFFFFFFFF;     //"Full" selection - update regardless of detected PID
                    updateCorrectSoftware |= (vid == deviceVID && pid == devicePID); //update if correct PID
                    // Backup criteria
                    updateCorrectSoftware |= ((deviceVID == ValriVexVID && devicePID == FiX82PID) && Path.GetFileName(dlgOpenFile.FileName).StartsWith("FiX_82_"));
                    updateCorrectSoftware |= ((deviceVID == ValriVexVID && devicePID == TwK88PID) && Path.GetFileName(dlgOpenFile.FileName).StartsWith("TwK_88_"));
                    updateCorrectSoftware |= ((deviceVID == ValriVexVID && devicePID == TwKD8PID) && Path.GetFileName(dlgOpenFile.FileName).StartsWith("TwK_D8_"));
                    updateCorrectSoftware |= ((deviceVID == ValriVexVID && devicePID == FiX86PID) && Path.GetFileName(dlgOpenFile.FileName).StartsWith("FiX_86_"));


                    if (updateCorrectSoftware)
                    {
                        // check current versions
                        if (ver <= Convert.ToUInt32(txtFWVersion.Text, 16))
                        {
                            // A same or older version goes on only when the user answers Yes; No
                            // ends the click with nothing changed.
                            if (MessageBox.Show("Continue?", "Hardware Already contains the same or newer version", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                MainForm.Instance.firmwareUpdate.UpdateFirmware(dlgOpenFile.FileName, false);
                                // Progress reaches 100 only through FirmwareUpdateProgressHandler,
                                // whose Invoke calls run on this thread while DoEvents pumps
                                // messages.
                                while (Progress.Value != 100)
                                {
                                    Application.DoEvents();
                                }
                                lblMessage.Text = "Micro Programming complete, Rebooting";
                                for (int i = 0; i < 100; ++i)   // 5 seconds
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(50);
                                }
                                Application.DoEvents();

                                // MicroComplete turns the micro status green unless a failure
                                // report has already set it red. DAELoad then programs the DSP,
                                // and DAEComplete reports its status.
                                MicroComplete();
                                DAELoad();
                                DAEComplete();
                            }
                        }
                        else
                        {   // delay, because OnScreenMessage was leaving out the last message "Rebooting"

                            System.Threading.Thread.Sleep(50);
                            MainForm.Instance.firmwareUpdate.UpdateFirmware(dlgOpenFile.FileName, false);
                            while (Progress.Value != 100)
                            {
                                Application.DoEvents();
                            }
                            lblMessage.Text = "Micro Programming complete, Rebooting";
                            for (int i = 0; i < 100; ++i)   // 5 seconds
                            {
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(50);
                            }
                            Application.DoEvents();
                            MicroComplete();
                            DAELoad();
                            DAEComplete();
                        }
                    }
                    else
                    {   // Version corresponds to another device PID
                        // No update runs; only the message text changes.
                        lblMessage.Text = "DFU file is not compatible with this Model";
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
 
        }
        // if both programmings complete, or the only one complete, change the button color status
        private void MicroComplete()
        {
            // Red here comes only from a failed progress event, and any other color counts as
            // success. The 1 s sleep holds this message on screen before the DSP message replaces
            // it.
            if (!(btnMicroStatus.BackColor == Color.Red))  
            {
                btnMicroStatus.BackColor = Color.Green;
                lblMessage.Text = "Micro #1 Programming complete";
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
                lblMessage.Text = "DSP Programming in process";
            }
        }
        /// <summary>
        /// Shows green and the success text unless DAELoad has set the DSP status red.
        /// </summary>
        private void DAEComplete()
        {
            // if the DSP programming said successful..
            if (!(btnDSPStatus.BackColor == Color.Red))
            {
                 btnDSPStatus.BackColor = Color.Green;
                 lblMessage.Text = "All Programming Complete.  Congratulations.";
            }
            else
            {
                lblMessage.Text = "Error Programming DSP, Please exit and retry.";
            }

        }

        private void btnMassErase_Click(object sender, EventArgs e)
        {
            // Hands the whole erase to the firmwareUpdate object; this handler shows no result of
            // its own.
            firmwareUpdate.MassErase();
            return;
        }
        /// <summary>
        /// Can run on a worker thread. Invoke re-enters this same method on the UI thread, and the
        /// calling thread waits until that call finishes.
        /// </summary>
        private void FirmwareUpdateProgressHandler(object sender, FirmwareUpdateProgressEventArgs e)
        {
            // use invoke, since this is called from a different thread
            if (Progress.InvokeRequired)
            {
                this.Invoke(new EventHandler<FirmwareUpdateProgressEventArgs>(FirmwareUpdateProgressHandler), new object[] { sender, e });
                return;
            }

            lblMessage.Text = e.Message;
            // Percentage is cast to int, and a ProgressBar throws for values outside its range,
            // which is 0 to 100 unless changed.
            Progress.Value = (int)e.Percentage;


            if (e.Failed)
            {
                MessageBox.Show(e.Message, "Firmware update failed");
				btnMicroStatus.BackColor = Color.Red;
            }

        }

        private void DAELoad()
        {
            dlgOpenFile.FileName = dlgOpenFile.FileName.Substring(0, dlgOpenFile.FileName.Length - 4) + ".dsp";
            if (File.Exists(dlgOpenFile.FileName))
            {

                // eraseProgramVerify reads InputFile through ReadInputFile, so the path has to be
                // set before the call.
                InputFile = dlgOpenFile.FileName;
                int rc = eraseProgramVerify();
                if (rc != NO_ERROR)
                {
                    btnDSPStatus.BackColor = Color.Red;
                    return;
                }
            }
            else
            {
                lblMessage.Text = "Programming Aborted due to missing dsp programming file";
                System.Windows.Forms.MessageBox.Show("Required dsp update file not found.  Programming is incomplete!");
                btnDSPStatus.BackColor = Color.Red;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnProgram;
        private System.Windows.Forms.Button btnMassErase;
        private System.Windows.Forms.OpenFileDialog dlgOpenFile;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSerialNumber1;
        private System.Windows.Forms.TextBox txtFWVersion;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSerialNumber3;
        private System.Windows.Forms.TextBox txtSerialNumber2;
        private System.Windows.Forms.ListBox lstInfo;
        private System.Windows.Forms.Label lblPort;
        public System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.Button btnMicroStatus;
        public System.Windows.Forms.Button btnDSPStatus;
        public System.Windows.Forms.ProgressBar Progress;
        private System.Windows.Forms.TextBox txtSerialString;

        /// <summary>
        /// Designer layout. The three numeric serial boxes start hidden, so only the serial text
        /// shows. lblPort stays hidden until eraseProgramVerify fills it, and the file dialog lists
        /// .dfu files by default.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnMassErase = new System.Windows.Forms.Button();
            this.Progress = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtSerialString = new System.Windows.Forms.TextBox();
            this.txtSerialNumber3 = new System.Windows.Forms.TextBox();
            this.txtSerialNumber2 = new System.Windows.Forms.TextBox();
            this.txtSerialNumber1 = new System.Windows.Forms.TextBox();
            this.txtFWVersion = new System.Windows.Forms.TextBox();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lstInfo = new System.Windows.Forms.ListBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.btnMicroStatus = new System.Windows.Forms.Button();
            this.btnDSPStatus = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnProgram
            // 
            this.btnProgram.Location = new System.Drawing.Point(158, 24);
            this.btnProgram.Margin = new System.Windows.Forms.Padding(4);
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Size = new System.Drawing.Size(211, 38);
            this.btnProgram.TabIndex = 0;
            this.btnProgram.Text = "Program";
            this.btnProgram.UseVisualStyleBackColor = true;
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // btnMassErase
            // 
            this.btnMassErase.Location = new System.Drawing.Point(158, 172);
            this.btnMassErase.Margin = new System.Windows.Forms.Padding(4);
            this.btnMassErase.Name = "btnMassErase";
            this.btnMassErase.Size = new System.Drawing.Size(211, 38);
            this.btnMassErase.TabIndex = 11;
            this.btnMassErase.Text = "Mass Erase";
            this.btnMassErase.UseVisualStyleBackColor = true;
            this.btnMassErase.Click += new System.EventHandler(this.btnMassErase_Click);
            // 
            // Progress
            // 
            this.Progress.Location = new System.Drawing.Point(20, 73);
            this.Progress.Margin = new System.Windows.Forms.Padding(4);
            this.Progress.Name = "Progress";
            this.Progress.Size = new System.Drawing.Size(349, 33);
            this.Progress.TabIndex = 2;
            // 
            // lblMessage
            // 
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMessage.Location = new System.Drawing.Point(20, 125);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(349, 36);
            this.lblMessage.TabIndex = 3;
            // 
            // dlgOpenFile
            // 
            this.dlgOpenFile.Filter = "DFU files|*.dfu|All files|*.*";
            this.dlgOpenFile.Title = "Select DFU file";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtSerialString);
            this.groupBox1.Controls.Add(this.txtSerialNumber3);
            this.groupBox1.Controls.Add(this.txtSerialNumber2);
            this.groupBox1.Controls.Add(this.txtSerialNumber1);
            this.groupBox1.Controls.Add(this.txtFWVersion);
            this.groupBox1.Controls.Add(this.txtModel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(376, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(203, 159);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Unit Info";
            // 
            // txtSerialString
            // 
            this.txtSerialString.Font = new System.Drawing.Font("Arial", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSerialString.Location = new System.Drawing.Point(10, 102);
            this.txtSerialString.Name = "txtSerialString";
            this.txtSerialString.Size = new System.Drawing.Size(183, 22);
            this.txtSerialString.TabIndex = 8;
            // 
            // txtSerialNumber3
            // 
            this.txtSerialNumber3.Location = new System.Drawing.Point(110, 131);
            this.txtSerialNumber3.Name = "txtSerialNumber3";
            this.txtSerialNumber3.Size = new System.Drawing.Size(83, 22);
            this.txtSerialNumber3.TabIndex = 7;
            this.txtSerialNumber3.Visible = false;
            // 
            // txtSerialNumber2
            // 
            this.txtSerialNumber2.Location = new System.Drawing.Point(110, 103);
            this.txtSerialNumber2.Name = "txtSerialNumber2";
            this.txtSerialNumber2.Size = new System.Drawing.Size(83, 22);
            this.txtSerialNumber2.TabIndex = 6;
            this.txtSerialNumber2.Visible = false;
            // 
            // txtSerialNumber1
            // 
            this.txtSerialNumber1.Location = new System.Drawing.Point(110, 75);
            this.txtSerialNumber1.Name = "txtSerialNumber1";
            this.txtSerialNumber1.Size = new System.Drawing.Size(83, 22);
            this.txtSerialNumber1.TabIndex = 5;
            this.txtSerialNumber1.Visible = false;
            // 
            // txtFWVersion
            // 
            this.txtFWVersion.Location = new System.Drawing.Point(110, 47);
            this.txtFWVersion.Name = "txtFWVersion";
            this.txtFWVersion.Size = new System.Drawing.Size(83, 22);
            this.txtFWVersion.TabIndex = 4;
            // 
            // txtModel
            // 
            this.txtModel.Location = new System.Drawing.Point(110, 19);
            this.txtModel.Name = "txtModel";
            this.txtModel.Size = new System.Drawing.Size(83, 22);
            this.txtModel.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 17);
            this.label3.TabIndex = 2;
            this.label3.Text = "Serial Number";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 17);
            this.label2.TabIndex = 1;
            this.label2.Text = "FW Version";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Model";
            // 
            // lstInfo
            // 
            this.lstInfo.FormattingEnabled = true;
            this.lstInfo.ItemHeight = 16;
            this.lstInfo.Location = new System.Drawing.Point(595, 13);
            this.lstInfo.Name = "lstInfo";
            this.lstInfo.Size = new System.Drawing.Size(232, 148);
            this.lstInfo.TabIndex = 5;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(232, 3);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(81, 17);
            this.lblPort.TabIndex = 6;
            this.lblPort.Text = "--No COM--";
            this.lblPort.Visible = false;
            // 
            // btnMicroStatus
            // 
            this.btnMicroStatus.BackColor = System.Drawing.SystemColors.Control;
            this.btnMicroStatus.Enabled = false;
            this.btnMicroStatus.Location = new System.Drawing.Point(104, 7);
            this.btnMicroStatus.Name = "btnMicroStatus";
            this.btnMicroStatus.Size = new System.Drawing.Size(25, 25);
            this.btnMicroStatus.TabIndex = 7;
            this.btnMicroStatus.UseVisualStyleBackColor = false;
            // 
            // btnDSPStatus
            // 
            this.btnDSPStatus.BackColor = System.Drawing.SystemColors.Control;
            this.btnDSPStatus.Enabled = false;
            this.btnDSPStatus.Location = new System.Drawing.Point(104, 41);
            this.btnDSPStatus.Name = "btnDSPStatus";
            this.btnDSPStatus.Size = new System.Drawing.Size(25, 25);
            this.btnDSPStatus.TabIndex = 8;
            this.btnDSPStatus.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(56, 11);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 17);
            this.label4.TabIndex = 9;
            this.label4.Text = "Micro";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(56, 45);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(36, 17);
            this.label5.TabIndex = 10;
            this.label5.Text = "DSP";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(839, 220);
            this.Controls.Add(this.btnMassErase);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnDSPStatus);
            this.Controls.Add(this.btnMicroStatus);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.lstInfo);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.btnProgram);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "ValriVex Code Updater V0.03";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }


}
