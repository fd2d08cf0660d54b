/*
 * Runs the built MG400 program as a separate process to update the mouse firmware. It uses a
 * private copy of the build, a firmware.dld built here from known blocks, and a bus folder that
 * holds the mouse when requested. The exit code tells which way the update went. After a good
 * update, the flash file in the mouse folder must hold the blocks in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts MG400 as its user does, with firmware.dld beside it and a simulated bus holding the
    /// mouse, and reads its exit code and the blocks the bootloader kept.
    /// </summary>
    public class MG400Tests
    {
        const string Key = "0102030405060708";

        static byte[] Block(int n)
        {
            // Block n is 64 bytes counting up from n*7, wrapping at 256. Block(0) is 0..63, which
            // sums to 2016, so its checksum byte is 0xE0.
            return Enumerable.Range(0, 64).Select(i => (byte)(n * 7 + i)).ToArray();
        }

        static string Dld(int blocks, bool badChecksum)
        {
            // The file is a header line, one line per block, and an end line, each starting with a
            // record tag followed by Key.
            var dld = new StringBuilder("FF38" + Key + "\r\n");
            for (int n = 0; n < blocks; n++)
            {
                // The checksum is the block's byte sum kept to one byte. With badChecksum, block
                // 1's sum is off by one.
                byte sum = (byte)(Block(n).Sum(b => b) + (badChecksum && n == 1 ? 1 : 0));
                // A block line holds the block number as four hex digits, the 64 bytes as 128 hex
                // digits, the checksum byte and 00.
                dld.Append("FF39" + Key + n.ToString("X4") + BitConverter.ToString(Block(n)).Replace("-", "") + sum.ToString("X2") + "00\r\n");
            }
            return dld.Append("FF3B" + Key + "\r\n").ToString();
        }

        static int Update(string dld, bool mouse, out string dir)
        {
            dir = Run.CopyOf("005_MG400/src/bin/Debug/net48");
            if (mouse)
                Directory.CreateDirectory(Path.Combine(dir, "bus/HID_0B05_1654"));
            if (dld != null)
                File.WriteAllText(Path.Combine(dir, "firmware.dld"), dld);
            // The mouse folder and firmware.dld are set up before the run, and CYUSB_BUS points
            // the program at this copy's bus.
            return Run.Wait(dir, "MG400.exe", "", 120, "CYUSB_BUS", Path.Combine(dir, "bus"));
        }

        [Fact]
        public void GoodFirmwareIsWrittenToTheMouse()
        {
            string dir;
            // A good update exits with 1, and the flash then holds exactly the three blocks in
            // order.
            Assert.Equal(1, Update(Dld(3, false), true, out dir));
            byte[] flash = File.ReadAllBytes(Path.Combine(dir, "bus/HID_0B05_1654/flash.bin"));
            Assert.Equal(Block(0).Concat(Block(1)).Concat(Block(2)).ToArray(), flash);
        }

        [Fact]
        public void BadChecksumFailsTheUpdate()
        {
            string dir;
            // One wrong checksum makes the program exit with 17.
            Assert.Equal(17, Update(Dld(3, true), true, out dir));
        }

        [Fact]
        public void MissingFirmwareOrMouseEndsAtOnce()
        {
            string dir;
            // No firmware.dld gives 18, and no mouse folder gives 19.
            Assert.Equal(18, Update(null, true, out dir));
            Assert.Equal(19, Update(Dld(1, false), false, out dir));
            // Reuses the last copy (firmware present, no mouse) and expects -x to exit with 0.
            Assert.Equal(0, Run.Wait(dir, "MG400.exe", "-x", 60));
        }
    }
}
