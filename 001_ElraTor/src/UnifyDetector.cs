/*
 * Bridges to a native detector library. The native side receives a managed device-change callback
 * and a folder path, and a static set of accepted dongle model strings can be reloaded from an ini
 * file. InitUnifyDeviceDetector registers the callback first and the path second, and logs each
 * native call that returns false. UpdateUnifyDongleWhiteTable works on its own and keeps its
 * built-in entry when the ini cannot be read.
 */
using ElraTor.model;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ElraTor
{
    class UnifyDetector
    {
        //device callback function
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DeviceChangeCallback(IntPtr device_vidpid, IntPtr device_sn, IntPtr dongle_sn, IntPtr type);
        //leverage one dll for the std::function while passing the callback
        [DllImport("UnifyDeviceDetector.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDeviceChangeCallBackFunction([MarshalAs(UnmanagedType.FunctionPtr)] DeviceChangeCallback cbfunc);
        [DllImport("UnifyDeviceDetector.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetUnifyScannerDllPath([MarshalAs(UnmanagedType.LPWStr)] string path);
        [DllImport("UnifyDeviceDetector.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DetectedUnifyDgProcess(bool acceptEmptyList);

        /// <summary>
        /// Held in a static field so the delegate passed to native code stays reachable and is not
        /// collected while the native side may still call it.
        /// </summary>
        public static DeviceChangeCallback cbfunc;
        public static readonly HashSet<string> UnifyDongleWhiteTable = new HashSet<string>()
        {
			"6862"
		};
        public static void UpdateUnifyDongleWhiteTable()
        {
			try
			{
				IniFile nativeConfig = new IniFile($"{Utilities.acInstallPath}\\resources\\app.asar.unpacked\\node_modules\\ac_node_addon\\build\\Release\\config.ini");
				var count = nativeConfig.GetValue("UnifyDongle", "Count");
				// Count is parsed before the table is cleared, so a missing or non-numeric Count
				// keeps the built-in "6862".
				int total = int.Parse(count);
				UnifyDongleWhiteTable.Clear();
				// Keys are read as "0", "1", and so on up to Count-1. Duplicates collapse in the
				// set, and an exception partway leaves only the entries added so far.
				for (int i = 0; i < total ; ++i)
				{
					var modelName = nativeConfig.GetValue("UnifyDongle", $"{i}");
					UnifyDongleWhiteTable.Add(modelName);
					AcLogger.getInstance().OutputLogStrA("UnifyDongleWhiteTable:" + modelName);
				}
			}
			catch (Exception ex)
			{
				AcLogger.getInstance().OutputLogStrA("[Err][UpdateUnifyDongleWhiteTable] IniParser Exception caught: " + ex.Message);
			}
		}
		public static void InitUnifyDeviceDetector(DeviceChangeCallback cb) {
            // Wraps the caller's delegate in a new one and stores it in cbfunc before its pointer
            // is handed to native code.
            cbfunc = new DeviceChangeCallback(cb.Invoke);
            if (!SetDeviceChangeCallBackFunction(cbfunc))
            {
                AcLogger.getInstance().OutputLogStrA($" SetDeviceChangeCallBackFunction fail");
            }
            if (!SetUnifyScannerDllPath($"{Utilities.acInstallPath}\\dll\\ElraTor"))
            {
                AcLogger.getInstance().OutputLogStrA($" SetUnifyScannerDllPath fail");
            }
            AcLogger.getInstance().OutputLogStrA($" Init unify device detector done");
        }

    }
}
