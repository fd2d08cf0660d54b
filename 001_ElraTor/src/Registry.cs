/*
 * Reads and writes values under HKEY_LOCAL_MACHINE: the readers open the 64-bit registry view and
 * return a fixed result when the key or value is absent, while the writer creates the key if
 * needed.
 */
using Microsoft.Win32;

namespace ElraTor
{
    internal static class Registry
    {
        public static int GetDwordValue(string keyPath, string valueName)
        {
            // -1 is returned when the key or value is missing or the value is not stored as a
            // 32-bit integer; for example, a string "5" still gives -1.
            int regValue = -1;

            using (RegistryKey localMachineX64View =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                RegistryView.Registry64))
            {
                using (RegistryKey rk = localMachineX64View.OpenSubKey(keyPath))
                {
                    if (rk != null)
                    {
                        object value = rk.GetValue(valueName);
                        if (value != null && value.GetType() == typeof(int)) regValue = (int)value;
                    }
                }
            }

            return regValue;
        }

        public static void SetDwordValue(string keyPath, string valueName, int value)
        {
            // Fully qualified because this class's own name hides Microsoft.Win32.Registry inside
            // the namespace; unlike the readers, it opens the hive through Registry.LocalMachine
            // rather than an explicit 64-bit view.
            using (RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath))
            {
                rk.SetValue(valueName, value, RegistryValueKind.DWord);
                rk.Close();
            }
        }

        public static string GetStringValue(string keyPath, string valueName)
        {
            using (RegistryKey localMachineX64View =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                RegistryView.Registry64))
            {
                using (RegistryKey rk = localMachineX64View.OpenSubKey(keyPath))
                {
                    if (rk != null)
                    {
                        object value = rk.GetValue(valueName);
                        // Any stored type is converted with ToString, so a DWORD 5 comes back as
                        // "5"; an absent key or value yields an empty string.
                        if (value != null) return value.ToString();
                    }
                }
            }

            return "";
        }
    }
}
