// Stand-in for the BASS audio library and its WASAPI add-on (Un4seen.Bass / Un4seen.BassWasapi,
// not served here). It has one output device, "Stand-in output", with one enabled loopback
// capture device. What that device captures is the mono 44100 Hz float32 (little-endian) samples
// in the file that the environment variable BASS_SAMPLES names, played in a loop; without the
// file it captures silence. BASS_WASAPI_GetData computes the real FFT of the latest samples.
using System;
using System.IO;

namespace Un4seen.Bass
{
    public enum BASSConfig { BASS_CONFIG_UPDATETHREADS }

    [Flags]
    public enum BASSInit { BASS_DEVICE_DEFAULT = 1 }

    public enum BASSData { BASS_DATA_FFT2048 = 1 }

    public class BASS_DEVICEINFO
    {
        public string name;
        public string driver;
        public bool IsDefault;
    }

    public static class Bass
    {
        internal static bool initialised;

        public static BASS_DEVICEINFO[] BASS_GetDeviceInfos()
        {
            return new[]
            {
                new BASS_DEVICEINFO { name = "No sound", driver = "" },
                new BASS_DEVICEINFO { name = "Stand-in output", driver = "standin-output", IsDefault = true },
            };
        }

        public static bool BASS_SetConfig(BASSConfig option, bool newvalue)
        {
            return true;
        }

        /// <summary>Fails while already initialised, as BASS does.</summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            if (initialised)
                return false;
            initialised = true;
            return true;
        }

        public static bool BASS_Free()
        {
            bool was = initialised;
            initialised = false;
            return was;
        }
    }
}

namespace Un4seen.BassWasapi
{
    using Un4seen.Bass;

    [Flags]
    public enum BASSWASAPIInit { BASS_WASAPI_BUFFER = 1 }

    public delegate int WASAPIPROC(IntPtr buffer, int length, IntPtr user);

    public class BASS_WASAPI_DEVICEINFO
    {
        public string name;
        public string id;
        public bool IsEnabled;
        public bool IsLoopback;
    }

    public static class BassWasapi
    {
        private const int RATE = 44100, FFT = 2048;
        private static bool initialised, started;
        private static DateTime startTime;

        public static BASS_WASAPI_DEVICEINFO[] BASS_WASAPI_GetDeviceInfos()
        {
            return new[] { new BASS_WASAPI_DEVICEINFO { name = "Stand-in output (loopback)", id = "standin-output", IsEnabled = true, IsLoopback = true } };
        }

        public static int BASS_WASAPI_GetDeviceCount()
        {
            return BASS_WASAPI_GetDeviceInfos().Length;
        }

        public static bool BASS_WASAPI_Init(int device, int freq, int chans, BASSWASAPIInit flags, float buffer, float period, WASAPIPROC proc, IntPtr user)
        {
            if (initialised || device != 0)
                return false;
            initialised = true;
            return true;
        }

        public static bool BASS_WASAPI_Start()
        {
            if (!initialised)
                return false;
            started = true;
            startTime = DateTime.Now;
            return true;
        }

        public static bool BASS_WASAPI_Stop(bool reset)
        {
            bool was = started;
            started = false;
            return was;
        }

        public static bool BASS_WASAPI_Free()
        {
            initialised = started = false;
            return true;
        }

        /// <summary>The latest count samples captured (silence when none are set).</summary>
        private static float[] Latest(int count)
        {
            float[] latest = new float[count];
            string file = Environment.GetEnvironmentVariable("BASS_SAMPLES");
            if (!started || string.IsNullOrEmpty(file) || !File.Exists(file))
                return latest;
            byte[] raw = File.ReadAllBytes(file);
            int n = raw.Length / 4;
            if (n == 0)
                return latest;
            long end = (long)((DateTime.Now - startTime).TotalSeconds * RATE);
            for (int i = 0; i < count; i++)
                latest[i] = BitConverter.ToSingle(raw, (int)(((end - count + i) % n + n) % n) * 4);
            return latest;
        }

        /// <summary>
        /// With BASS_DATA_FFT2048: the magnitudes of the first 1024 bins of a Hann-windowed
        /// 2048-point FFT of the latest samples, scaled by 1/2048, so a sine of amplitude A on a
        /// bin gives A/4 there. Returns the bytes filled, or -1 when not capturing.
        /// </summary>
        public static int BASS_WASAPI_GetData(float[] buffer, int lengthOrFlags)
        {
            if (!started || lengthOrFlags != (int)BASSData.BASS_DATA_FFT2048)
                return -1;
            float[] x = Latest(FFT);
            var re = new double[FFT];
            var im = new double[FFT];
            for (int i = 0; i < FFT; i++)
                re[i] = x[i] * 0.5 * (1 - Math.Cos(2 * Math.PI * i / (FFT - 1)));
            for (int i = 1, j = 0; i < FFT; i++)
            {
                int bit = FFT >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                }
            }
            for (int len = 2; len <= FFT; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                for (int i = 0; i < FFT; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(ang * k), wi = Math.Sin(ang * k);
                        int a = i + k, b = i + k + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                    }
            }
            int bins = Math.Min(buffer.Length, FFT / 2);
            for (int k = 0; k < bins; k++)
                buffer[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / FFT);
            return bins * 4;
        }

        /// <summary>The peak of the latest 50 ms: left level in the low word, right in the high.</summary>
        public static int BASS_WASAPI_GetLevel()
        {
            if (!started)
                return -1;
            float peak = 0;
            foreach (float s in Latest(RATE / 20))
                peak = Math.Max(peak, Math.Abs(s));
            int level = (int)Math.Min(32768, peak * 32768);
            return level | (level << 16);
        }
    }
}
