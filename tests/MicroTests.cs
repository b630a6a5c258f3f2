/*
 * Each test builds a fresh 64 KiB flash image in its own temporary directory and names it in
 * MIMEVO_FLASH, where DfuDevice.Open finds the unit in DFU mode. DfuSe files are built byte by
 * byte. FirmwareUpdate is driven directly, and MainForm through reflection on its private members.
 * The checks read the image file back or look at a newly built form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The DSP tests share the one unit that stubs/unit.sh attaches.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MimeVo.Tests
{
    public class MicroTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string flash;

        public MicroTests()
        {
            Directory.CreateDirectory(dir);
            flash = Path.Combine(dir, "flash.bin");
            // 0x10000 bytes map flash from 0x08000000 to 0x0800FFFF; every byte starts at 0xFF, on
            // which a block write's AND leaves exactly the data written.
            byte[] image = Enumerable.Repeat((byte)0xFF, 0x10000).ToArray();
            image[0x8000] = 0x5A;  // in a page that no element covers
            // Offset 0xF800 is address 0x0800F800, the block FetchDFUParameters uploads.
            ParameterBlock(0x102).CopyTo(image, 0xF800);
            File.WriteAllBytes(flash, image);
            Environment.SetEnvironmentVariable("MIMEVO_FLASH", flash);
        }

        public void Dispose()
        {
            // With the variable gone, DfuDevice.Open returns null again.
            Environment.SetEnvironmentVariable("MIMEVO_FLASH", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// PID sits at offset 4, VID at 6, the serial at 8 and a 32-bit version at 40; with version
        /// 0x102 a form shows model 2BD400E2 and version 00000102.
        /// </summary>
        static byte[] ParameterBlock(uint version)
        {
            byte[] block = new byte[2048];
            BitConverter.GetBytes((ushort)0xE2).CopyTo(block, 4);
            BitConverter.GetBytes((ushort)0x2BD4).CopyTo(block, 6);
            Encoding.ASCII.GetBytes("SN-0001-ABCDEFGH").CopyTo(block, 8);
            BitConverter.GetBytes(version).CopyTo(block, 40);
            return block;
        }

        // A DfuSe file with one target holding the elements, for VID 0x2BD4, PID 0xE2, version 0x0103.
        string Dfu(params (uint Address, byte[] Data)[] elements)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            // The 11-byte prefix: DfuSe, a format byte, the image size at offset 6 (patched below)
            // and the target count at 10, which WriteFlash reads as file[10].
            writer.Write(Encoding.ASCII.GetBytes("DfuSe\x01"));
            writer.Write(0);
            writer.Write((byte)1);
            // Signature with alternate setting 0, a 4-byte flag and 255 name bytes make 266; then
            // come the target size and the element count, which lands at 270, where WriteFlash
            // looks.
            writer.Write(Encoding.ASCII.GetBytes("Target\0"));
            writer.Write(0);
            writer.Write(new byte[255]);
            writer.Write(elements.Sum(e => 8 + e.Data.Length));
            writer.Write(elements.Length);
            foreach (var element in elements)
            {
                writer.Write(element.Address);
                writer.Write(element.Data.Length);
                writer.Write(element.Data);
            }
            // The image size covers the prefix and everything after it, and goes back into offset
            // 6.
            uint imageSize = (uint)body.Length;
            writer.Seek(6, SeekOrigin.Begin);
            writer.Write(imageSize);
            writer.Seek(0, SeekOrigin.End);
            // The 16-byte suffix with the CRC holds version 0x0103, PID 0x00E2 and VID 0x2BD4,
            // little-endian, then UFD and the length; ParseDFU_File reads them at its start, +2
            // and +4.
            writer.Write(new byte[] { 0x03, 0x01, 0xE2, 0x00, 0xD4, 0x2B, 0x1A, 0x01, (byte)'U', (byte)'F', (byte)'D', 16 });
            uint crc = 0xFFFFFFFF;
            // Bit-serial form of FirmwareUpdate.Crc over every byte before the CRC, with no final
            // inversion.
            foreach (byte b in body.ToArray())
                for (int bit = 0, x = b; bit < 8; bit++, x >>= 1)
                    crc = ((crc ^ (uint)x) & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            writer.Write(crc);
            string path = Path.Combine(dir, "FiX_82_103.dfu");
            File.WriteAllBytes(path, body.ToArray());
            return path;
        }

        /// <summary>
        /// Waits up to 30 seconds for the event at 100 that ends every Run; UpdateFirmware's work
        /// reports from another thread, and its first event at 0 is ignored.
        /// </summary>
        static FirmwareUpdateProgressEventArgs RunToTheEnd(Action<IFirmwareUpdate> start)
        {
            IFirmwareUpdate update = new FirmwareUpdate();
            FirmwareUpdateProgressEventArgs end = null;
            ManualResetEvent done = new ManualResetEvent(false);
            update.OnFirmwareUpdateProgress += (sender, e) => { if (e.Percentage == 100) { end = e; done.Set(); } };
            start(update);
            Assert.True(done.WaitOne(30000));
            return end;
        }

        internal static string Text(MainForm form, string control)
        {
            return ((Control)typeof(MainForm).GetField(control, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text;
        }

        [Fact]
        public void ProgramWritesTheElementsAndTheNextStartShowsTheNewVersion()
        {
            // 5000 bytes span the pages at 0x08000000, 0x08000800 and 0x08001000 (the last page
            // holds 904 bytes), so page erase stays clear of the marker at 0x08008000.
            byte[] code = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            // The second element rewrites the parameter block with version 0x103 for the next form
            // to read.
            string dfu = Dfu((0x08000000, code), (0x0800F800, ParameterBlock(0x103)));
            using (MainForm form = new MainForm())
            {
                Assert.Equal("2BD400E2", Text(form, "txtModel"));
                Assert.Equal("00000102", Text(form, "txtFWVersion"));
                Assert.Equal("SN-0001-ABCDEFGH", Text(form, "txtSerialString"));
            }

            ushort vid = 0, pid = 0, ver = 0;
            FirmwareUpdateProgressEventArgs end = RunToTheEnd(update =>
            {
                update.ParseDFU_File(dfu, out vid, out pid, out ver);
                update.UpdateFirmware(dfu, false);
            });
            Assert.False(end.Failed, end.Message);
            Assert.Equal(new ushort[] { 0x2BD4, 0xE2, 0x103 }, new[] { vid, pid, ver });
            byte[] image = File.ReadAllBytes(flash);
            Assert.Equal(code, image.Take(code.Length));
            // Without mass erase, only the pages the elements cover are cleared, so the marker
            // survives.
            Assert.Equal(0x5A, image[0x8000]);
            using (MainForm form = new MainForm())
                Assert.Equal("00000103", Text(form, "txtFWVersion"));
        }

        [Theory]
        [InlineData(false, "No unit in DFU mode")]
        [InlineData(true, "errADDRESS")]
        public void AFailedUpdateEndsAt100WithTheReason(bool unit, string reason)
        {
            string dfu = Dfu((0x08010000, new byte[16]));  // just past the 64 KiB flash
            if (!unit)
                File.Delete(flash);
            // With no file, Open returns null and Run throws IOException; with a unit, the page
            // erase at 0x08010000 falls outside flash and the micro answers errADDRESS.
            FirmwareUpdateProgressEventArgs end = RunToTheEnd(update => update.UpdateFirmware(dfu, false));
            Assert.True(end.Failed);
            Assert.Contains(reason, end.Message);
        }

        [Theory]
        [InlineData(0, "prefix")]
        [InlineData(-8, "suffix")]
        [InlineData(-1, "CRC")]
        public void ParseRefusesADamagedFile(int at, string reason)
        {
            string dfu = Dfu((0x08000000, new byte[16]));
            byte[] file = File.ReadAllBytes(dfu);
            // 0 breaks the D of the prefix, -8 the U of UFD and -1 the last CRC byte; each check
            // runs before the next, so the first broken one names the reason.
            file[at < 0 ? file.Length + at : at] ^= 0xFF;
            File.WriteAllBytes(dfu, file);
            ushort vid, pid, ver;
            InvalidDataException ex = Assert.Throws<InvalidDataException>(() => new FirmwareUpdate().ParseDFU_File(dfu, out vid, out pid, out ver));
            Assert.Contains(reason, ex.Message);
        }

        [Fact]
        public void MassEraseButtonLeavesTheFlashAllFF()
        {
            using (MainForm form = new MainForm())
            {
                Button button = (Button)typeof(MainForm).GetField("btnMassErase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // OnClick is protected, so reflection raises the click as a user would.
                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
            }
            // Mass erase clears the whole image, the marker and the parameter block included.
            Assert.True(File.ReadAllBytes(flash).All(b => b == 0xFF));
        }
    }
}
