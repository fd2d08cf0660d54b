using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts "mono BelraRix.exe -s" once, its stand-ins reading the files of Dir.
    /// </summary>
    public class BelraRixServer : IDisposable
    {
        /// <summary>
        /// Every test writes its input files here (images, samples.f32, toasts, media,
        /// power_supply), and the program reads the same files through the environment names given
        /// below.
        /// </summary>
        public readonly string Dir = Run.CopyOf("006_BelraRix/src/bin/Debug/net48");
        private readonly Process process;

        public BelraRixServer()
        {
            foreach (string family in new[] { "ASUS", "BRIVERIA" })
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), family, "ArmourySDK", "Keyboard"));
            process = Run.Start(Dir, "BelraRix.exe", "-s",
                "BASS_SAMPLES", Path.Combine(Dir, "samples.f32"), "WINRT_NOTIFICATIONS", Path.Combine(Dir, "toasts"),
                "WINRT_MEDIA", Path.Combine(Dir, "media"), "WIN32_POWER_SUPPLY", Path.Combine(Dir, "power_supply"));
            // Polls up to 100 times, 200 ms apart (about 20 s plus connect time), until a
            // connection succeeds; the probe connection is closed at once.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", 8885).Close(); return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            throw new TimeoutException("BelraRix does not listen on 8885");
        }

        public void Dispose()
        {
            // xUnit disposes a class fixture after the last test of the class, so the shared
            // server runs until then.
            process.Kill();
        }
    }

    /// <summary>
    /// xUnit builds one BelraRixServer for all tests here, so they share one process and one Dir;
    /// files a test writes there stay for the tests that follow.
    /// </summary>
    public class BelraRixTests : IClassFixture<BelraRixServer>
    {
        private readonly BelraRixServer server;

        public BelraRixTests(BelraRixServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// One TCP connection per Client; an answer ends at the first '&lt;/root&gt;', and bytes
        /// after it wait in pending for the next Read.
        /// </summary>
        class Client : IDisposable
        {
            private readonly TcpClient tcp = new TcpClient("127.0.0.1", 8885);
            private string pending = "";

            public void Send(string xml)
            {
                byte[] data = Encoding.UTF8.GetBytes(xml);
                tcp.GetStream().Write(data, 0, data.Length);
            }

            /// <summary>The next answer, or null when none comes within the time.</summary>
            public string Read(int ms = 10000)
            {
                tcp.ReceiveTimeout = ms;
                var buf = new byte[65536];
                while (!pending.Contains("</root>"))
                {
                    int n;
                    // A read that outlasts ReceiveTimeout throws IOException, which becomes null.
                    try { n = tcp.GetStream().Read(buf, 0, buf.Length); }
                    catch (IOException) { return null; }
                    // Zero bytes means the server closed the connection.
                    if (n == 0) return null;
                    pending += Encoding.UTF8.GetString(buf, 0, n);
                }
                // 7 is the length of '</root>', so the tag stays in the answer: pending
                // '<root>a</root><ro' gives '<root>a</root>' and keeps '<ro'.
                int end = pending.IndexOf("</root>") + 7;
                string answer = pending.Substring(0, end);
                pending = pending.Substring(end);
                return answer;
            }

            public string Ask(string xml)
            {
                Send(xml);
                return Read();
            }

            public void Dispose()
            {
                tcp.Close();
            }
        }

        static string Node(string answer, string name)
        {
            // Takes the first, shortest match; '.' stops at a line break, so a value spanning
            // lines gives null, as do a null answer and a missing node. The name goes into the
            // pattern unescaped.
            var m = Regex.Match(answer ?? "", "<" + name + ">(.*?)</" + name + ">");
            return m.Success ? m.Groups[1].Value : null;
        }

        static string Cmd(int id, string nodes)
        {
            // nodes must start with the pid value and its closing tag: Cmd(1, "2</pid>") gives
            // <root><command_id>1</command_id><vid>2821</vid><pid>2</pid></root>. 2821 is 0x0B05
            // in decimal.
            return "<root><command_id>" + id + "</command_id><vid>2821</vid><pid>" + nodes + "</root>";
        }

        static byte[] Binary(string answer)
        {
            // Backslashes become '/' so a Windows-style path also opens where only '/' separates
            // folders.
            return File.ReadAllBytes(Node(answer, "binary_path").Replace('\\', '/'));
        }

        /// <summary>A GIF of 2x2 frames in a 4-colour palette, the frame delays in hundredths.</summary>
        static string Gif(string path, int[][] frames, int[] delays)
        {
            var gif = new List<byte>(Encoding.ASCII.GetBytes("GIF89a"));
            // Logical screen 2x2, then 0xF1: a global table of 4 colours (size field 1 gives 2 to
            // the power 2). After background and aspect bytes come colours 0 to 3: black, 40 40
            // 40, 80 80 80 and FF FF FF.
            gif.AddRange(new byte[] { 2, 0, 2, 0, 0xF1, 0, 0, 0, 0, 0, 0x40, 0x40, 0x40, 0x80, 0x80, 0x80, 0xFF, 0xFF, 0xFF });
            // Application extension NETSCAPE2.0 with loop count 0, which means loop forever.
            gif.AddRange(new byte[] { 0x21, 0xFF, 11 }.Concat(Encoding.ASCII.GetBytes("NETSCAPE2.0")).Concat(new byte[] { 3, 1, 0, 0, 0 }));
            for (int f = 0; f < frames.Length; f++)
            {
                // Graphic control extension carrying only the delay's low byte, so delays above
                // 255 wrap; then a 2x2 image descriptor at 0,0 with no local table, and LZW
                // minimum code size 2, which makes clear 4, end 5 and codes 3 bits wide.
                gif.AddRange(new byte[] { 0x21, 0xF9, 4, 0, (byte)delays[f], 0, 0, 0, 0x2C, 0, 0, 0, 0, 2, 0, 2, 0, 0, 2 });
                // Each pixel goes out as a clear code and its colour, 3 bits each, so no table grows.
                var bits = new List<int>();
                foreach (int p in frames[f]) { bits.Add(4); bits.Add(p); }
                bits.Add(5);
                // Codes are packed least significant bit first; four pixels make 9 codes, 27 bits,
                // 4 bytes.
                var data = new byte[(bits.Count * 3 + 7) / 8];
                for (int i = 0; i < bits.Count; i++)
                    for (int b = 0; b < 3; b++)
                        if ((bits[i] >> b & 1) != 0) data[(i * 3 + b) / 8] |= (byte)(1 << ((i * 3 + b) % 8));
                // All data goes in one sub-block, whose length byte caps it at 255 bytes; the 0
                // after it ends the frame.
                gif.Add((byte)data.Length);
                gif.AddRange(data);
                gif.Add(0);
            }
            gif.Add(0x3B);
            File.WriteAllBytes(path, gif.ToArray());
            return path;
        }

        [Fact]
        public void ImagesConvertToHeaderAndPackedPixels()
        {
            string png = Path.Combine(server.Dir, "still.png");
            // Red is x*64 + y*16, so its top four bits are 0, 4, 8, 12 in row 0 and 1, 5, 9, 13 in
            // row 1.
            using (var bmp = new Bitmap(4, 2))
            {
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 2; y++)
                        bmp.SetPixel(x, y, Color.FromArgb(x * 64 + y * 16, 10, 200));
                bmp.Save(png, ImageFormat.Png);
            }
            // Delays of 20 and 0 hundredths; the animated answer checked last expects 200 ms for
            // the first frame and 100 ms for the second, each as two little-endian bytes after a
            // two-byte frame count.
            string gif = Gif(Path.Combine(server.Dir, "two.gif"), new[] { new[] { 0, 1, 2, 3 }, new[] { 3, 3, 0, 0 } }, new[] { 20, 0 });
            using (var client = new Client())
            {
                // Grey: the red channel's top four bits, two pixels a byte, the second pixel high.
                byte[] still = Binary(client.Ask(Cmd(8, "1</pid><image_path>" + png + "</image_path>")));
                // After four header bytes the rows come top first: 0x40 holds pixels 0 and 4, 0xC8
                // holds 8 and C, then 0x51 and 0xD9 for row 1.
                Assert.Equal(new byte[] { 0x01, 0x00, 0xE8, 0x03, 0x40, 0xC8, 0x51, 0xD9 }, still);

                // Two clients converting at once: each answer comes on its own connection.
                string big = Path.Combine(server.Dir, "big.png");
                // The 1200x1200 picture is sent first, so the second request arrives while the
                // first may still be converting; each Read then waits up to 30 s.
                using (var bmp = new Bitmap(1200, 1200))
                    bmp.Save(big, ImageFormat.Png);
                using (var other = new Client())
                {
                    client.Send(Cmd(8, "1</pid><image_path>" + big + "</image_path>"));
                    other.Send(Cmd(8, "1</pid><image_path>" + png + "</image_path>"));
                    Assert.NotNull(client.Read(30000));
                    Assert.NotNull(other.Read(30000));
                }

                string rgbAnswer = client.Ask(Cmd(9, "4</pid><image_path>" + png + "</image_path>"));
                Assert.Equal("9", Node(rgbAnswer, "command_id"));
                byte[] rgb = Binary(rgbAnswer);
                // Four header bytes plus 3 for each of the 8 pixels; bytes 7 to 9 are pixel 1, at
                // x 1 and y 0 in row order, so red is 64.
                Assert.Equal(4 + 8 * 3, rgb.Length);
                Assert.Equal(new byte[] { 64, 10, 200 }, rgb.Skip(4 + 3).Take(3).ToArray());
                // Animated: frame count, each frame's ms, then the frames' red, green, blue.
                Assert.Equal(new byte[] { 2, 0, 200, 0, 100, 0, 0, 0, 0, 0x40, 0x40, 0x40, 0x80, 0x80, 0x80, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0 }, Binary(client.Ask(Cmd(10, "4</pid><image_path>" + gif + "</image_path>"))));
            }
        }

        [Fact]
        public void SpectrumStreamsLevelsUntilSwitchedOff()
        {
            // A sine on FFT bin 64 (32 samples a period) at amplitude 0.05: band 19 holds bins 56 to 70.
            File.WriteAllBytes(Path.Combine(server.Dir, "samples.f32"), Enumerable.Range(0, 16384)
                .SelectMany(i => BitConverter.GetBytes((float)(0.05 * Math.Sin(2 * Math.PI * i / 32)))).ToArray());
            using (var client = new Client())
            {
                string frame = client.Ask(Cmd(2, "2</pid><switch>1</switch>"));
                // A zero level arrives as the reference &#x0;, turned back into a NUL so the
                // string holds one character per band.
                string levels = Node(frame, "spectrum").Replace("&#x0;", "\0");
                Assert.Equal(32, levels.Length);
                Assert.Equal(19, levels.IndexOf(levels.Max()));
                // 81 at amplitude 0.05, while band 0, far from bin 64, stays 0.
                Assert.Equal(81, (int)levels[19]);
                Assert.Equal(0, (int)levels[0]);

                client.Send(Cmd(2, "2</pid><switch>0</switch>"));
                string answer;
                // Frames keep streaming, so they are skipped until an answer without a spectrum
                // node; a timeout ends the loop with null, which fails the next assert.
                while ((answer = client.Read()) != null && Node(answer, "spectrum") != null) { }
                Assert.Equal("255", Node(answer, "command_id"));
            }
            // Louder, at amplitude 0.2: band 19 reaches 167, one character of that code.
            File.WriteAllBytes(Path.Combine(server.Dir, "samples.f32"), Enumerable.Range(0, 16384)
                .SelectMany(i => BitConverter.GetBytes((float)(0.2 * Math.Sin(2 * Math.PI * i / 32)))).ToArray());
            // Each pair is the command id sent and the command id expected once the stream stops;
            // each pair gets its own connection.
            foreach (var family in new[] { new[] { 2, 255 }, new[] { 3, 511 }, new[] { 4, 1023 } })
                using (var client = new Client())
                {
                    string loud = Node(client.Ask(Cmd(family[0], "2</pid><switch>1</switch>")), "spectrum").Replace("&#x0;", "\0");
                    Assert.Equal(167, (int)loud[19]);
                    client.Send(Cmd(family[0], "2</pid><switch>0</switch>"));
                    string answer;
                    while ((answer = client.Read()) != null && Node(answer, "spectrum") != null) { }
                    Assert.Equal(family[1].ToString(), Node(answer, "command_id"));
                }
        }

        [Fact]
        public void TextImageGrowsWithinTheFamilysMaximumArea()
        {
            // The 200 W's at font 12 are wider than any cap below, so each width checked is the
            // cap itself.
            string text = "<text>" + new string('W', 200) + "</text><image_width>64</image_width><image_height>16</image_height><font_size>12</font_size>";
            using (var client = new Client())
            {
                // Right to left: five screens less 20 px for the family, seven for M704, one for others.
                Assert.Equal(4 + 300 * 16 / 2, Binary(client.Ask(Cmd(5, "1</pid><direction>1</direction>" + text))).Length);
                Assert.Equal(4 + 64 * 16 / 2, Binary(client.Ask(Cmd(5, "99</pid><direction>1</direction>" + text))).Length);
                // Command 7 for pid 7: 7 x 64 - 20 = 428 columns.
                Assert.Equal(4 + 428 * 16 / 2, Binary(client.Ask(Cmd(7, "7</pid><direction>1</direction>" + text))).Length);
                // Top to bottom: five screens less 5 px of height (75, trimmed to even: 74).
                string down = client.Ask(Cmd(5, "2</pid><direction>0</direction>" + text));
                Assert.Equal("75", Node(down, "image_height"));
                // The answer reports height 75 while the pixels hold 74 rows: 4 + 64 x 74 / 2 =
                // 2372 bytes.
                Assert.Equal(4 + 64 * 74 / 2, Binary(down).Length);
                // Command 6 gives 3 bytes a pixel, at the same 300 px width.
                Assert.Equal(4 + 300 * 16 * 3, Binary(client.Ask(Cmd(6, "5</pid><direction>1</direction>" + text))).Length);
            }
        }

        [Fact]
        public void NotificationFlagsFollowTheToasts()
        {
            File.WriteAllText(Path.Combine(server.Dir, "toasts"), "Microsoft.WindowsAlarms_8wekyb3d8bbwe!App|Alarms|1\n");
            foreach (int cmd in new[] { 12, 13, 14 })
                using (var client = new Client())
                {
                    // Both flags are asked for, but only the alarm has a toast, so mail answers 0.
                    string answer = client.Ask(Cmd(cmd, "2</pid><switch>1</switch><cycle_time>200</cycle_time><notification_alarm>1</notification_alarm><notification_mail>1</notification_mail>"));
                    Assert.Equal("1", Node(answer, "notification_alarm"));
                    Assert.Equal("0", Node(answer, "notification_mail"));
                    client.Send(Cmd(cmd, "2</pid><switch>0</switch>"));
                }

            // A mail toast from the last second of a minute still counts on a tick just after it.
            DateTime now = DateTime.Now;
            // Within a minute's last four seconds, sleeps into the next minute, so the second
            // becomes 0 or 1.
            if (now.Second > 55)
            {
                Thread.Sleep((61 - now.Second) * 1000);
                now = DateTime.Now;
            }
            string toasts = Path.Combine(server.Dir, "toasts");
            File.WriteAllText(toasts, "Microsoft.Office.OUTLOOK.EXE.16|Outlook|2\n");
            // The write time is the current minute's last second, e.g. 12:00:59 when now is
            // 12:00:10, and becomes the toast's creation time.
            File.SetLastWriteTime(toasts, now.Date.AddHours(now.Hour).AddMinutes(now.Minute + 1).AddSeconds(-1));
            // One second past that minute: at 12:00:10 this is 51 s, so the tick lands at
            // 12:01:01; Read waits 5 s more.
            int cycle = (61 - now.Second) * 1000;
            using (var client = new Client())
            {
                client.Send(Cmd(14, "2</pid><switch>1</switch><cycle_time>" + cycle + "</cycle_time><notification_mail>1</notification_mail>"));
                Assert.Equal("1", Node(client.Read(cycle + 5000), "notification_mail"));
                client.Send(Cmd(14, "2</pid><switch>0</switch>"));
            }
        }

        [Fact]
        public void MusicInfoAnswersWhatIsPlaying()
        {
            File.WriteAllText(Path.Combine(server.Dir, "media"), "Song\nBand\n");
            using (var client = new Client())
            {
                string answer = client.Ask(Cmd(16, "4</pid><image_width>64</image_width><image_height>16</image_height>"));
                Assert.Equal("Song", Node(answer, "title"));
                Assert.Equal("Band", Node(answer, "artist"));
                // Four header bytes plus 3 for each pixel of the 64x16 image asked for.
                Assert.Equal(4 + 64 * 16 * 3, Binary(answer).Length);
            }
        }

        [Fact]
        public void LaptopBatteryAnswersThePowerSupply()
        {
            // Each array is a folder name followed by file name and value pairs: BAT0 gets type,
            // capacity and status, AC gets type and online.
            foreach (var supply in new[] { new[] { "BAT0", "type", "Battery", "capacity", "57", "status", "Charging" }, new[] { "AC", "type", "Mains", "online", "1" } })
            {
                string dir = Path.Combine(server.Dir, "power_supply", supply[0]);
                Directory.CreateDirectory(dir);
                // i walks the pairs: 1 and 2, 3 and 4, then 5 and 6 for BAT0.
                for (int i = 1; i + 1 < supply.Length; i += 2)
                    File.WriteAllText(Path.Combine(dir, supply[i]), supply[i + 1] + "\n");
            }
            using (var client = new Client())
            {
                string answer = client.Ask(Cmd(1, "2</pid>"));
                Assert.Equal("57", Node(answer, "battery_percent"));
                Assert.Equal("1", Node(answer, "power_online"));
                // Charging comes back as 8, beside capacity 57 and the mains online as 1.
                Assert.Equal("8", Node(answer, "charge_status"));
            }
        }

        [Fact]
        public void CommandsSplitOrJoinedAcrossReadsAreAllAnswered()
        {
            string command = Cmd(1, "2</pid>");
            using (var client = new Client())
            {
                // The first 20 characters, '<root><command_id>1<', stop inside a tag; the 300 ms
                // pause lets them arrive before the rest.
                client.Send(command.Substring(0, 20));
                Thread.Sleep(300);
                client.Send(command.Substring(20));
                Assert.Equal("1", Node(client.Read(), "command_id"));
                // Two commands in one write must give two answers; Read keeps what follows the
                // first '</root>' for the second call.
                client.Send(command + command);
                Assert.NotNull(client.Read());
                Assert.NotNull(client.Read());
            }
        }

        [Fact]
        public void MalformedOrUnknownCommandIsIgnoredAndTheConnectionStays()
        {
            using (var client = new Client())
            {
                // No '</root>', so no answer comes within 1.5 s.
                client.Send("<root><command_id>1</command_id>");
                Assert.Null(client.Read(1500));
                // This follows the unterminated message on the same stream; whatever the server
                // makes of the two, no answer may come.
                client.Send("<root><vid>2821</vid></root>");
                Assert.Null(client.Read(1500));
                // A complete command on the same connection is still answered.
                Assert.Equal("1", Node(client.Ask(Cmd(1, "2</pid>")), "command_id"));
            }
        }
    }
}
