// Stand-in for ST's DFU driver and the unit's micro in DFU mode, which this machine doesn't have.
// The micro's flash, from 0x08000000, is the file that MIMEVO_FLASH names; with no such variable
// or file there is no unit in DFU mode. The DFU requests are carried out on that flash (address
// pointer, page and mass erase, block writes and reads, the DFU states, error statuses) and the
// file is written back after every change, so that a later start sees what was programmed.
using System;
using System.IO;

namespace MimeVo
{
    public class DfuDevice
    {
        const uint FlashStart = 0x08000000;
        const int TransferSize = 2048;
        const int PageSize = 2048;
        const byte OK = 0x00, errADDRESS = 0x08, errUNKNOWN = 0x0E, errSTALLEDPKT = 0x0F;
        const byte dfuIDLE = 2, dfuDNLOAD_SYNC = 3, dfuDNBUSY = 4, dfuDNLOAD_IDLE = 5, dfuMANIFEST = 7, dfuUPLOAD_IDLE = 9, dfuERROR = 10;

        readonly string path;
        readonly byte[] flash;
        uint pointer = FlashStart;
        byte state = dfuIDLE, status = OK, pending = OK;
        ushort block;
        byte[] data;

        DfuDevice(string path)
        {
            this.path = path;
            flash = File.ReadAllBytes(path);
        }

        public static DfuDevice Open()
        {
            string path = Environment.GetEnvironmentVariable("MIMEVO_FLASH");
            return path != null && File.Exists(path) ? new DfuDevice(path) : null;
        }

        public void Dnload(ushort block, byte[] data)
        {
            if (state != dfuIDLE && state != dfuDNLOAD_IDLE)
            {
                Fail(errSTALLEDPKT);
                return;
            }
            this.block = block;
            this.data = data;
            state = dfuDNLOAD_SYNC;
        }

        public byte[] Upload(ushort block, int length)
        {
            long address = pointer + (long)(block - 2) * TransferSize;
            if ((state != dfuIDLE && state != dfuUPLOAD_IDLE) || block < 2)
                Fail(errSTALLEDPKT);
            else if (!InFlash(address, length))
                Fail(errADDRESS);
            else
            {
                state = dfuUPLOAD_IDLE;
                byte[] result = new byte[length];
                Array.Copy(flash, address - FlashStart, result, 0, length);
                return result;
            }
            return new byte[0];
        }

        // The first GETSTATUS after a DNLOAD carries it out and answers dfuDNBUSY; the next one
        // answers how it went. A DNLOAD of length 0 leaves DFU mode: the micro resets.
        public byte[] GetStatus()
        {
            if (state == dfuDNLOAD_SYNC)
            {
                pending = Execute();
                state = data.Length == 0 ? dfuMANIFEST : dfuDNBUSY;
            }
            else if (state == dfuDNBUSY)
            {
                status = pending;
                state = status == OK ? dfuDNLOAD_IDLE : dfuERROR;
            }
            return new byte[] { status, 10, 0, 0, state, 0 };
        }

        public void ClrStatus()
        {
            if (state == dfuERROR)
            {
                state = dfuIDLE;
                status = OK;
            }
        }

        public void Abort()
        {
            if (state == dfuDNLOAD_IDLE || state == dfuUPLOAD_IDLE)
                state = dfuIDLE;
        }

        byte Execute()
        {
            if (data.Length == 0)
                return OK;
            long address;
            if (block == 0)
            {
                if (data.Length == 1 && data[0] == 0x41)
                {
                    Erase(0, flash.Length);  // mass erase
                    return OK;
                }
                if (data.Length != 5 || (data[0] != 0x21 && data[0] != 0x41))
                    return errUNKNOWN;
                address = BitConverter.ToUInt32(data, 1);
                if (!InFlash(address, 1))
                    return errADDRESS;
                if (data[0] == 0x21)
                    pointer = (uint)address;
                else
                    Erase((address - FlashStart) / PageSize * PageSize, PageSize);
                return OK;
            }
            if (block == 1)
                return errUNKNOWN;
            address = pointer + (long)(block - 2) * TransferSize;
            if (!InFlash(address, data.Length))
                return errADDRESS;
            // Programming flash can only clear bits: what was not erased first keeps its zeros.
            for (int i = 0; i < data.Length; i++)
                flash[address - FlashStart + i] &= data[i];
            File.WriteAllBytes(path, flash);
            return OK;
        }

        void Erase(long offset, int length)
        {
            for (long i = offset; i < offset + length && i < flash.Length; i++)
                flash[i] = 0xFF;
            File.WriteAllBytes(path, flash);
        }

        bool InFlash(long address, int length)
        {
            return address >= FlashStart && address + length <= FlashStart + flash.Length;
        }

        void Fail(byte error)
        {
            status = error;
            state = dfuERROR;
        }
    }
}
