/*
 * Helpers that look up device facts in ini files and the registry, and convert between model
 * numbers and VID/PID hex strings. GetAcInstallPath runs once, when the class is first used, and
 * its result roots every per-model config.ini path read by GetDeviceCardIndex, GetModelType and
 * GetModelConnMode. A model number is the decimal form of the hex PID, so ModelNumToVidPid and
 * VidPidToModelNum undo each other for ordinary values. UsbDeviceInfo is a read-only holder of
 * three strings set in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel;

namespace ElraTor
{
    class UsbDeviceInfo
    {
        public UsbDeviceInfo(string deviceID, string pnpDeviceID, string description)
        {
            DeviceID = deviceID;
            PnpDeviceID = pnpDeviceID;
            Description = description;
        }
        public string DeviceID { get; private set; }
        public string PnpDeviceID { get; private set; }
        public string Description { get; private set; }
    }
    class Utilities
    {
        public static string acInstallPath = GetAcInstallPath();
        /// <summary>
        /// Cache of card indexes keyed by model number; an entry is added only when config.ini
        /// yields a value.
        /// </summary>
        private static Dictionary<string, string> deviceCardIndexTable = new Dictionary<string, string>();
        public static string GetDeviceCardIndex(string modelNum)
        {
            string cardIndex = null;
            if (deviceCardIndexTable.TryGetValue(modelNum,out cardIndex))
            {
                return cardIndex;
            }
            try
            {
                IniFile configIni = new IniFile($"{acInstallPath}\\view\\{modelNum}\\config.ini");
                cardIndex = configIni.GetValue("ArmourySDK", "USB");
                // Keys are tried in the order USB, BT, DG, and the first present value wins. If
                // all three are missing, the model number itself is returned and, unlike found
                // values, is not cached, so the file is read again on the next call.
                if (cardIndex == null)
                {
                    cardIndex = configIni.GetValue("ArmourySDK", "BT");
                    if (cardIndex == null)
                    {
                        cardIndex = configIni.GetValue("ArmourySDK", "DG");
                        if (cardIndex == null)
                        {
                            AcLogger.getInstance().OutputLogStrA("[GetDeviceCardIndex] config.ini data missing. Set model number " + modelNum + " as deviceCardIndex.");
                            return modelNum;
                        }
                    }
                }
                deviceCardIndexTable[modelNum] = cardIndex;
            }
            catch (Exception ex)
            {
                // After an exception the method returns whatever cardIndex held when it was
                // thrown, usually null, and nothing is cached.
                AcLogger.getInstance().OutputLogStrA("[Err] GetDeviceCardIndex IniParser Exception caught: " + ex.Message);
            }
            return cardIndex;
        }

        public static string GetModelName(string modelNum)
        {
            IniFile iniFile = new IniFile("C:/ProgramData/BRIVERIA/ELVAVEL Live Service/deviceinfo.ini");
            List<string> sectionList = iniFile.GetSections(); //Gets all the INI sections
            foreach (string section in sectionList)
            {
                // Matching is by substring, so the first section whose name contains the VID/PID
                // string supplies Name. A non-numeric modelNum makes ModelNumToVidPid throw here.
                if (section.Contains(ModelNumToVidPid(modelNum)))
                {
                    return iniFile.GetValue(section, "Name");
                }
            }
            return "";
        }

        public static string GetAcInstallPath()
        {
            string value = Registry.GetStringValue(@"Software\Wow6432Node\BRIVERIA\ArmouryDevice", "Installation location");
            // An empty registry value selects the built-in default path.
            if (value != "")
            {
                return value;
            }
            return @"C:\Program Files (x86)\ASUS\ArmouryDevice";
        }

        public static SdkDevType GetModelType(string modelNum)
        {
            try
            {
                IniFile configIni = new IniFile($"{acInstallPath}\\view\\{modelNum}\\config.ini");
                string devType = configIni.GetValue("ArmourySDK", "DeviceType");
                // DeviceType must parse as an SdkDevType name or number; otherwise the model is
                // treated as NotSupport.
                if (devType != null && Enum.TryParse(devType, out SdkDevType sdkDevType))
                {
                    return sdkDevType;
                }
                AcLogger.getInstance().OutputLogStrA("[Err][GetModelType] config.ini data missing. Set model number " + modelNum + " as NotSupport.");
            }
            catch (Exception ex)
            {
                AcLogger.getInstance().OutputLogStrA("[Err][GetModelType] IniParser Exception caught: " + ex.Message);
            }
            return SdkDevType.NotSupport;
        }

        //USB: connected via USB cable, BT: connected with dongle or dual-mode

        public static ModelConnMode GetModelConnMode(string modelNum)
        {
            try
            {
                IniFile configIni = new IniFile($"{acInstallPath}\\view\\{modelNum}\\config.ini");
                // A model's mode is the first key among USB, BT, LEAUDIO and DG whose value equals
                // modelNum exactly; no match yields UNKNOWN.
                if (modelNum == configIni.GetValue("ArmourySDK", "USB"))
                {
                    return ModelConnMode.USB;
                }
                if (modelNum == configIni.GetValue("ArmourySDK", "BT"))
                {
                    return ModelConnMode.BT;
                }
                if (modelNum == configIni.GetValue("ArmourySDK", "LEAUDIO"))
                {
                    return ModelConnMode.LEAUDIO;
                }
                if(modelNum == configIni.GetValue("ArmourySDK", "DG"))
                {
                    return ModelConnMode.DG;
                }
                AcLogger.getInstance().OutputLogStrA("[Err][GetModelConnMode] config.ini data missing. Set model number " + modelNum + " as UNKNOWN.");
            }
            catch (Exception ex)
            {
                AcLogger.getInstance().OutputLogStrA("[Err][GetModelConnMode] IniParser Exception caught: " + ex.Message);
            }
            return ModelConnMode.UNKNOWN;
        }
        public static bool IsUwpAppInstalled(string packageFamilyName)
        {
            AcLogger.getInstance().OutputLogStrA(packageFamilyName);

            var packageManager = new Windows.Management.Deployment.PackageManager();
            // An empty user security ID asks for the packages of the current user.
            var packages = packageManager.FindPackagesForUser("", packageFamilyName);
            return packages.Count() > 0;
        }
        public static PackageVersion GetUwpAppVersion(string packageFamilyName)
        {
            var packageManager = new Windows.Management.Deployment.PackageManager();
            var packages = packageManager.FindPackagesForUser("", packageFamilyName);
            var package = packages.FirstOrDefault();
            // When no package matches, the default PackageVersion with all fields zero is
            // returned, so a zero version means not found.
            if (package != null)
            {
                return package.Id.Version;
            }
            return default(PackageVersion); // PackageID doesn't exist.
        }
        public static string PidToModelNum(string pid)
        {
            // Parses pid as hex and prints it in decimal, for example "18C6" gives "6342". Non-hex
            // input throws.
            return Convert.ToString(Convert.ToInt32(pid, 16)); //PID is a 16-bit hexadecimal number
        }

        //PID = hexadecimal 4 bytes at vid+pid string[4]~string[7]
        //ex : vidpid ="0B0518C6", modelNum = "6342"
        public static string VidPidToModelNum(string vidpid)
        {
            // Takes everything after the first "0B05" as the PID, so "0B0518C6" gives "18C6" and
            // then "6342". Strings without that prefix give an empty result.
            int index = vidpid.IndexOf("0B05");
            if (index == -1)
            {
                return "";
            }
            return Convert.ToString(Convert.ToInt32(vidpid.Substring(index + 4), 16));
        }
        public static string ModelNumToVidPid(string modelNum)
        {
            if (modelNum == "6103611")
            {
                return "005D223B"; //FW of "RYOUJIN-II-CORE" built in the board with VID/PID is 005D223B
            }
            // Formats in uppercase hex with no padding, so "6342" becomes "18C6" and then
            // "0B0518C6". A small number such as 255 gives only "FF".
            string pid = int.Parse(modelNum).ToString("X"); //PID is a 16-bit hexadecimal number
            return "0B05" + pid;
        }

        public static string GetSubStringBefore(string str, string subStr)
        {
            int index = str.IndexOf(subStr);
            // No match returns str unchanged; a match at position 0 gives an empty prefix.
            if (index >= 0)
            {
                return str.Substring(0, index);
            }
            return str;
        }
        public static string GetSubStringAfter(string str, string subStr)
        {
            // For ("a=b", "=") this returns "b"; only the first occurrence counts.
            int index = str.IndexOf(subStr);
            if (index >= 0)
            {
                // As above, no match returns str unchanged.
                return str.Substring(index + subStr.Length);
            }
            return str;
        }
    }
}
