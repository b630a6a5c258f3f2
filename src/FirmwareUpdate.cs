using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace MimeVo
{
    public class FirmwareUpdateProgressEventArgs : EventArgs
    {
        public double Percentage;
        public string Message;
        public bool Failed;

        public FirmwareUpdateProgressEventArgs(double percentage, string message, bool failed)
        {
            Percentage = percentage;
            Message = message;
            Failed = failed;
        }
    }

    public interface IFirmwareUpdate
    {
        event EventHandler<FirmwareUpdateProgressEventArgs> OnFirmwareUpdateProgress;
        void FetchDFUParameters(byte[] block);
        void ParseDFU_File(string path, out ushort vid, out ushort pid, out ushort ver);
        void UpdateFirmware(string path, bool massErase);
        void MassErase();
    }

    /// <summary>
    /// Programs the micro in DFU mode with ST's DfuSe extensions: DNLOAD block 0 carries the
    /// commands (0x21 sets the address pointer, 0x41 erases), DNLOAD and UPLOAD blocks 2 and up
    /// move 2048 bytes each from the address pointer on.
    /// </summary>
    public class FirmwareUpdate : IFirmwareUpdate
    {
        const int TransferSize = 2048;  // also the size of a flash page
        const uint FlashStart = 0x08000000;
        /// <summary>
        /// The unit's parameter block (PID, VID, serial, FW version) is one transfer at this address.
        /// </summary>
        const uint ParameterBlockAddress = 0x0800F800;
        const byte dfuDNBUSY = 4;
        const byte dfuERROR = 10;
        static readonly string[] StatusNames = { "OK", "errTARGET", "errFILE", "errWRITE", "errERASE", "errCHECK_ERASED", "errPROG", "errVERIFY",
            "errADDRESS", "errNOTDONE", "errFIRMWARE", "errVENDOR", "errUSBR", "errPOR", "errUNKNOWN", "errSTALLEDPKT" };

        public event EventHandler<FirmwareUpdateProgressEventArgs> OnFirmwareUpdateProgress;

        public void FetchDFUParameters(byte[] block)
        {
            DfuDevice device = DfuDevice.Open();
            if (device == null)
                return;  // no unit in DFU mode: the block stays as it is
            Command(device, 0x21, ParameterBlockAddress);
            device.Abort();  // UPLOAD starts from dfuIDLE
            byte[] data = device.Upload(2, TransferSize);
            Status(device);
            device.Abort();
            Array.Copy(data, block, Math.Min(data.Length, block.Length));
        }

        public void ParseDFU_File(string path, out ushort vid, out ushort pid, out ushort ver)
        {
            byte[] file = File.ReadAllBytes(path);
            if (file.Length < 11 + 16 || Encoding.ASCII.GetString(file, 0, 5) != "DfuSe")
                throw new InvalidDataException("Not a DfuSe file: the \"DfuSe\" prefix is missing");
            int suffix = file.Length - 16;
            if (Encoding.ASCII.GetString(file, suffix + 8, 3) != "UFD")
                throw new InvalidDataException("Not a DfuSe file: the \"UFD\" suffix is missing");
            if (Crc(file, file.Length - 4) != BitConverter.ToUInt32(file, file.Length - 4))
                throw new InvalidDataException("The DFU file is damaged: its CRC does not match");
            ver = BitConverter.ToUInt16(file, suffix);
            pid = BitConverter.ToUInt16(file, suffix + 2);
            vid = BitConverter.ToUInt16(file, suffix + 4);
        }

        public void UpdateFirmware(string path, bool massErase)
        {
            // This first event comes on the caller's thread, so a bar left at 100 by an earlier run
            // is back at 0 before the form starts waiting for 100.
            Report(0, "Updating the micro", false);
            new Thread(() => Run(device => WriteFlash(device, path, massErase), "Micro programming complete")).Start();
        }

        public void MassErase()
        {
            Run(device => Dnload(device, 0, new byte[] { 0x41 }), "Mass erase complete");
        }

        // Every run ends with an event at 100, Failed with the reason when it did not get through.
        void Run(Action<DfuDevice> work, string done)
        {
            try
            {
                DfuDevice device = DfuDevice.Open();
                if (device == null)
                    throw new IOException("No unit in DFU mode found");
                work(device);
                Report(100, done, false);
            }
            catch (Exception ex)
            {
                Report(100, ex.Message, true);
            }
        }

        void WriteFlash(DfuDevice device, string path, bool massErase)
        {
            ushort vid, pid, ver;
            ParseDFU_File(path, out vid, out pid, out ver);
            byte[] file = File.ReadAllBytes(path);
            // Each element: its flash address, where its data starts in the file, and its size.
            var elements = new List<(uint Address, int Offset, int Size)>();
            int offset = 11;
            for (int target = 0; target < file[10]; target++)
            {
                int count = BitConverter.ToInt32(file, offset + 270);
                offset += 274;
                for (int i = 0; i < count; i++)
                {
                    int size = BitConverter.ToInt32(file, offset + 4);
                    elements.Add((BitConverter.ToUInt32(file, offset), offset + 8, size));
                    offset += 8 + size;
                }
            }

            Report(1, "Erasing", false);
            if (massErase)
                Dnload(device, 0, new byte[] { 0x41 });
            else
                foreach (var element in elements)
                    for (uint page = element.Address - element.Address % TransferSize; page < element.Address + element.Size; page += TransferSize)
                        Command(device, 0x41, page);

            int total = 0, written = 0;
            foreach (var element in elements)
                total += element.Size;
            foreach (var element in elements)
            {
                Command(device, 0x21, element.Address);
                for (int n = 0; n * TransferSize < element.Size; n++)
                {
                    byte[] block = new byte[Math.Min(TransferSize, element.Size - n * TransferSize)];
                    Array.Copy(file, element.Offset + n * TransferSize, block, 0, block.Length);
                    Dnload(device, (ushort)(n + 2), block);
                    written += block.Length;
                    Report(10 + 89.0 * written / total, "Writing 0x" + (element.Address + n * TransferSize).ToString("X8"), false);
                }
            }

            // Leaving DFU mode: the address pointer, a DNLOAD of length 0, then the GETSTATUS that
            // starts the manifestation; the micro resets into its application.
            Command(device, 0x21, FlashStart);
            device.Dnload(0, new byte[0]);
            device.GetStatus();
        }

        static void Command(DfuDevice device, byte command, uint address)
        {
            byte[] data = new byte[5];
            data[0] = command;
            BitConverter.GetBytes(address).CopyTo(data, 1);
            Dnload(device, 0, data);
        }

        static void Dnload(DfuDevice device, ushort block, byte[] data)
        {
            device.Dnload(block, data);
            Status(device);
        }

        // GETSTATUS until the micro is no longer busy; an error status is cleared and thrown.
        static void Status(DfuDevice device)
        {
            byte[] status = device.GetStatus();
            while (status[4] == dfuDNBUSY)
            {
                Thread.Sleep(status[1] | status[2] << 8 | status[3] << 16);
                status = device.GetStatus();
            }
            if (status[4] == dfuERROR)
            {
                device.ClrStatus();
                throw new IOException("The micro answered " + StatusNames[status[0] & 0x0F]);
            }
        }

        // DfuSe's file CRC: CRC-32 (reflected 0xEDB88320, start 0xFFFFFFFF) with no final inversion.
        static uint Crc(byte[] data, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return crc;
        }

        void Report(double percentage, string message, bool failed)
        {
            OnFirmwareUpdateProgress?.Invoke(this, new FirmwareUpdateProgressEventArgs(percentage, message, failed));
        }
    }
}
