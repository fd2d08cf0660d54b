/*
 * Stores a mouse driver's settings in XML files on disk and converts them to and from entity
 * objects. LanguageSetting must run first. It loads the language lines into the static
 * CurrentLanguage array, whose first line prefixes default profile names and whose other lines
 * FindFuction returns as labels. An InitFile overload then picks the install or per-user folders
 * for the connected device type, makes sure a DataBase.xml index and a profile file exist, and
 * keeps the chosen paths in static fields, above all AppticonCurrentDir, which the macro methods
 * without a path argument edit. The Write and Update methods rewrite the MySetUp, MyLight and
 * MyMacros sections; the Read methods rebuild the entity fields and append to MacroCmdSave; the
 * remaining helpers map function choices to codes and translate DPI codes, positions and values.
 */
using System.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Linq;

namespace MG400
{
    /// <summary>
    /// xml数据处理类
    /// </summary>
    public class MyXML
    {
        public bool isSpeed;
        public int Time;
        public int MacroID;
        public string MacroName;
        public static string m_GT300sCurConfigFile;
        public static string m_GT300sXmlFolderDir;
        public static string m_GT300sLanFolderDir;
        public static string m_GT300sDataBaseFileDir;
        public static string m_GT300sDefaultConfigFileDir;
        /// <summary>
        /// Key bindings read from the MySetUp section by the ReadCurrentProfile methods; each read
        /// replaces the list rather than adding to it, with one CommonEntity per child element that
        /// has a MouseIndex attribute.
        /// </summary>
        public List<CommonEntity> MyConfigEntity;
        /// <summary>
        /// Advanced settings rebuilt by each profile read; fields whose element is absent from the
        /// file keep the values a new AdvancedSettingEntity starts with.
        /// </summary>
        public AdvancedSettingEntity MyAdSetting;
        /// <summary>
        /// Light settings taken from the MyLight element, replaced on every profile read; left at a
        /// fresh LEDentity's values when the element or its MyLightMode attribute is absent.
        /// </summary>
        public LEDentity MyLEDentity;

        /// <summary>
        /// 新增参数
        /// liKeyCode:键值数据
        /// CurrentLan：语言名字
        /// </summary>
        public string liKeyCode = string.Empty;
        /// <summary>
        /// Fallback language name used when the registry gives none; LanguageSetting overwrites it
        /// with any name it does find, and because the field is static later instances start from
        /// the last name read.
        /// </summary>
        public static string DefaultLanName = "ChineseTran";
        /// <summary>
        /// Language name chosen by LanguageSetting; SwichLanguageFont switches on it and it names
        /// the .ini file whose lines fill CurrentLanguage.
        /// </summary>
        public string CurrentLan = string.Empty;
        /// <summary>
        /// Lines of the current language file, shared by all instances. Element 0 prefixes the
        /// default profile names built by InitFile, so a first line X gives X1.xml, and FindFuction
        /// returns other elements by fixed index as labels, so the file needs at least as many
        /// lines as the highest index used there.
        /// </summary>
        public static string[] CurrentLanguage;
        /// <summary>
        /// Config file names taken from each ConfigFile entry of the database by ReadDataBase,
        /// which clears this list before filling it.
        /// </summary>
        public List<string> liConfigName = new List<string>();
        public List<string> liConfigIcon = new List<string>();
        /// <summary>
        /// ConfigAppName values read in the same pass as liConfigName, so both lists have the same
        /// length and order.
        /// </summary>
        public List<string> liConfigApp = new List<string>();
        /// <summary>
        /// MacroStruct objects gathered by the ReadCurrentProfile methods. Nothing in this class
        /// clears it, so each read appends to whatever earlier reads left behind.
        /// </summary>
        public ArrayList MacroCmdSave = new ArrayList();
        /// <summary>
        /// fontsize字体大小
        /// </summary>
        public static float fontsize = 9;
        /// <summary>
        /// fontname字体
        /// </summary>
        public static string fontname = string.Empty;

        /// <summary>
        /// Second font name set together with fontname by SwichLanguageFont; the two differ only
        /// for Japanese.
        /// </summary>
        public static string fontnametwo = string.Empty;
        /// <summary>
        /// 当前语言
        /// </summary>
        public static List<string> GT300CurrentLanList = new List<string>();
        /// <summary>
        /// XML folder picked by InitFile for the current device type and OS; profile paths are
        /// built by appending a file name to it.
        /// </summary>
        public static string GT300CurrentDir = string.Empty;
        /// <summary>
        /// Full path of DataBase.xml chosen by InitFile; UpDataBaseProfile loads and saves this
        /// file, and InitFile reads the current profile name from it.
        /// </summary>
        public static string GT300CurrentDataBaseDir = string.Empty;
        /// <summary>
        /// Full path of the active profile. InitFile sets it, and the macro methods that take no
        /// path argument (UpdateProfileMacro, CreatMacro, UpdateProfileMacroName) as well as
        /// FouctionItem read and write this file.
        /// </summary>
        public static string AppticonCurrentDir = string.Empty;
        /// <summary>
        /// Language folder chosen by InitFile alongside GT300CurrentDir; LanguageSetting reads its
        /// .ini file from the startup folder rather than from here.
        /// </summary>
        public static string GT300LanCurrentDir = string.Empty;
        /// <summary>
        /// 文件位置
        /// </summary>
        public static string GT300ALanFolderDir = Application.StartupPath + @"\MG628UA\DataFile\GT300LanguageFile";
        /// <summary>
        /// Per-user counterpart under the roaming application data folder; on Windows major version
        /// 6 and later InitFile creates it and fills it from the install folder.
        /// </summary>
        public static string GT300AUserLanFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UA\GT300LanguageFile";
        public static string GT300AXMLFolderDir = Application.StartupPath + @"\MG628UA\DataFile\GT300XMLFile";
        public static string GT300AUserXMLFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UA\GT300XMLFile";
        public static string GT300ADataBaseFileDir = Application.StartupPath + @"\MG628UA\DataFile\GT300XMLFile\DataBase.xml";
        public static string GT300AUserDataBaseFileDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UA\GT300XMLFile\DataBase.xml";

        /// <summary>
        /// Locations for device type UC, used only by the InitFile overloads that take a profile
        /// name; the same install versus per-user split applies as for the UA set.
        /// </summary>
        public static string GT300CLanFolderDir = Application.StartupPath + @"\LanguageFile";
        public static string GT300CUserLanFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UC\GT300LanguageFile";
        public static string GT300CXMLFolderDir = Application.StartupPath + @"\MG628UC\DataFile\GT300XMLFile";
        public static string GT300CUserXMLFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UC\GT300XMLFile";
        public static string GT300CDataBaseFileDir = Application.StartupPath + @"\MG628UC\DataFile\GT300XMLFile\DataBase.xml";
        public static string GT300CUserDataBaseFileDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\MG628UC\GT300XMLFile\DataBase.xml"; 

        /// <summary>
        /// Locations for any device type that is neither UA nor UC. Unlike the UA and UC sets these
        /// are instance fields, so each MyXML object holds its own copy.
        /// </summary>
        public string GT300BLanFolderDir = Application.StartupPath + @"\DataFile\GT300LanguageFile";
        public string GT300BUserLanFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\GT300LanguageFile";
        public string GT300BXMLFolderDir = Application.StartupPath + @"\DataFile\GT300XMLFile";
        public string GT300BUserXMLFolderDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\GT300XMLFile";
        public string GT300BDataBaseFileDir = Application.StartupPath + @"\DataFile\GT300XMLFile\DataBase.xml";
        public string GT300BUserDataBaseFileDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\ASUSMU201GDriver\GT300XMLFile\DataBase.xml";

        public static string GT300FW = Application.StartupPath + @"\firmware.dld";

        /// <summary>
        /// 语言选择
        /// </summary>
        public void LanguageSetting()
        {
            // Any failure, such as a missing .ini file, is swallowed; CurrentLanguage then keeps
            // whatever it held before, which is null on the first call, and the InitFile overloads
            // that index it would then throw.
            try
            {
                CurrentLan = this.GetLanguage();
                // An empty registry value falls back to the static default; a found name becomes
                // the new default, so a stored value of French makes DefaultLanName French for the
                // rest of the run.
                if (string.IsNullOrEmpty(CurrentLan))
                    CurrentLan = DefaultLanName;
                else
                    DefaultLanName = CurrentLan;

                // Fonts are picked before the language file is read, so the font statics change
                // even when reading the file fails.
                this.SwichLanguageFont();
                // The file is read from the startup folder's DataFile\LanguageFile subfolder, one
                // array element per line, so element 0 is the file's first line.
                CurrentLanguage = System.IO.File.ReadAllLines(Application.StartupPath + "\\DataFile\\LanguageFile\\" + CurrentLan + ".ini");
            }
            catch (Exception)
            { }
        }
        #region 判断系统版本
        /// <summary>
        /// 判断系统版本
        /// </summary>
        /// <returns></returns>
        public bool IsHighSystemVersion()
        {
            ///判断是否在Vista或Win7和win8以上系统上运行
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            // Major version 6 and above returns true: version 6.1 or 10.0 gives true, 5.1 gives
            // false. StIsHighSystemVersion performs the same test and is the one InitFile calls.
            if (osInfo.Version.Major >= 6)
                return true;
            else
                return false;
        }
        #endregion
        #region 读取数据库文件
        /// <summary>
        /// 读取数据库文件
        /// </summary>
        /// <param name="DataBaseFileDir"></param>
        /// <returns></returns>
        public string ReadDataBaseName(string DataBaseFileDir)
        {
            string CurrentConfigFileName = string.Empty;
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver the loader does not fetch external DTDs or entities that the file
            // refers to; every loader in this class sets it the same way.
            xmldoc.XmlResolver = null;
            // Load throws for a missing or malformed file, and this method does not catch it.
            xmldoc.Load(DataBaseFileDir);
            XmlNode root = xmldoc.SelectSingleNode("//MyDataBase");
            XmlNodeList Fatherlist = xmldoc.SelectNodes("//ConfigFile");
            // Without a MyDataBase element the result stays an empty string.
            if (root != null)
            {
                // CurrentConfigFile seeds the result, but each ConfigFile entry then overwrites
                // it, so with any entries the last one's ConfigFileName is returned; entries Game
                // and Work return Work. A missing child element throws here.
                CurrentConfigFileName = root.SelectSingleNode("CurrentConfigFile").InnerText;
                foreach (XmlNode node in Fatherlist)
                {
                    CurrentConfigFileName = node.SelectSingleNode("ConfigFileName").InnerText;
                }
            }
            return CurrentConfigFileName;
        }
        #endregion
        #region 初始化页面参数
        /// <summary>
        /// 初始化页面参数
        /// </summary>
        /// <param name="configname"></param>
        /// <param name="AdSetting"></param>
        /// <returns></returns>
        public ArrayList InitConfigArray(string configname, int DPIState, AdvancedSettingEntity AdSetting)
        {
            // Builds the positional list WriteConfigDetail reads: 0 name, 1 wheel lines, 2
            // double-click speed, 3 DPI text, 4 current DPI level, 5 report rate, 6 DPIState mask,
            // 7 angle snapping, 8 lift height. Changing the order here breaks the indexes used
            // there.
            ArrayList ConfigArray = new ArrayList();
            ConfigArray.Add(configname);
            // Fixed starting values for wheel lines and double-click speed; the AdSetting values
            // for these two are not taken here.
            ConfigArray.Add("3");
            ConfigArray.Add("6");
            // Five space-separated numbers in the order the readers split them back: DPIOne to
            // DPIFour, then DPISnapSwich; values 15, 31, 63, 127 and 15 give the text 15 31 63 127
            // 15.
            string DPIstring = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
            ConfigArray.Add(DPIstring);
            ConfigArray.Add(AdSetting.CurrentDPILevel);
            ConfigArray.Add(AdSetting.ReportRate);
            // DPIState is the caller's bitmask of enabled DPI levels, stored later as the DPIState
            // attribute on DPIData.
            ConfigArray.Add(DPIState);
            ConfigArray.Add(AdSetting.AngleSnapping);
            ConfigArray.Add(AdSetting.Height);
            return ConfigArray;
        }
        #endregion
        #region ITO中的初始化参数
        /// <summary>
        /// ITO中的初始化参数
        /// </summary>
        /// <param name="ConfigList"></param>
        /// <param name="AdSetting"></param>
        /// <param name="myLedEntity"></param>
        public void InitFile(List<CommonEntity> ConfigList, AdvancedSettingEntity AdSetting, LEDentity myLedEntity)
        {
            //对文件夹进行设置，确定文件夹的位置
            if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
            {

                // From Windows major version 6 on, all working files move to per-user folders
                // under application data; older systems work in the install folders.
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    // The three per-user paths for UA: XML folder, language folder and database
                    // file.
                    string tempConfigPath = GT300AUserXMLFolderDir;
                    string tempLangPath = GT300AUserLanFolderDir;
                    string tempDataBasePath = GT300AUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300AXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }
                    else
                    {
                        // An existing language folder is refreshed as well: CreateDirectory does
                        // nothing for a folder that exists, and CopyFolder overwrites every file,
                        // so install-folder language files replace the per-user copies on each
                        // call.
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300ADataBaseFileDir, tempDataBasePath);
                    }
                    // The chosen folders go into static fields, so every MyXML instance sees the
                    // result of the last InitFile call.
                    GT300CurrentDir = GT300AUserXMLFolderDir;
                    GT300LanCurrentDir = GT300AUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300AUserDataBaseFileDir;
                }
                else
                {
                    // On older systems only the XML folder is created; the language folder and
                    // database file are used where they are.
                    if (!System.IO.Directory.Exists(GT300AXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300AXMLFolderDir);
                    }
                    GT300CurrentDir = GT300AXMLFolderDir;
                    GT300LanCurrentDir = GT300ALanFolderDir;
                    GT300CurrentDataBaseDir = GT300ADataBaseFileDir;
                }
            }
            else
            {
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300BUserXMLFolderDir;
                    string tempLangPath = GT300BUserLanFolderDir;
                    string tempDataBasePath = GT300BUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300BXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300BDataBaseFileDir, tempDataBasePath);
                    }

                    GT300CurrentDir = GT300BUserXMLFolderDir;
                    GT300LanCurrentDir = GT300BUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300BXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300BXMLFolderDir);
                    }
                    GT300CurrentDir = GT300BXMLFolderDir;
                    GT300LanCurrentDir = GT300BLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BDataBaseFileDir;
                }
            }

            // String concatenation, not addition: if the first language line is X, the name is
            // X1.xml.
            string DefaultConfigName = CurrentLanguage[0] + 1 + ".xml";

            // CreateDataBaseXML returns true only when the database already existed, and then the
            // current profile name is read from it. When it returns false it has just written a
            // database naming DefaultConfigName, so that name is used directly.
            if (CreateDataBaseXML(GT300CurrentDataBaseDir, DefaultConfigName))
            {
                AppticonCurrentDir = GT300CurrentDir + "//" + ReadDataBase(GT300CurrentDataBaseDir);
            }
            else
            {
                AppticonCurrentDir = GT300CurrentDir + "//" + CurrentLanguage[0] + 1 + ".xml";
            }

            // A missing profile file is written fresh from AdSetting and the key and light lists;
            // an existing one is updated in place, so its macros and App paths survive.
            if (!File.Exists(AppticonCurrentDir))
            {
                // Each enabled level adds its bit: levels 1, 2 and 4 enabled give 0x01 + 0x02 +
                // 0x08 = 11.
                int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                ArrayList liConfig = new ArrayList();
                liConfig = InitConfigArray(DefaultConfigName, State1 + State2 + State3 + State4, AdSetting);
                WriteConfigDetail(AppticonCurrentDir, liConfig, ConfigList, myLedEntity);
                // After writing, the active path is derived again from the database's
                // CurrentConfigFile, joined with a backslash.
                string AppTitle = ReadDataBase(GT300CurrentDataBaseDir);
                AppticonCurrentDir = GT300CurrentDir + @"\" + AppTitle;
            }
            else
            {
                int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                int Count = State1 + State2 + State3 + State4;
                // Count carries the same bitmask into the DPIState attribute of the existing file.
                UpdateCurrentProfile(AppticonCurrentDir, ConfigList, AdSetting, myLedEntity, Count);
            }

            // Each run makes sure a Default.xml, or DefaultB.xml for other device types, sits next
            // to the profiles; it is copied from the startup folder only when absent, so changes
            // made to it are kept.
            if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
            {

                string DefaultXMLDir = GT300CurrentDir + "//Default.xml";

                if (!System.IO.File.Exists(DefaultXMLDir))
                {
                    // File.Copy throws if the source file is missing, and nothing here catches it.
                    System.IO.File.Copy(Application.StartupPath + @"\DataFile\GT300XMLFile\Default.xml", DefaultXMLDir);
                }
            }
            else
            {
                string DefaultXMLDir = GT300CurrentDir + "//DefaultB.xml";
                if (!System.IO.File.Exists(DefaultXMLDir))
                {
                    System.IO.File.Copy(Application.StartupPath + @"\DataFile\GT300XMLFile\DefaultB.xml", DefaultXMLDir);
                }
            }
        }
        #endregion

        #region 初始化XML文件
        /// <summary>
        /// 初始化XML文件
        /// </summary>
        /// <param name="ConfigList"></param>
        /// <param name="AdSetting"></param>
        /// <param name="myLedEntity"></param>
        /// <param name="ProfileName"></param>
        public void InitFile(string ProfileName, List<CommonEntity> ConfigList, AdvancedSettingEntity AdSetting, LEDentity myLedEntity)
        {
            //对文件夹进行设置，确定文件夹的位置
            if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
            {

                // Folder selection follows the first InitFile overload, with an extra branch for
                // UC devices.
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300AUserXMLFolderDir;
                    string tempLangPath = GT300AUserLanFolderDir;
                    string tempDataBasePath = GT300AUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300AXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300ADataBaseFileDir, tempDataBasePath);
                    }
                    GT300CurrentDir = GT300AUserXMLFolderDir;
                    GT300LanCurrentDir = GT300AUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300AUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300AXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300AXMLFolderDir);
                    }
                    GT300CurrentDir = GT300AXMLFolderDir;
                    GT300LanCurrentDir = GT300ALanFolderDir;
                    GT300CurrentDataBaseDir = GT300ADataBaseFileDir;
                }
            }
            else if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UC)
            {
                // UC devices get their own per-user folders, prepared the same way as UA's.
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300CUserXMLFolderDir;
                    string tempLangPath = GT300CUserLanFolderDir;
                    string tempDataBasePath = GT300CUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300CXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300CLanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300CLanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300CDataBaseFileDir, tempDataBasePath);
                    }

                    GT300CurrentDir = GT300CUserXMLFolderDir;
                    GT300LanCurrentDir = GT300CUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300CUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300CXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300CXMLFolderDir);
                    }
                    GT300CurrentDir = GT300CXMLFolderDir;
                    GT300LanCurrentDir = GT300CLanFolderDir;
                    GT300CurrentDataBaseDir = GT300CDataBaseFileDir;
                }
            }
            else
            {
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300BUserXMLFolderDir;
                    string tempLangPath = GT300BUserLanFolderDir;
                    string tempDataBasePath = GT300BUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300BXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300BDataBaseFileDir, tempDataBasePath);
                    }

                    GT300CurrentDir = GT300BUserXMLFolderDir;
                    GT300LanCurrentDir = GT300BUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300BXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300BXMLFolderDir);
                    }
                    GT300CurrentDir = GT300BXMLFolderDir;
                    GT300LanCurrentDir = GT300BLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BDataBaseFileDir;
                }
            }

            // The profile is ProfileName plus .xml in the chosen folder, so Game gives Game.xml
            // there. This overload reads neither the database nor AppticonCurrentDir and leaves
            // both as they were.
            string DefaultConfigName = ProfileName + ".xml";
            string FileString = GT300CurrentDir + "//" + DefaultConfigName;

            if (!File.Exists(FileString))
            {
                int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                ArrayList liConfig = new ArrayList();
                // isCopy true makes InitConfigArray take DPI values, levels and rates from
                // AdSetting rather than the device defaults.
                liConfig = InitConfigArray(DefaultConfigName, State1 + State2 + State3 + State4, true, AdSetting);
                WriteConfigDetail(FileString, liConfig, ConfigList, myLedEntity);
            }
            else
            {
                int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                int Count = State1 + State2 + State3 + State4;
                UpdateCurrentProfile(FileString, ConfigList, AdSetting, myLedEntity, Count);
            }

            // Each device type has its own default file name, copied from its own install
            // subfolder when absent.
            if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
            {

                string DefaultXMLDir = GT300CurrentDir + "//Default.xml";

                if (!System.IO.File.Exists(DefaultXMLDir))
                {
                    System.IO.File.Copy(Application.StartupPath + @"\MG628UA\DataFile\GT300XMLFile\Default.xml", DefaultXMLDir);
                }
            }
            else if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UC)
            {
                string DefaultXMLDir = GT300CurrentDir + "//DefaultC.xml";
                if (!System.IO.File.Exists(DefaultXMLDir))
                {
                    System.IO.File.Copy(Application.StartupPath + @"\MG628UC\DataFile\GT300XMLFile\DefaultC.xml", DefaultXMLDir);
                }
            }
            else
            {
                string DefaultXMLDir = GT300CurrentDir + "//DefaultB.xml";
                if (!System.IO.File.Exists(DefaultXMLDir))
                {
                    System.IO.File.Copy(Application.StartupPath + @"\DataFile\GT300XMLFile\DefaultB.xml", DefaultXMLDir);
                }
            }
        }
        #endregion

        #region 获取当前档案页面
        /// <summary>
        /// 获取当前档案页面
        /// </summary>
        /// <param name="ConfigList"></param>
        /// <param name="AdSetting"></param>
        /// <param name="myLedEntity"></param>
        public void InitFile(List<CommonEntity> ConfigList, AdvancedSettingEntity AdSetting, LEDentity myLedEntity, string ProfileName)
        {
            //对文件夹进行设置，确定文件夹的位置
            if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
            {

                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300AUserXMLFolderDir;
                    string tempLangPath = GT300AUserLanFolderDir;
                    string tempDataBasePath = GT300AUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300AXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300ALanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300ADataBaseFileDir, tempDataBasePath);
                    }
                    GT300CurrentDir = GT300AUserXMLFolderDir;
                    GT300LanCurrentDir = GT300AUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300AUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300AXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300AXMLFolderDir);
                    }
                    GT300CurrentDir = GT300AXMLFolderDir;
                    GT300LanCurrentDir = GT300ALanFolderDir;
                    GT300CurrentDataBaseDir = GT300ADataBaseFileDir;
                }
            }
            else if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UC)
            {
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300CUserXMLFolderDir;
                    string tempLangPath = GT300CUserLanFolderDir;
                    string tempDataBasePath = GT300CUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300CXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300CLanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300CLanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300CDataBaseFileDir, tempDataBasePath);
                    }

                    GT300CurrentDir = GT300CUserXMLFolderDir;
                    GT300LanCurrentDir = GT300CUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300CUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300CXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300CXMLFolderDir);
                    }
                    GT300CurrentDir = GT300CXMLFolderDir;
                    GT300LanCurrentDir = GT300CLanFolderDir;
                    GT300CurrentDataBaseDir = GT300CDataBaseFileDir;
                }
            }
            else
            {
                if (StIsHighSystemVersion()) //判断系统是否是VSTA或者是WIN7以上系统
                {
                    string tempConfigPath = GT300BUserXMLFolderDir;
                    string tempLangPath = GT300BUserLanFolderDir;
                    string tempDataBasePath = GT300BUserDataBaseFileDir;

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempConfigPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempConfigPath);
                        //复制文件
                        CopyFolder(GT300BXMLFolderDir, tempConfigPath);
                    }

                    //如果该文件夹不存在，则创建文件夹
                    if (!System.IO.Directory.Exists(tempLangPath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        //复制文件
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(tempLangPath);
                        CopyFolder(GT300BLanFolderDir, tempLangPath);
                    }

                    if (System.IO.Directory.Exists(tempDataBasePath))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(tempDataBasePath);
                        //复制文件
                        CopyFolder(GT300BDataBaseFileDir, tempDataBasePath);
                    }

                    GT300CurrentDir = GT300BUserXMLFolderDir;
                    GT300LanCurrentDir = GT300BUserLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BUserDataBaseFileDir;
                }
                else
                {
                    if (!System.IO.Directory.Exists(GT300BXMLFolderDir))
                    {
                        //创建该文件夹
                        System.IO.Directory.CreateDirectory(GT300BXMLFolderDir);
                    }
                    GT300CurrentDir = GT300BXMLFolderDir;
                    GT300LanCurrentDir = GT300BLanFolderDir;
                    GT300CurrentDataBaseDir = GT300BDataBaseFileDir;
                }
            }
            // UpDataBase stays true unless some profile file in the folder is the one the database
            // names as current.
            bool UpDataBase = true;
            string state = string.Empty;
            // Config name handed to InitConfigArray for newly written profiles; with first
            // language line X it is X4.xml.
            string DefaultNewConfigName = CurrentLanguage[0] + "4" + ".xml";

            // With a database present, its current entry decides which profile becomes active;
            // without one, a database is created in the branch below.
            if (System.IO.File.Exists(GT300CurrentDataBaseDir))
            {

                string DataBaseFileName = System.IO.Path.GetFileNameWithoutExtension(ReadDataBaseName(GT300CurrentDataBaseDir));
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(GT300CurrentDir);
                // GetAll lists profile names without their extension and leaves out any file whose
                // name contains DataBase or Default.
                ArrayList Lg = GetAll(dir);

                if (Lg.Count > 0)
                {
                    // state is read only when there are profile files, so with an empty folder it
                    // stays empty and the default name is used below.
                    state = ReadDataBase(GT300CurrentDataBaseDir);
                    foreach (string but in Lg)
                    {
                        // Listed names lack the extension while the database entry carries it: a
                        // file Game.xml lists as Game, and Game plus .xml matches a
                        // CurrentConfigFile of Game.xml.
                        if (but + ".xml" == state)
                        {
                            UpDataBase = false;
                        }
                    }
                }
                else
                {
                    UpDataBase = true;
                }
                if (UpDataBase)
                {
                    // A plain string comparison, so Game and Game.xml count as different names
                    // here.
                    if (state != ProfileName)
                    {
                        // An empty state, from an empty folder or an empty CurrentConfigFile,
                        // falls back to the language default X1.xml.
                        if (string.IsNullOrEmpty(state))
                            state = CurrentLanguage[0] + "1" + ".xml";
                        // The database's current profile becomes active on this branch, not the
                        // ProfileName the caller passed.
                        AppticonCurrentDir = GT300CurrentDir + "//" + state;
                        if (!File.Exists(AppticonCurrentDir))
                        {
                            int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                            int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                            int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                            int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                            ArrayList liConfig = new ArrayList();
                            liConfig = InitConfigArray(DefaultNewConfigName, State1 + State2 + State3 + State4, true, AdSetting);
                            WriteConfigDetail(AppticonCurrentDir, liConfig, ConfigList, myLedEntity);
                            string DefaultXMLStr = ReadDataBase(GT300CurrentDataBaseDir);
                            // The active path is then taken again from the database entry, joined
                            // with a backslash.
                            AppticonCurrentDir = GT300CurrentDir + @"\" + DefaultXMLStr;
                        }
                        else //仅仅更新DPI的个数，其他的数值没有修改
                        {
                            int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                            int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                            int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                            int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                            int Count = State1 + State2 + State3 + State4;
                            UpdateCurrentProfile(AppticonCurrentDir, ConfigList, AdSetting, myLedEntity, Count);
                        }
                    }
                }
                else
                { 
                    // When the database's current profile is among the files, the caller's
                    // ProfileName becomes active instead, without checking that ProfileName.xml
                    // exists.
                    AppticonCurrentDir = GT300CurrentDir + "//" + ProfileName+ ".xml";
                }

                // Default files are ensured only on this branch; the branch for a missing database
                // below does not copy them.
                if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
                {

                    string DefaultXMLDir = GT300CurrentDir + "//Default.xml";

                    if (!System.IO.File.Exists(DefaultXMLDir))
                    {
                        System.IO.File.Copy(Application.StartupPath + @"\MG628UA\DataFile\GT300XMLFile\Default.xml", DefaultXMLDir);
                    }
                }
                else if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UC)
                {
                    string DefaultXMLDir = GT300CurrentDir + "//DefaultC.xml";
                    if (!System.IO.File.Exists(DefaultXMLDir))
                    {
                        System.IO.File.Copy(Application.StartupPath + @"\MG628UC\DataFile\GT300XMLFile\DefaultC.xml", DefaultXMLDir);
                    }
                }
                else
                {
                    string DefaultXMLDir = GT300CurrentDir + "//DefaultB.xml";
                    if (!System.IO.File.Exists(DefaultXMLDir))
                    {
                        System.IO.File.Copy(Application.StartupPath + @"\DataFile\GT300XMLFile\DefaultB.xml", DefaultXMLDir);
                    }
                }
            }
            else
            {
                // Without a database the default profile name is X1.xml, X being the first
                // language line.
                string tempNewConfigName = CurrentLanguage[0] + "1" + ".xml";

                if (tempNewConfigName != ProfileName)
                {
                    // CreateDataBaseXML writes a database naming tempNewConfigName and returns
                    // false when the file is absent, leading to the else branch; it returns true
                    // only when the file exists by the time it checks.
                    if (CreateDataBaseXML(GT300CurrentDataBaseDir, tempNewConfigName))
                    {
                        AppticonCurrentDir = GT300CurrentDir + "//" + tempNewConfigName;
                        int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                        int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                        int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                        int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                        ArrayList liConfig = new ArrayList();
                        liConfig = InitConfigArray(DefaultNewConfigName, State1 + State2 + State3 + State4, true, AdSetting);
                        WriteConfigDetail(AppticonCurrentDir, liConfig, ConfigList, myLedEntity);
                        string DefaultXMLStr = ReadDataBase(GT300CurrentDataBaseDir);
                        AppticonCurrentDir = GT300CurrentDir + @"\" + DefaultXMLStr;
                    }
                    else
                    {
                        // Here ProfileName.xml becomes active and is updated in place, so that
                        // file must exist or Load throws.
                        AppticonCurrentDir = GT300CurrentDir + "//" + ProfileName + ".xml";
                        int State1 = (AdSetting.DPILv1State == 1) ? 0x01 : 0x00;
                        int State2 = (AdSetting.DPILv2State == 1) ? 0x02 : 0x00;
                        int State3 = (AdSetting.DPILv3State == 1) ? 0x04 : 0x00;
                        int State4 = (AdSetting.DPILv4State == 1) ? 0x08 : 0x00;
                        int Count = State1 + State2 + State3 + State4;
                        UpdateCurrentProfile(AppticonCurrentDir, ConfigList, AdSetting, myLedEntity, Count);
                    }
                }
                else
                {
                    // When ProfileName equals the default name, only the database is ensured;
                    // AppticonCurrentDir changes only if the database already existed.
                    if (CreateDataBaseXML(GT300CurrentDataBaseDir, DefaultNewConfigName))
                    {
                        AppticonCurrentDir = GT300CurrentDir + "//" + ReadDataBase(GT300CurrentDataBaseDir);
                    }
                }
            }
        }
        #endregion

        #region 设置type类型
        /// <summary>
        /// 设置type类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="AdSetting"></param>
        public bool SetDriverType(HIDClass.DeviceType type, AdvancedSettingEntity AdSetting )
        {
            // No path assigns result, so the method returns false; its effect is the saved
            // profile.
            bool result = false;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Works on the active profile at AppticonCurrentDir; Load throws if InitFile has not
            // set a valid path.
            xmldoc.Load(AppticonCurrentDir);
            XmlNode xnup = xmldoc.SelectSingleNode("//MySetUp");
            XmlNode xnDPI = xmldoc.SelectSingleNode("//DPIData");

            // DPI text is replaced only when the stored DriverType differs from type: a file
            // stamped UA opened with type UC gets AdSetting's DPI values, while a matching type
            // leaves DPIData untouched. The DriverType attribute itself is not changed here.
            if (xnup.Attributes != null)
            {
                // A MySetUp without a DriverType attribute makes this comparison throw.
                if (xnup.Attributes["DriverType"].Value != type.ToString())
                {
                    if (xnDPI != null)
                    {
                        xnDPI.InnerText = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
                    }
                }
            }
            // The file is saved on every call, changed or not.
            xmldoc.Save(AppticonCurrentDir);
            return result;
        }
        #endregion

        #region DPI更新
        /// <summary>
        /// DPI更新
        /// </summary>
        /// <param name="AdSetting"></param>
        /// <returns></returns>
        public bool DPIUpdate(AdvancedSettingEntity AdSetting)
        {
            bool result = false;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(AppticonCurrentDir);
            // Only DPIData's text changes; its DPIState attribute and the other settings stay as
            // they are.
            XmlNode xnDPI = xmldoc.SelectSingleNode("//DPIData");

            if (xnDPI != null)
            {
                xnDPI.InnerText = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
            }

            xmldoc.Save(AppticonCurrentDir);
            return result;
        }
        #endregion

        #region 判断系统版本
        /// <summary>
        /// 判断系统版本
        /// </summary>
        /// <returns></returns>
        public bool StIsHighSystemVersion()
        {
            ///判断是否在Vista或Win7和win8以上系统上运行
            System.OperatingSystem osInfo = System.Environment.OSVersion;
            // Same rule as IsHighSystemVersion: Windows 7 reports 6.1 and counts as high, a 5.1
            // version does not.
            if (osInfo.Version.Major >= 6)
                return true;
            else
                return false;
        }
        #endregion

        #region 判断Xml文本是否符合
        /// <summary>
        /// 判断Xml文本是否符合
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool isXMl(string Path, string type)
        {
            // Every failure, whether a missing file, malformed XML or a missing DriverType
            // attribute, turns into false.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(Path);
                // type is an XPath supplied by the caller, such as //Config; a document without
                // that node fails the check.
                XmlNode root = xmldoc.SelectSingleNode(type);

                if (root != null)
                {
                    // The // prefix searches the whole document, not only below root.
                    XmlNode xnup = root.SelectSingleNode("//MySetUp");

                    if (xnup != null)
                    {
                        // The file passes only when its stored DriverType equals the connected
                        // device type's name, so a UA profile is rejected while a UC device is
                        // connected.
                        if (xnup.Attributes["DriverType"].Value == DeviceInfo._628HID.MyDeviceType.ToString())
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 得到文件路径
        /// <summary>
        /// 得到文件路径
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public ArrayList GetAll(System.IO.DirectoryInfo dir)
        {
            ArrayList myConfigArray = new ArrayList();
            System.IO.FileInfo[] fi = dir.GetFiles();
            foreach (System.IO.FileInfo f in fi)
            {
                // Contains is case-sensitive and matches anywhere in the name, so DataBase.xml,
                // Default.xml and DefaultB.xml are skipped, and so is a profile such as
                // MyDefault.xml.
                if (f.Name.Contains("DataBase") || f.Name.Contains("Default"))
                {
                    continue;
                }
                else
                    myConfigArray.Add(System.IO.Path.GetFileNameWithoutExtension(f.Name));
            }
            System.IO.DirectoryInfo[] dis = dir.GetDirectories();
            foreach (System.IO.DirectoryInfo d in dis)
                GetAll(d);
            return myConfigArray;
        }
        #endregion

        #region 配置初始化
        /// <summary>
        /// 配置初始化
        /// </summary>
        /// <param name="configname"></param>
        /// <param name="DPIState"></param>
        /// <param name="isCopy"></param>
        /// <param name="AdSetting"></param>
        /// <returns></returns>
        public ArrayList InitConfigArray(string configname, int DPIState, bool isCopy, AdvancedSettingEntity AdSetting)
        {
            ArrayList ConfigArray = new ArrayList();
            // true copies the current settings from AdSetting, like the other InitConfigArray
            // overload; false ignores AdSetting and fills device defaults.
            if (isCopy)
            {
                ConfigArray.Add(configname);
                ConfigArray.Add("3");
                ConfigArray.Add("6");
                string DPIstring = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
                ConfigArray.Add(DPIstring);
                ConfigArray.Add(AdSetting.CurrentDPILevel);
                ConfigArray.Add(AdSetting.ReportRate);
                ConfigArray.Add(DPIState);
                ConfigArray.Add(AdSetting.AngleSnapping);
                ConfigArray.Add(AdSetting.Height);
            }
            else
            {
                ConfigArray.Add(configname);
                ConfigArray.Add("3");
                ConfigArray.Add("6");

                // The default DPI text depends on the device type: UA gets one fixed set of five
                // values, every other type the second set.
                if (DeviceInfo._628HID.MyDeviceType == HIDClass.DeviceType.UA)
                    ConfigArray.Add("15 31 63 127 15");
                else
                    ConfigArray.Add("18 36 73 115 18");
                // Defaults of current DPI level 2 and report rate 4, with angle snapping and lift
                // height at 0; only DPIState still comes from the caller.
                ConfigArray.Add("2");
                ConfigArray.Add("4");
                ConfigArray.Add(DPIState);
                ConfigArray.Add("0");
                ConfigArray.Add("0");
            }

            return ConfigArray;
        }
        #endregion

        #region 覆盖语言字体
        /// <summary>
        /// 覆盖语言字体
        /// </summary>
        public void SwichLanguageFont()
        {
            // Languages outside the eleven listed leave the three statics as they were, which on a
            // first call means an empty font name and size 9.
            switch (CurrentLan)
            {
                case "Chinese":
                    fontname = "微软雅黑";
                    fontnametwo = "微软雅黑";
                    fontsize = 9;
                    break;
                case "English":
                    fontsize = 9;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                case "Spanish":
                    fontsize = 9;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                case "ChineseTran":
                    fontsize = 9;
                    fontname = "微软雅黑";
                    fontnametwo = "微软雅黑";
                    break;
                // French and German alone use size 8; every other listed language uses 9.
                case "French":
                    fontsize = 8;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                case "German":
                    fontsize = 8;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                case "Russian":
                    fontsize = 9;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                case "Italian":
                    fontsize = 9;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
                // Japanese is the only case where fontname and fontnametwo differ.
                case "Japanese":
                    fontname ="MS Gothic";
                    fontnametwo = "ms ui gothic";
                    fontsize = 9;
                    break;
                case "Korean":
                    fontname = "Batang";
                    fontnametwo = "Batang";
                    fontsize = 9;
                    break;
                case "Portuguese":
                    fontsize = 9;
                    fontname = "Segoe UI";
                    fontnametwo = "Segoe UI";
                    break;
            }
        }
        #endregion

        #region 获取语言
        /// <summary>
        /// 获取语言
        /// </summary>
        /// <returns></returns>
        public string GetLanguage()
        {
            try
            {
                Microsoft.Win32.RegistryKey Key1 = null;

                string retStr = null;

                // The subkey under HKEY_CURRENT_USER is opened with write access (second argument
                // true); OpenSubKey returns null when the key does not exist, which the next check
                // handles.
                Key1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\BRIVERIA MU201G Gaming Mouse\\MU201G\\Settings", true);

                if (Key1 == null)
                    return "";

                // A missing LANGUAGE value gives an empty string, which LanguageSetting treats as
                // no choice and replaces with DefaultLanName.
                if (Key1.GetValue("LANGUAGE") != null)
                {
                    retStr = Key1.GetValue("LANGUAGE").ToString();
                    Key1.Close();
                    return retStr;
                }
                else
                {
                    Key1.Close();
                    return "";
                }
            }
            catch (Exception)
            {
                // Registry errors, such as being refused write access to the key, also give an
                // empty string.
                return "";
            }
        }
        #endregion

        #region 复制文件夹
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="dPath"></param>
        public void CopyFolder(string sPath, string dPath) //自定义文件夹以及其文件的复制
        {
            // The destination is created first so copying into a new tree works; an existing
            // folder is reused.
            if (!Directory.Exists(dPath))
            {
                Directory.CreateDirectory(dPath);
            }
            DirectoryInfo sDir = new DirectoryInfo(sPath);
            // GetFiles throws if sPath does not exist, and the exception reaches the caller.
            FileInfo[] fileArray = sDir.GetFiles();
            foreach (FileInfo file in fileArray)
            {
                // The second argument allows overwriting, so copying again replaces files copied
                // earlier.
                file.CopyTo(dPath + @"\" + file.Name, true);
            }
            DirectoryInfo dDir = new DirectoryInfo(dPath);
            DirectoryInfo[] subDirArray = sDir.GetDirectories();

            foreach (DirectoryInfo subDir in subDirArray)
            {
                // Recursion mirrors each subfolder under dPath with the same name, to any depth.
                CopyFolder(subDir.FullName, dPath + "//" + subDir.Name);
            }
        }
        #endregion

        #region 判断文件是否存在
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="FileDir"></param>
        /// <returns></returns>
        public bool isExistXMLFile(string FileDir)
        {
            // File.Exists returns false rather than throwing for a null or empty path or one the
            // process cannot access.
            if (File.Exists(FileDir))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 创建数据库XML
        /// <summary>
        /// 创建数据库XML
        /// </summary>
        /// <param name="DataBaseFileDir"></param>
        /// <param name="defaultconfigname"></param>
        /// <returns></returns>
        public bool CreateDataBaseXML(string DataBaseFileDir, string defaultconfigname)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            // The result reports whether the file was already there: false after writing a new
            // database, true when it existed and nothing was written.
            if (!isExistXMLFile(DataBaseFileDir))
            {
                // An empty file is created first and Save later replaces its content; Close
                // releases the handle so Save can open the file.
                File.Create(DataBaseFileDir).Close();
                xmlDocReadXml.AppendChild(xmlDocReadXml.CreateXmlDeclaration("1.0", "utf-8", ""));

                XmlNode root = xmlDocReadXml.CreateNode("element", "MyDataBase", "");
                XmlElement CurrentConfigFile = xmlDocReadXml.CreateElement("CurrentConfigFile");

                XmlNode Fatherlist = xmlDocReadXml.CreateElement("element", "ConfigFile", "");

                XmlElement ConfigName = xmlDocReadXml.CreateElement("ConfigFileName");
                XmlElement ConfigAppName = xmlDocReadXml.CreateElement("ConfigAppName");

                // The given name goes into both CurrentConfigFile and the single entry's
                // ConfigFileName, so ReadDataBase and ReadDataBaseName both return it afterwards.
                CurrentConfigFile.InnerText = defaultconfigname;
                ConfigName.InnerText = defaultconfigname;
                // The app name starts as a fixed label; UpDataBaseProfile later replaces it with
                // the profile name.
                ConfigAppName.InnerText = "默认";

                Fatherlist.AppendChild(ConfigName);
                Fatherlist.AppendChild(ConfigAppName);

                root.AppendChild(CurrentConfigFile);
                root.AppendChild(Fatherlist);
                xmlDocReadXml.AppendChild(root);
                xmlDocReadXml.Save(DataBaseFileDir);

                return false;
            }
            else
            {
                return true;
            }

        }
        #endregion

        #region profile
        /// <summary>
        /// 写档案模式
        /// </summary>
        public void WritConfigProfileMode(string ProfileName, GLOAB_SETTING gloab_setting, KEY_REGIST_T[] key_function, List<ELVAVELComboxEx> MyButtonList)
        {
        }
        #endregion

        #region 写配置文件
        /// <summary>
        /// 写配置文件
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="ConfigDetail"></param>
        /// <param name="ConfigList"></param>
        public void WriteConfigDetail(string ConfigFileDir, ArrayList ConfigDetail, List<CommonEntity> ConfigList, LEDentity Ledentity)
        {

            // Builds the whole profile from scratch and overwrites ConfigFileDir, so macros, App
            // paths or update records in an existing file are lost; InitFile uses the update
            // methods instead when the file exists.
            XmlDocument xmlDocReadXml = new XmlDocument();
            File.Create(ConfigFileDir).Close();
            xmlDocReadXml.AppendChild(xmlDocReadXml.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement root = xmlDocReadXml.CreateElement("Config");

            XmlElement WheelLines = xmlDocReadXml.CreateElement("WheelLines");
            XmlElement DoubleClkSpeed = xmlDocReadXml.CreateElement("DoubleClkSpeed");
            XmlElement DPIData = xmlDocReadXml.CreateElement("DPIData");

            XmlElement DPILevel = xmlDocReadXml.CreateElement("DPILevel");
            XmlElement RPLevel = xmlDocReadXml.CreateElement("RPLevel");
            XmlElement LiftHeight = xmlDocReadXml.CreateElement("LiftHeight");
            XmlElement AngleSnapping = xmlDocReadXml.CreateElement("AngleSnapping");
            // MyMacros starts empty and the macro methods fill it later.
            XmlNode MyMacros = xmlDocReadXml.CreateElement("MyMacros");

            // ConfigDetail must hold at least nine items in InitConfigArray's order, or the
            // indexing throws.
            WheelLines.InnerText = ConfigDetail[1].ToString();
            DoubleClkSpeed.InnerText = ConfigDetail[2].ToString();
            DPIData.InnerText = ConfigDetail[3].ToString();
            // DPIState is kept as an attribute on DPIData so the readers can split the level flags
            // back out.
            DPIData.SetAttribute("DPIState", ConfigDetail[6].ToString());
            DPILevel.InnerText = ConfigDetail[4].ToString();
            RPLevel.InnerText = ConfigDetail[5].ToString();

            AngleSnapping.InnerText = ConfigDetail[7].ToString();
            LiftHeight.InnerText = ConfigDetail[8].ToString(); ;

            XmlElement xmlSet = xmlDocReadXml.CreateElement("MySetUp");
            // The file is stamped with the connected device type; isXMl, SetDriverType and
            // FindMacroPC compare against this value later.
            xmlSet.SetAttribute("DriverType", DeviceInfo._628HID.MyDeviceType.ToString());

            // Key bindings are appended before the setting elements, so KeyData elements come
            // first in MySetUp in ConfigList order; UpdateCurrentProfile depends on this to pair
            // child i with ConfigList[i].
            foreach (CommonEntity co in ConfigList)
            {
                XmlElement element = xmlDocReadXml.CreateElement("KeyData");

                element.SetAttribute("MouseKeyName", co.MouseKeyName.ToString());
                element.SetAttribute("MouseIndex", co.MouseIndex.ToString());
                element.SetAttribute("UsingID", co.UsingID.ToString());
                element.SetAttribute("UsingDataOne", co.UsingDataOne.ToString());
                element.SetAttribute("UsingDataTwo", co.UsingDataTwo.ToString());
                element.SetAttribute("UsingDataThree", co.UsingDataThree.ToString());
                element.SetAttribute("UsingDataFour", co.UsingDataFour.ToString());
                // App starts empty; SaveExePath fills it when a key is bound to launch a program,
                // and AppExPath reads it back.
                element.SetAttribute("App", "");
                element.InnerText = co.ConfigName;
                xmlSet.AppendChild(element);
            }

            string colorbuf = string.Empty;
            // Colour bytes are joined with spaces and the trailing space trimmed, so 255, 0 and 16
            // become 255 0 16; the readers split on single spaces to rebuild the array.
            for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
            {
                colorbuf = colorbuf + Ledentity.ColorBuff[i] + " ";
            }

            XmlElement MyLight = xmlDocReadXml.CreateElement("MyLight");
            MyLight.SetAttribute("MyLightMode", Ledentity.Mode.ToString());
            MyLight.SetAttribute("MyLightIndex", Ledentity.ModeIndex.ToString());
            MyLight.SetAttribute("ColorIndex", Ledentity.ColorIndex.ToString());
            MyLight.SetAttribute("MyLightBreather", Ledentity.LightBreather.ToString());
            MyLight.SetAttribute("BreatherFrame", Ledentity.BreatherFrame.ToString());
            MyLight.SetAttribute("ColorCycleFrame", Ledentity.ColorCycleFrame.ToString());
            MyLight.SetAttribute("customerFrame", Ledentity.customerFrame.ToString());
            MyLight.SetAttribute("CustomizeColorIndex", Ledentity.CustomizeColorIndex.ToString());
            MyLight.InnerText = colorbuf.Trim();
            try
            {
                xmlSet.AppendChild(WheelLines);
                xmlSet.AppendChild(DoubleClkSpeed);
                xmlSet.AppendChild(DPIData);
                xmlSet.AppendChild(DPILevel);
                xmlSet.AppendChild(RPLevel);
                xmlSet.AppendChild(AngleSnapping);
                xmlSet.AppendChild(LiftHeight);

                // Final order under Config is MySetUp, MyLight, MyMacros.
                root.AppendChild(xmlSet);
                root.AppendChild(MyLight);
                root.AppendChild(MyMacros);

                xmlDocReadXml.AppendChild(root);
            }
            catch (Exception)
            {
            }
            // Save writes over the empty file created at the start.
            xmlDocReadXml.Save(ConfigFileDir);
        }
        #endregion

        #region 更新LED灯的状态
        /// <summary>
        /// 更新LED灯的状态
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="Ledentity"></param>
        public void UpdateLED(string ConfigFileDir, LEDentity Ledentity)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;
            xmlDocReadXml.Load(ConfigFileDir);
            // Uses the first MyLight anywhere in the document; without one the file is neither
            // changed nor saved.
            XmlNode MyLight = xmlDocReadXml.SelectSingleNode("//MyLight");
            string colorbuff = string.Empty;
            if (MyLight != null)
            {
                for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
                {
                    colorbuff = colorbuff + Ledentity.ColorBuff[i] + " ";
                }
                // The attribute writes sit inside a loop over MyLight's child nodes, so they run
                // once per child, normally the one colour text node; a MyLight with empty text has
                // no children and keeps its old values, though the file is still saved.
                for (int i = 0; i < MyLight.ChildNodes.Count; i++)
                {
                    // Elements without a MyLightMode attribute are skipped; once it exists, the
                    // other attributes must exist too or the assignments throw.
                    if (MyLight.Attributes["MyLightMode"] != null)
                    {
                        MyLight.Attributes["MyLightMode"].Value = Ledentity.Mode.ToString();
                        MyLight.Attributes["MyLightIndex"].Value = Ledentity.ModeIndex.ToString();
                        MyLight.Attributes["ColorIndex"].Value = Ledentity.ColorIndex.ToString();
                        MyLight.Attributes["MyLightBreather"].Value = Ledentity.LightBreather.ToString();
                        MyLight.Attributes["BreatherFrame"].Value = Ledentity.BreatherFrame.ToString();
                        MyLight.Attributes["ColorCycleFrame"].Value = Ledentity.ColorCycleFrame.ToString();
                        MyLight.Attributes["customerFrame"].Value = Ledentity.customerFrame.ToString();
                        MyLight.Attributes["CustomizeColorIndex"].Value = Ledentity.CustomizeColorIndex.ToString();
                        MyLight.InnerText = colorbuff.Trim();
                    }
                }
                xmlDocReadXml.Save(ConfigFileDir);
            }
        }
        #endregion

        #region 更新当前配置文件
        /// <summary>
        /// 更新当前配置文件
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="ConfigList"></param>
        public void UpdateCurrentProfile(string ConfigFileDir, List<CommonEntity> ConfigList, AdvancedSettingEntity AdSetting, LEDentity Ledentity)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            // Edits the profile in place, keeping the macros and App paths that WriteConfigDetail
            // would erase.
            xmlDocReadXml.Load(ConfigFileDir);

            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MySetUp");
            XmlNode MyLight = xmlDocReadXml.SelectSingleNode("//MyLight");
            XmlElement root = xmlDocReadXml.CreateElement("Config");

            if (xn != null)
            {
                // Elements always have an Attributes collection, but a missing DriverType
                // attribute still throws on this assignment.
                if (xn.Attributes != null)
                    xn.Attributes["DriverType"].Value = DeviceInfo._628HID.MyDeviceType.ToString();

                string DPIstring = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
                // Each setting element must exist under MySetUp; a missing one throws before
                // anything is saved.
                xn.SelectSingleNode("DPIData").InnerText = DPIstring;
                // The mask is rebuilt from the level flags, which must each be 0 or 1 to match the
                // bit form: flags 1, 0, 1, 1 give 1 + 0 + 4 + 8 = 13.
                xn.SelectSingleNode("DPIData").Attributes["DPIState"].Value = (AdSetting.DPILv1State + AdSetting.DPILv2State * 2 + AdSetting.DPILv3State * 4 + AdSetting.DPILv4State * 8).ToString();
                xn.SelectSingleNode("DPILevel").InnerText = AdSetting.CurrentDPILevel.ToString();
                xn.SelectSingleNode("RPLevel").InnerText = AdSetting.ReportRate.ToString();
                // These two come from AdSetting here, whereas InitConfigArray writes fixed
                // starting values. Angle snapping and lift height are not touched; SaveAdvanced
                // writes those.
                xn.SelectSingleNode("WheelLines").InnerText = AdSetting.WheelLines.ToString();
                xn.SelectSingleNode("DoubleClkSpeed").InnerText = AdSetting.DoubleClkSpeed.ToString();

                // Child i is paired with ConfigList[i] by position, and a KeyData node changes
                // only when its MouseIndex also equals that entry's MouseIndex. Setting elements
                // have no MouseIndex and are skipped before ConfigList is indexed. ConfigList
                // needs at least as many entries as the leading KeyData nodes, or the index
                // throws.
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        // If the third child has MouseIndex 2, it is updated only when
                        // ConfigList[2].MouseIndex is also 2; otherwise it keeps its stored
                        // values.
                        if (xn.ChildNodes[i].Attributes["MouseIndex"].Value == ConfigList[i].MouseIndex.ToString())
                        {
                            xn.ChildNodes[i].Attributes["UsingID"].Value = ConfigList[i].UsingID.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataOne"].Value = ConfigList[i].UsingDataOne.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataTwo"].Value = ConfigList[i].UsingDataTwo.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataThree"].Value = ConfigList[i].UsingDataThree.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataFour"].Value = ConfigList[i].UsingDataFour.ToString();
                            xn.ChildNodes[i].Attributes["MouseKeyName"].Value = ConfigList[i].MouseKeyName.ToString();
                            // The element text holds the function's display name.
                            xn.ChildNodes[i].InnerText = ConfigList[i].ConfigName;
                        }
                    }
                }
            }

            // Profiles without a MyLight element get one appended at the end of the Config root,
            // after MyMacros.
            if (MyLight == null)
            {
                string colorbuff = string.Empty;

                for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
                {
                    colorbuff = colorbuff + Ledentity.ColorBuff[i] + " ";
                }
                XmlElement MyLightTwo = xmlDocReadXml.CreateElement("MyLight");
                MyLightTwo.SetAttribute("MyLightMode", Ledentity.Mode.ToString());
                MyLightTwo.SetAttribute("MyLightIndex", Ledentity.ModeIndex.ToString());
                MyLightTwo.SetAttribute("ColorIndex", Ledentity.ColorIndex.ToString());
                MyLightTwo.SetAttribute("MyLightBreather", Ledentity.LightBreather.ToString());
                MyLightTwo.SetAttribute("BreatherFrame", Ledentity.BreatherFrame.ToString());
                MyLightTwo.SetAttribute("ColorCycleFrame", Ledentity.ColorCycleFrame.ToString());
                MyLightTwo.SetAttribute("customerFrame", Ledentity.customerFrame.ToString());
                MyLightTwo.SetAttribute("CustomizeColorIndex", Ledentity.CustomizeColorIndex.ToString());
                MyLightTwo.InnerText = colorbuff.Trim();
                // DocumentElement is the Config root written by WriteConfigDetail.
                xmlDocReadXml.DocumentElement.AppendChild(MyLightTwo);
            }
            else
            {
                string colorbuff = string.Empty;
                for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
                {
                    colorbuff = colorbuff + Ledentity.ColorBuff[i] + " ";
                }

                // As in UpdateLED, the writes repeat once per child node and run only when MyLight
                // has text.
                for (int i = 0; i < MyLight.ChildNodes.Count; i++)
                {
                    if (MyLight.Attributes["MyLightMode"] != null)
                    {
                        MyLight.Attributes["MyLightMode"].Value = Ledentity.Mode.ToString();
                        MyLight.Attributes["MyLightIndex"].Value = Ledentity.ModeIndex.ToString();
                        MyLight.Attributes["MyLightBreather"].Value = Ledentity.LightBreather.ToString();
                        MyLight.Attributes["BreatherFrame"].Value = Ledentity.BreatherFrame.ToString();
                        MyLight.Attributes["ColorCycleFrame"].Value = Ledentity.ColorCycleFrame.ToString();
                        MyLight.Attributes["customerFrame"].Value = Ledentity.customerFrame.ToString();
                        MyLight.Attributes["CustomizeColorIndex"].Value = Ledentity.CustomizeColorIndex.ToString();
                        MyLight.Attributes["ColorIndex"].Value = Ledentity.ColorIndex.ToString();
                        MyLight.InnerText = colorbuff.Trim();
                    }
                }
            }

            xmlDocReadXml.Save(ConfigFileDir);
        }
        #endregion

        #region 更新当前键位
        /// <summary>
        /// 更新当前键位
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="Co"></param>
        /// <param name="Name"></param>
        public void UpdateCurrentProfileKey(string ConfigFileDir, CommonEntity Co, string Name)
        {

            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;
            xmlDocReadXml.Load(ConfigFileDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MySetUp");
            XmlNode MyLight = xmlDocReadXml.SelectSingleNode("//MyLight");
            XmlElement root = xmlDocReadXml.CreateElement("Config");

            if (xn != null)
            {
                // Matching here is by MouseIndex alone, wherever the element sits, so every
                // KeyData carrying Co's MouseIndex is updated.
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        if (xn.ChildNodes[i].Attributes["MouseIndex"].Value == Co.MouseIndex.ToString())
                        {
                            xn.ChildNodes[i].Attributes["UsingID"].Value = Co.UsingID.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataOne"].Value = Co.UsingDataOne.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataTwo"].Value = Co.UsingDataTwo.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataThree"].Value = Co.UsingDataThree.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataFour"].Value = Co.UsingDataFour.ToString();
                            xn.ChildNodes[i].Attributes["MouseKeyName"].Value = Co.MouseKeyName.ToString();
                            // Name replaces the display text instead of Co.ConfigName.
                            xn.ChildNodes[i].InnerText = Name;
                        }
                    }
                }
                // Saved only when MySetUp exists; otherwise the file is left as it was.
                xmlDocReadXml.Save(ConfigFileDir);
            }
        }
        #endregion
        /// <summary>
        /// 修改DPI状态
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="State"></param>
        public void ModifyDPIState(string ConfigFileDir,byte State)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;
            xmlDocReadXml.Load(ConfigFileDir);
            // State is the whole level bitmask, so 0x0B reads back as levels 1, 2 and 4 enabled; a
            // DPIData without the DPIState attribute makes the assignment throw.
            XmlNode DPIData = xmlDocReadXml.SelectSingleNode("//DPIData");
            if(DPIData!=null)
            {
                DPIData.Attributes["DPIState"].Value = State.ToString();
                xmlDocReadXml.Save(ConfigFileDir);
            }
        }
        #region 更新当前配置文件
        /// <summary>
        /// 更新当前配置文件
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="ConfigList"></param>
        public void UpdateCurrentProfile(string ConfigFileDir, List<CommonEntity> ConfigList, AdvancedSettingEntity AdSetting, LEDentity Ledentity, int Count)
        {
            #region 内部参数
            // Same in-place update as the four-argument overload, except that DPIState comes from
            // Count as the caller computed it, for example 11 for levels 1, 2 and 4.
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            xmlDocReadXml.Load(ConfigFileDir);

            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MySetUp");
            XmlNode MyLight = xmlDocReadXml.SelectSingleNode("//MyLight");
            XmlElement root = xmlDocReadXml.CreateElement("Config");

            if (xn != null)
            {
                if (xn.Attributes != null)
                    xn.Attributes["DriverType"].Value = DeviceInfo._628HID.MyDeviceType.ToString();

                string DPIstring = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
                xn.SelectSingleNode("DPIData").InnerText = DPIstring;
                // Count is stored as given, without being limited to the four level bits.
                xn.SelectSingleNode("DPIData").Attributes["DPIState"].Value = Count.ToString();
                xn.SelectSingleNode("DPILevel").InnerText = AdSetting.CurrentDPILevel.ToString();
                xn.SelectSingleNode("RPLevel").InnerText = AdSetting.ReportRate.ToString();
                xn.SelectSingleNode("WheelLines").InnerText = AdSetting.WheelLines.ToString();
                xn.SelectSingleNode("DoubleClkSpeed").InnerText = AdSetting.DoubleClkSpeed.ToString();

                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        if (xn.ChildNodes[i].Attributes["MouseIndex"].Value == ConfigList[i].MouseIndex.ToString())
                        {
                            xn.ChildNodes[i].Attributes["UsingID"].Value = ConfigList[i].UsingID.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataOne"].Value = ConfigList[i].UsingDataOne.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataTwo"].Value = ConfigList[i].UsingDataTwo.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataThree"].Value = ConfigList[i].UsingDataThree.ToString();
                            xn.ChildNodes[i].Attributes["UsingDataFour"].Value = ConfigList[i].UsingDataFour.ToString();
                            xn.ChildNodes[i].Attributes["MouseKeyName"].Value = ConfigList[i].MouseKeyName.ToString();
                            xn.ChildNodes[i].InnerText = ConfigList[i].ConfigName;
                        }
                    }
                }
            }

            if (MyLight == null)
            {
                string colorbuff = string.Empty;

                for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
                {
                    colorbuff = colorbuff + Ledentity.ColorBuff[i] + " ";
                }
                XmlElement MyLightTwo = xmlDocReadXml.CreateElement("MyLight");
                MyLightTwo.SetAttribute("MyLightMode", Ledentity.Mode.ToString());
                MyLightTwo.SetAttribute("MyLightIndex", Ledentity.ModeIndex.ToString());
                MyLightTwo.SetAttribute("ColorIndex", Ledentity.ColorIndex.ToString());
                MyLightTwo.SetAttribute("MyLightBreather", Ledentity.LightBreather.ToString());
                MyLightTwo.SetAttribute("BreatherFrame", Ledentity.BreatherFrame.ToString());
                MyLightTwo.SetAttribute("ColorCycleFrame", Ledentity.ColorCycleFrame.ToString());
                MyLightTwo.SetAttribute("customerFrame", Ledentity.customerFrame.ToString());
                MyLightTwo.SetAttribute("CustomizeColorIndex", Ledentity.CustomizeColorIndex.ToString());
                MyLightTwo.InnerText = colorbuff.Trim();
                xmlDocReadXml.DocumentElement.AppendChild(MyLightTwo);
            }
            else
            {
                string colorbuff = string.Empty;
                for (int i = 0; i < Ledentity.ColorBuff.Length; i++)
                {
                    colorbuff = colorbuff + Ledentity.ColorBuff[i] + " ";
                }

                for (int i = 0; i < MyLight.ChildNodes.Count; i++)
                {
                    if (MyLight.Attributes["MyLightMode"] != null)
                    {
                        MyLight.Attributes["MyLightMode"].Value = Ledentity.Mode.ToString();
                        MyLight.Attributes["MyLightIndex"].Value = Ledentity.ModeIndex.ToString();
                        MyLight.Attributes["MyLightBreather"].Value = Ledentity.LightBreather.ToString();
                        MyLight.Attributes["BreatherFrame"].Value = Ledentity.BreatherFrame.ToString();
                        MyLight.Attributes["ColorCycleFrame"].Value = Ledentity.ColorCycleFrame.ToString();
                        MyLight.Attributes["customerFrame"].Value = Ledentity.customerFrame.ToString();
                        MyLight.Attributes["CustomizeColorIndex"].Value = Ledentity.CustomizeColorIndex.ToString();
                        MyLight.Attributes["ColorIndex"].Value = Ledentity.ColorIndex.ToString();
                        MyLight.InnerText = colorbuff.Trim();
                    }
                }
            }
            #endregion
            xmlDocReadXml.Save(ConfigFileDir);
        }
        #endregion

        #region 修改宏配置文件
        /// <summary>
        /// 修改宏配置文件
        /// </summary>
        /// <param name="mst"></param>
        /// <param name="AppticonCurrentDir"></param>
        public void UpdateProfileMacro(MacroStruct mst, string AppticonCurrentDir)
        {
            // The AppticonCurrentDir parameter hides the static field of the same name, so this
            // overload edits whatever file the caller passes.
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                // Both branches end the same way: entries with mst's name are removed and a fresh
                // one is appended with Apply 1; the branch only skips the removal loop when
                // MyMacros is empty.
                if (xn.ChildNodes.Count > 0)
                {
                    // The children are copied to a list first because removing nodes from the live
                    // child list while iterating it would skip the node after each removal.
                    foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
                    {
                        // Every child needs a MacroName attribute, or this comparison throws.
                        if (node.Attributes["MacroName"].Value == mst.MacroName.ToString())
                        {
                            xn.RemoveChild(node);
                        }
                    }
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    // Apply 1 marks the macro as in use; ReadCurrentProfile(string, int),
                    // ReadCurrentProfileB and FindMacroList load only entries with this value.
                    macro.SetAttribute("Apply", "1");
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    // Keys are joined with single spaces, so keys 4, 0 and 5 give the text 4 0 5.
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
                else
                {
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    macro.SetAttribute("Apply", "1");
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
            }

            // Saved even when MyMacros is absent, in which case the content is unchanged.
            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 修改宏属性
        /// <summary>
        /// 修改宏属性
        /// </summary>
        /// <param name="mst"></param>
        /// <param name="AppticonCurrentDir"></param>
        public void ModifyProfileMacro(MacroStruct mst, string AppticonCurrentDir)
        {
            // macro holds the new ID once the named entry is found; checkIdClash then marks the
            // first later entry carrying that ID.
            int macro = 0;
            bool checkIdClash = false;
            bool found = false;
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;
            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                // Entries are visited in file order, so only those after the match are checked.
                // With entries A id 2, B id 5, C id 2, modifying B to id 2 sets B's ID to 2 and
                // C's Apply to 0, while A keeps its Apply value.
                foreach (XmlNode node in xn)
                {
                    if (node.Attributes["MacroName"].Value == mst.MacroName.ToString())
                    {
                        // Setting both flags makes later entries be checked for an ID clash and
                        // stops a new entry from being appended.
                        macro = mst.MacroID;
                        found = true;
                        checkIdClash = true;
                        string key = string.Empty;
                        // The entry keeps its position and Apply value; only its ID and key text
                        // change.
                        node.Attributes["MacroID"].Value = mst.MacroID.ToString();
                        for (int i = 0; i < mst.KeyList.Count; i++)
                        {
                            key = key + mst.KeyList[i] + " ";
                        }
                        // Every child of the entry, normally its single Macro element, gets the
                        // new key text.
                        foreach (XmlNode CNode in node)
                        {
                            CNode.InnerText = key.Trim();
                        }
                    }
                    else if (checkIdClash)
                    {
                        // Only the first clashing entry is turned off, because the flag is cleared
                        // on the first hit.
                        if (node.Attributes["MacroID"].Value == macro.ToString())
                        {
                            checkIdClash = false;
                            node.Attributes["Apply"].Value = "0";
                        }
                    }
                }
                // A name not found in the file is added as a new applied entry, without checking
                // other entries for the same ID.
                if (!found)
                {
                    XmlElement macroroot = xmlDocReadXml.CreateElement("MacroRoot");
                    macroroot.SetAttribute("MacroName", mst.MacroName);
                    macroroot.SetAttribute("MacroID", mst.MacroID.ToString());
                    macroroot.SetAttribute("Apply", "1");
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macroroot.AppendChild(Element);
                    xn.AppendChild(macroroot);
                }
            }
            // When MyMacros is absent the file is saved with its content unchanged.
            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 更新当前修改的宏
        /// <summary>
        /// 更新当前修改的宏
        /// </summary>
        /// <param name="mst"></param>
        public void UpdateProfileMacro(MacroStruct mst)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            // Works on the active profile in the static AppticonCurrentDir.
            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                if (xn.ChildNodes.Count > 0)
                {
                    // Same-named entries are removed and every other entry gets Apply 0, so after
                    // this call no macro in the file is marked applied.
                    foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
                    {
                        if (node.Attributes["MacroName"].Value == mst.MacroName.ToString())
                        {
                            xn.RemoveChild(node);
                        }
                        else
                        {
                            node.Attributes["Apply"].Value = "0";
                        }
                    }
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    // The replacement is also stored with Apply 0 whenever other entries existed,
                    // whatever mst.IsApply says.
                    macro.SetAttribute("Apply", "0");
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
                else
                {
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    // Only in an empty MyMacros does mst.IsApply decide the Apply value: true
                    // gives 1, false gives 0.
                    macro.SetAttribute("Apply", mst.IsApply ? "1" : "0");
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
            }

            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 创建宏
        /// <summary>
        /// 创建宏
        /// </summary>
        /// <param name="mst"></param>
        public void CreatMacro(MacroStruct mst)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {

                // Appends without looking for an entry with the same name or ID, so two calls
                // leave two entries and ReadMacro then returns the later one.
                XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                macro.SetAttribute("MacroName", mst.MacroName);
                macro.SetAttribute("MacroID", mst.MacroID.ToString());
                // New macros start unapplied; readers that filter on Apply 1 ignore them until
                // another method sets it.
                macro.SetAttribute("Apply", "0");
                XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                string key = string.Empty;
                for (int i = 0; i < mst.KeyList.Count; i++)
                {
                    key = key + mst.KeyList[i] + " ";
                }
                Element.InnerText = key.Trim();
                macro.AppendChild(Element);
                xn.AppendChild(macro);

            }

            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 修改宏的值
        // 更新当前修改的宏
        public void UpdateProfileMacro(MacroStruct mst, int ii)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                if (xn.ChildNodes.Count > 0)
                {
                    foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
                    {
                        // An entry is removed when either its ID or its name matches. With entries
                        // Fire id 3 and Walk id 4, writing Run with id 3 removes Fire and keeps
                        // Walk.
                        if (node.Attributes["MacroID"].Value == mst.MacroID.ToString())
                        {
                            xn.RemoveChild(node);
                        }
                        else if (node.Attributes["MacroName"].Value == mst.MacroName.ToString())
                        {
                            xn.RemoveChild(node);
                        }

                    }

                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    // ii is written as the Apply text, so 1 applies the macro and 0 leaves it
                    // unapplied.
                    macro.SetAttribute("Apply", ii.ToString());
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
                else
                {
                    // In an empty MyMacros the new entry gets no Apply attribute;
                    // ReadCurrentProfile(string, int) and FindMacroList skip such entries, and
                    // FindMacroPC reports it as not applied.
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
            }

            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 更新当前宏的名称
        /// <summary>
        /// 更新当前宏的名称
        /// </summary>
        /// <param name="mst"></param>
        /// <param name="List"></param>
        /// <param name="oldName"></param>
        public void UpdateProfileMacroName(MacroStruct mst, List<CommonEntity> List, string oldName)
        {

            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;

            xmlDocReadXml.Load(AppticonCurrentDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            XmlNode MySetUp = xmlDocReadXml.SelectSingleNode("//MySetUp");

            if (xn != null)
            {
                if (xn.ChildNodes.Count > 0)
                {
                    // Every entry named oldName is renamed; its ID, Apply flag and keys are kept.
                    foreach (XmlNode node in xn)
                    {
                        if (node.Attributes["MacroName"].Value == oldName)
                        {
                            node.Attributes["MacroName"].Value = mst.MacroName;
                        }
                    }
                }
                else
                {
                    // If MyMacros is empty, mst is added as a new entry instead, without an Apply
                    // attribute.
                    XmlElement macro = xmlDocReadXml.CreateElement("MacroRoot");
                    macro.SetAttribute("MacroName", mst.MacroName);
                    macro.SetAttribute("MacroID", mst.MacroID.ToString());
                    XmlElement Element = xmlDocReadXml.CreateElement("Macro");

                    string key = string.Empty;
                    for (int i = 0; i < mst.KeyList.Count; i++)
                    {
                        key = key + mst.KeyList[i] + " ";
                    }
                    Element.InnerText = key.Trim();
                    macro.AppendChild(Element);
                    xn.AppendChild(macro);
                }
            }

            if (MySetUp != null)
            {
                // Key display names are then refreshed from List by position, with the same
                // position-and-MouseIndex pairing as UpdateCurrentProfile, so keys bound to the
                // renamed macro show the new name when List carries it.
                for (int i = 0; i < MySetUp.ChildNodes.Count; i++)
                {
                    if (MySetUp.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        if (MySetUp.ChildNodes[i].Attributes["MouseIndex"].Value == List[i].MouseIndex.ToString())
                        {
                            MySetUp.ChildNodes[i].InnerText = List[i].ConfigName;
                        }
                    }
                }
            }

            xmlDocReadXml.Save(AppticonCurrentDir);
        }
        #endregion

        #region 宏的绑定
        /// <summary>
        /// 宏的绑定
        /// </summary>
        /// <param name="ConfigFileDir"></param>
        /// <param name="ConfigList"></param>
        public void UpdateProfileApply(string ConfigFileDir, List<CommonEntity> ConfigList)
        {
            XmlDocument xmlDocReadXml = new XmlDocument();
            xmlDocReadXml.XmlResolver = null;
            xmlDocReadXml.Load(ConfigFileDir);
            XmlNode xn = xmlDocReadXml.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                if (xn.ChildNodes.Count > 0)
                {
                    // An entry is marked applied when any binding in ConfigList uses a macro code
                    // (UsingID 0xF0 to 0xF3) and names it by ConfigName. Entries with no such
                    // binding keep their Apply value; nothing is set to 0 here.
                    foreach (XmlNode node in xn)
                    {
                        foreach (CommonEntity co in ConfigList)
                        {
                            if ((co.UsingID == 0xF0) || (co.UsingID == 0xF1) || (co.UsingID == 0xF2)
                                || (co.UsingID == 0xF3))
                            {
                                // Name match only; the binding's UsingDataOne is not compared with
                                // MacroID.
                                if (node.Attributes["MacroName"].Value == co.ConfigName.ToString())
                                {
                                    node.Attributes["Apply"].Value = "1";
                                }
                            }
                        }
                    }
                }
                // Saved only when MyMacros exists.
                xmlDocReadXml.Save(ConfigFileDir);
            }
        }
        #endregion

        #region 读当前配置文件
        /// <summary>
        /// 读当前配置文件
        /// </summary>
        /// <param name="Profile"></param>
        public void ReadCurrentProfile(string Profile)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Load throws for a missing or malformed profile, and the reader does not catch it.
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");
            XmlNode LedNode = xmldoc.SelectSingleNode("//MyLight");
            XmlNode MacroNode = xmldoc.SelectSingleNode("//MyMacros");

            // The three result objects are replaced before reading, so values from an earlier
            // profile do not carry over; MacroCmdSave is not reset and keeps growing.
            MyConfigEntity = new List<CommonEntity>();
            MyAdSetting = new AdvancedSettingEntity();
            MyLEDentity = new LEDentity();

            if (xn != null)
            {
                // MySetUp children are told apart by the MouseIndex attribute: with it a child is
                // a key binding, without it the element name selects the setting.
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    CommonEntity Co = new CommonEntity();
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        // A missing attribute throws on .Value and non-numeric text throws in
                        // Convert.ToInt32, and either stops the whole read.
                        Co.MouseIndex = Convert.ToInt32(xn.ChildNodes[i].Attributes["MouseIndex"].Value);
                        Co.MouseKeyName = xn.ChildNodes[i].Attributes["MouseKeyName"].Value;
                        Co.UsingID = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingID"].Value);
                        Co.UsingDataOne = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataOne"].Value);
                        Co.UsingDataTwo = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataTwo"].Value);
                        Co.UsingDataThree = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataThree"].Value);
                        Co.UsingDataFour = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataFour"].Value);
                        Co.ConfigName = xn.ChildNodes[i].InnerText;
                        MyConfigEntity.Add(Co);
                    }
                    else
                    {
                        // Element names not listed fall through the switch and are ignored.
                        switch (xn.ChildNodes[i].Name)
                        {
                            case "WheelLines":
                                MyAdSetting.WheelLines = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DoubleClkSpeed":
                                MyAdSetting.DoubleClkSpeed = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPILevel":
                                MyAdSetting.CurrentDPILevel = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "RPLevel":
                                MyAdSetting.ReportRate = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPIData":
                                // The text must hold at least five space-separated integers: 18 36
                                // 73 115 18 sets DPIOne to 18, DPITwo to 36, DPIThree to 73,
                                // DPIFour to 115 and DPISnapSwich to 18. Fewer items throw.
                                string[] DPI = xn.ChildNodes[i].InnerText.Split(' ');
                                MyAdSetting.DPIOne = Convert.ToInt32(DPI[0]);
                                MyAdSetting.DPITwo = Convert.ToInt32(DPI[1]);
                                MyAdSetting.DPIThree = Convert.ToInt32(DPI[2]);
                                MyAdSetting.DPIFour = Convert.ToInt32(DPI[3]);
                                MyAdSetting.DPISnapSwich = Convert.ToInt32(DPI[4]);
                                // Convert.ToByte throws for text outside 0 to 255.
                                byte State = Convert.ToByte(xn.ChildNodes[i].Attributes["DPIState"].Value);

                                // Bits 0 to 3 become the four level flags: a State of 13, binary
                                // 1101, turns levels 1, 3 and 4 on and level 2 off.
                                int a = (State & 0x01) == 0x01 ? 1 : 0;
                                int b = (State & 0x02) == 0x02 ? 1 : 0;
                                int c = (State & 0x04) == 0x04 ? 1 : 0;
                                int d = (State & 0x08) == 0x08 ? 1 : 0;
                                int e = (State & 0x10) == 0x10 ? 1 : 0;
                                int f = (State & 0x20) == 0x20 ? 1 : 0;
                                int g = (State & 0x40) == 0x40 ? 1 : 0;
                                int h = (State & 0x80) == 0x80 ? 1 : 0;

                                MyAdSetting.DPILv1State = a;
                                MyAdSetting.DPILv2State = b;
                                MyAdSetting.DPILv3State = c;
                                MyAdSetting.DPILv4State = d;
                                break;
                            case "AngleSnapping"://角度捕捉
                                MyAdSetting.AngleSnapping = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "LiftHeight"://提升频高
                                MyAdSetting.Height = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;

                        }
                    }
                }
            }

            if (LedNode != null)
            {
                if (LedNode.Attributes["MyLightMode"] != null)
                {
                    // Mode text is one of the four old labels or the LightMode name the writers
                    // store. Anything else leaves MyLEDentity's default mode.
                    switch (LedNode.Attributes["MyLightMode"].Value)
                    {
                        case "关闭":
                            MyLEDentity.Mode = LEDentity.LightMode.Off;
                            break;
                        case "常亮":
                            MyLEDentity.Mode = LEDentity.LightMode.Bright;
                            break;
                        case "呼吸":
                            MyLEDentity.Mode = LEDentity.LightMode.Blink;
                            break;
                        case "七彩循环":
                            MyLEDentity.Mode = LEDentity.LightMode.CircleCircle;
                            break;
                        default:
                            // The writers store Mode through ToString, so its enum name parses
                            // back here; on a failed parse TryParse still assigns Mode, setting it
                            // to the enum's zero value.
                            Enum.TryParse(LedNode.Attributes["MyLightMode"].Value, out MyLEDentity.Mode);
                            break;
                    }
                    // Once MyLightMode exists, the other seven attributes are required; a missing
                    // one throws.
                    MyLEDentity.ModeIndex = Convert.ToInt32(LedNode.Attributes["MyLightIndex"].Value);
                    MyLEDentity.ColorIndex = Convert.ToInt32(LedNode.Attributes["ColorIndex"].Value);
                    MyLEDentity.LightBreather = Convert.ToInt32(LedNode.Attributes["MyLightBreather"].Value);
                    MyLEDentity.BreatherFrame = Convert.ToInt32(LedNode.Attributes["BreatherFrame"].Value);
                    MyLEDentity.ColorCycleFrame = Convert.ToInt32(LedNode.Attributes["ColorCycleFrame"].Value);
                    MyLEDentity.customerFrame = Convert.ToInt32(LedNode.Attributes["customerFrame"].Value);
                    MyLEDentity.CustomizeColorIndex = Convert.ToInt32(LedNode.Attributes["CustomizeColorIndex"].Value);
                    // Colour text is split on single spaces and each piece parsed as a byte, so
                    // empty text or a value above 255 throws; 255 0 16 gives a three-byte array.
                    String[] value = LedNode.InnerText.Split(' ');
                    MyLEDentity.ColorBuff = Array.ConvertAll<string, byte>(value, s => byte.Parse(s));
                }
            }

            if (MacroNode != null)
            {
                // Each entry's children, normally one Macro element, are matched against every key
                // binding that uses a macro code (UsingID 0xF0 to 0xF3).
                foreach (XmlNode macroNode in MacroNode)
                {
                    foreach (XmlNode keysNode in macroNode)
                    {
                        foreach (CommonEntity entity in MyConfigEntity)
                        {
                            if ((entity.UsingID == 0xF0) || (entity.UsingID == 0xF1) || (entity.UsingID == 0xF2)
                                || (entity.UsingID == 0xF3))
                            {
                                // The link is by ID: the binding's UsingDataOne must equal the
                                // entry's MacroID text. Two bindings with the same ID add the
                                // macro twice.
                                if (entity.UsingDataOne.ToString() == macroNode.Attributes["MacroID"].Value)
                                {
                                    MacroStruct mst = new MacroStruct();
                                    // TrimEnd drops trailing blanks so the split yields no empty
                                    // last key: 4 0 5 becomes the list 4, 0, 5.
                                    String[] value = keysNode.InnerText.TrimEnd().Split(' ');
                                    mst.MacroName = macroNode.Attributes["MacroName"].Value;
                                    // Convert.ToInt16 throws for IDs outside the 16-bit range.
                                    mst.MacroID = Convert.ToInt16(macroNode.Attributes["MacroID"].Value);
                                    mst.KeyList = new ArrayList(value);
                                    MacroCmdSave.Add(mst);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 读当前配置文件B
        /// <summary>
        /// 读当前配置文件
        /// </summary>
        /// <param name="Profile"></param>
        public void ReadCurrentProfileB(string Profile)
        {
            // Settings, keys and lights are read exactly as in ReadCurrentProfile(string); only
            // the macro step differs.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");
            XmlNode LedNode = xmldoc.SelectSingleNode("//MyLight");
            XmlNode MacroNode = xmldoc.SelectSingleNode("//MyMacros");

            MyConfigEntity = new List<CommonEntity>();
            MyAdSetting = new AdvancedSettingEntity();
            MyLEDentity = new LEDentity();

            if (xn != null)
            {
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    CommonEntity Co = new CommonEntity();
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        Co.MouseIndex = Convert.ToInt32(xn.ChildNodes[i].Attributes["MouseIndex"].Value);
                        Co.MouseKeyName = xn.ChildNodes[i].Attributes["MouseKeyName"].Value;
                        Co.UsingID = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingID"].Value);
                        
                        Co.UsingDataOne = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataOne"].Value);
                        Co.UsingDataTwo = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataTwo"].Value);
                        Co.UsingDataThree = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataThree"].Value);
                        Co.UsingDataFour = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataFour"].Value);
                        Co.ConfigName = xn.ChildNodes[i].InnerText;
                        MyConfigEntity.Add(Co);
                    }
                    else
                    {
                        switch (xn.ChildNodes[i].Name)
                        {
                            case "WheelLines":
                                MyAdSetting.WheelLines = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DoubleClkSpeed":
                                MyAdSetting.DoubleClkSpeed = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPILevel":
                                MyAdSetting.CurrentDPILevel = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "RPLevel":
                                MyAdSetting.ReportRate = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPIData":
                                string[] DPI = xn.ChildNodes[i].InnerText.Split(' ');
                                MyAdSetting.DPIOne = Convert.ToInt32(DPI[0]);
                                MyAdSetting.DPITwo = Convert.ToInt32(DPI[1]);
                                MyAdSetting.DPIThree = Convert.ToInt32(DPI[2]);
                                MyAdSetting.DPIFour = Convert.ToInt32(DPI[3]);
                                MyAdSetting.DPISnapSwich = Convert.ToInt32(DPI[4]);
                                byte State = Convert.ToByte(xn.ChildNodes[i].Attributes["DPIState"].Value);

                                int a = (State & 0x01) == 0x01 ? 1 : 0;
                                int b = (State & 0x02) == 0x02 ? 1 : 0;
                                int c = (State & 0x04) == 0x04 ? 1 : 0;
                                int d = (State & 0x08) == 0x08 ? 1 : 0;
                                int e = (State & 0x10) == 0x10 ? 1 : 0;
                                int f = (State & 0x20) == 0x20 ? 1 : 0;
                                int g = (State & 0x40) == 0x40 ? 1 : 0;
                                int h = (State & 0x80) == 0x80 ? 1 : 0;

                                MyAdSetting.DPILv1State = a;
                                MyAdSetting.DPILv2State = b;
                                MyAdSetting.DPILv3State = c;
                                MyAdSetting.DPILv4State = d;
                                break;
                            case "AngleSnapping"://角度捕捉
                                MyAdSetting.AngleSnapping = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "LiftHeight"://提升频高
                                MyAdSetting.Height = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;

                        }
                    }
                }
            }

            if (LedNode != null)
            {
                if (LedNode.Attributes["MyLightMode"] != null)
                {
                    switch (LedNode.Attributes["MyLightMode"].Value)
                    {
                        case "关闭":
                            MyLEDentity.Mode = LEDentity.LightMode.Off;
                            break;
                        case "常亮":
                            MyLEDentity.Mode = LEDentity.LightMode.Bright;
                            break;
                        case "呼吸":
                            MyLEDentity.Mode = LEDentity.LightMode.Blink;
                            break;
                        case "七彩循环":
                            MyLEDentity.Mode = LEDentity.LightMode.CircleCircle;
                            break;
                        default:
                            Enum.TryParse(LedNode.Attributes["MyLightMode"].Value, out MyLEDentity.Mode);
                            break;
                    }
                    MyLEDentity.ModeIndex = Convert.ToInt32(LedNode.Attributes["MyLightIndex"].Value);
                    MyLEDentity.ColorIndex = Convert.ToInt32(LedNode.Attributes["ColorIndex"].Value);
                    MyLEDentity.LightBreather = Convert.ToInt32(LedNode.Attributes["MyLightBreather"].Value);
                    MyLEDentity.BreatherFrame = Convert.ToInt32(LedNode.Attributes["BreatherFrame"].Value);
                    MyLEDentity.ColorCycleFrame = Convert.ToInt32(LedNode.Attributes["ColorCycleFrame"].Value);
                    MyLEDentity.customerFrame = Convert.ToInt32(LedNode.Attributes["customerFrame"].Value);
                    MyLEDentity.CustomizeColorIndex = Convert.ToInt32(LedNode.Attributes["CustomizeColorIndex"].Value);
                    String[] value = LedNode.InnerText.Split(' ');
                    MyLEDentity.ColorBuff = Array.ConvertAll<string, byte>(value, s => byte.Parse(s));
                }
            }

            if (MacroNode != null)
            {
                foreach (XmlNode macroNode in MacroNode)
                {
                    foreach (XmlNode keysNode in macroNode)
                    {
                        foreach (CommonEntity entity in MyConfigEntity)
                        {
                            if ((entity.UsingID == 0xF0) || (entity.UsingID == 0xF1) || (entity.UsingID == 0xF2)
                                || (entity.UsingID == 0xF3))
                            {
                                // Bindings are matched to macros by name here, ConfigName against
                                // MacroName, rather than by ID.
                                if (entity.ConfigName.ToString() == macroNode.Attributes["MacroName"].Value)
                                {
                                    if (macroNode.Attributes["Apply"] != null)
                                    {
                                        // Only applied entries are loaded; an entry without an
                                        // Apply attribute or with Apply 0 is skipped even when a
                                        // key names it.
                                        if (macroNode.Attributes["Apply"].Value == "1")
                                        {                                            
                                                MacroStruct mst = new MacroStruct();
                                                String[] value = keysNode.InnerText.TrimEnd().Split(' ');
                                                mst.MacroName = macroNode.Attributes["MacroName"].Value;
                                                mst.MacroID = Convert.ToInt16(macroNode.Attributes["MacroID"].Value);
                                                mst.KeyList = new ArrayList(value);
                                                MacroCmdSave.Add(mst);                                            
                                           
                                        }
                                                
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 保存进阶设置
        /// <summary>
        /// Writes every advanced setting, including angle snapping and lift height, into an
        /// existing profile; the DPIState attribute and the key bindings stay as they are.
        /// </summary>
        public void SaveAdvanced(string Profile, AdvancedSettingEntity AdSetting)
        {
            // All errors are swallowed. Save is the last step, so a missing file, a missing
            // DriverType or a missing setting element leaves the profile on disk unchanged.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(Profile);
                XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");

                if (xn != null)
                {
                    if (xn.Attributes != null)
                        xn.Attributes["DriverType"].Value = DeviceInfo._628HID.MyDeviceType.ToString();

                    string DPIstring = AdSetting.DPIOne + " " + AdSetting.DPITwo + " " + AdSetting.DPIThree + " " + AdSetting.DPIFour + " " + AdSetting.DPISnapSwich;
                    xn.SelectSingleNode("DPIData").InnerText = DPIstring;
                    xn.SelectSingleNode("DPILevel").InnerText = AdSetting.CurrentDPILevel.ToString();
                    xn.SelectSingleNode("RPLevel").InnerText = AdSetting.ReportRate.ToString();
                    xn.SelectSingleNode("WheelLines").InnerText = AdSetting.WheelLines.ToString();
                    xn.SelectSingleNode("DoubleClkSpeed").InnerText = AdSetting.DoubleClkSpeed.ToString();

                    xn.SelectSingleNode("AngleSnapping").InnerText = AdSetting.AngleSnapping.ToString();
                    xn.SelectSingleNode("LiftHeight").InnerText = AdSetting.Height.ToString();
                    // Saved only when MySetUp exists.
                    xmldoc.Save(Profile);
                }
            }
            catch (Exception)
            { }
        }
        #endregion

        #region 读当前配置文件
        /// <summary>
        /// 读当前配置文件
        /// </summary>
        /// <param name="Profile"></param>
        public void ReadCurrentProfile(string Profile, int Mode)
        {
            // Settings, keys and lights are read as in the one-argument overload; macros are
            // chosen by their Apply flag alone, not by key bindings.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");
            XmlNode LedNode = xmldoc.SelectSingleNode("//MyLight");
            XmlNode MacroNode = xmldoc.SelectSingleNode("//MyMacros");

            MyConfigEntity = new List<CommonEntity>();
            MyAdSetting = new AdvancedSettingEntity();
            MyLEDentity = new LEDentity();

            if (xn != null)
            {
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    CommonEntity Co = new CommonEntity();
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        Co.MouseIndex = Convert.ToInt32(xn.ChildNodes[i].Attributes["MouseIndex"].Value);
                        Co.MouseKeyName = xn.ChildNodes[i].Attributes["MouseKeyName"].Value;
                        Co.UsingID = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingID"].Value);
                        Co.UsingDataOne = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataOne"].Value);
                        Co.UsingDataTwo = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataTwo"].Value);
                        Co.UsingDataThree = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataThree"].Value);
                        Co.UsingDataFour = Convert.ToInt32(xn.ChildNodes[i].Attributes["UsingDataFour"].Value);
                        Co.ConfigName = xn.ChildNodes[i].InnerText;
                        MyConfigEntity.Add(Co);
                    }
                    else
                    {
                        switch (xn.ChildNodes[i].Name)
                        {
                            case "WheelLines":
                                MyAdSetting.WheelLines = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DoubleClkSpeed":
                                MyAdSetting.DoubleClkSpeed = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPILevel":
                                MyAdSetting.CurrentDPILevel = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "RPLevel":
                                MyAdSetting.ReportRate = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "DPIData":
                                string[] DPI = xn.ChildNodes[i].InnerText.Split(' ');
                                MyAdSetting.DPIOne = Convert.ToInt32(DPI[0]);
                                MyAdSetting.DPITwo = Convert.ToInt32(DPI[1]);
                                MyAdSetting.DPIThree = Convert.ToInt32(DPI[2]);
                                MyAdSetting.DPIFour = Convert.ToInt32(DPI[3]);
                                MyAdSetting.DPISnapSwich = Convert.ToInt32(DPI[4]);
                                byte State = Convert.ToByte(xn.ChildNodes[i].Attributes["DPIState"].Value);

                                int a = (State & 0x01) == 0x01 ? 1 : 0;
                                int b = (State & 0x02) == 0x02 ? 1 : 0;
                                int c = (State & 0x04) == 0x04 ? 1 : 0;
                                int d = (State & 0x08) == 0x08 ? 1 : 0;
                                int e = (State & 0x10) == 0x10 ? 1 : 0;
                                int f = (State & 0x20) == 0x20 ? 1 : 0;
                                int g = (State & 0x40) == 0x40 ? 1 : 0;
                                int h = (State & 0x80) == 0x80 ? 1 : 0;

                                MyAdSetting.DPILv1State = a;
                                MyAdSetting.DPILv2State = b;
                                MyAdSetting.DPILv3State = c;
                                MyAdSetting.DPILv4State = d;
                                break;
                            case "AngleSnapping"://角度捕捉
                                MyAdSetting.AngleSnapping = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;
                            case "LiftHeight"://提升频高
                                MyAdSetting.Height = Convert.ToInt32(xn.ChildNodes[i].InnerText);
                                break;

                        }
                    }
                }
            }

            if (LedNode != null)
            {
                if (LedNode.Attributes["MyLightMode"] != null)
                {
                    switch (LedNode.Attributes["MyLightMode"].Value)
                    {
                        case "关闭":
                            MyLEDentity.Mode = LEDentity.LightMode.Off;
                            break;
                        case "常亮":
                            MyLEDentity.Mode = LEDentity.LightMode.Bright;
                            break;
                        case "呼吸":
                            MyLEDentity.Mode = LEDentity.LightMode.Blink;
                            break;
                        case "七彩循环":
                            MyLEDentity.Mode = LEDentity.LightMode.CircleCircle;
                            break;
                        default:
                            Enum.TryParse(LedNode.Attributes["MyLightMode"].Value, out MyLEDentity.Mode);
                            break;
                    }
                    MyLEDentity.ModeIndex = Convert.ToInt32(LedNode.Attributes["MyLightIndex"].Value);
                    MyLEDentity.ColorIndex = Convert.ToInt32(LedNode.Attributes["ColorIndex"].Value);
                    MyLEDentity.LightBreather = Convert.ToInt32(LedNode.Attributes["MyLightBreather"].Value);
                    MyLEDentity.BreatherFrame = Convert.ToInt32(LedNode.Attributes["BreatherFrame"].Value);
                    MyLEDentity.ColorCycleFrame = Convert.ToInt32(LedNode.Attributes["ColorCycleFrame"].Value);
                    MyLEDentity.customerFrame = Convert.ToInt32(LedNode.Attributes["customerFrame"].Value);
                    MyLEDentity.CustomizeColorIndex = Convert.ToInt32(LedNode.Attributes["CustomizeColorIndex"].Value);
                    String[] value = LedNode.InnerText.Split(' ');
                    MyLEDentity.ColorBuff = Array.ConvertAll<string, byte>(value, s => byte.Parse(s));
                }
            }

            if (MacroNode != null)
            {
                foreach (XmlNode macroNode in MacroNode)
                {
                    // Entries without Apply are skipped; each entry with Apply 1 is loaded once,
                    // whatever keys refer to it.
                    if (macroNode.Attributes["Apply"] != null)
                    {
                        if (macroNode.Attributes["Apply"].Value == "1")
                        {
                            MacroStruct mst = new MacroStruct();
                            // Mode is copied unchanged into every macro loaded by this call.
                            mst.Mode = Mode;
                            // The entry's InnerText equals its Macro child's text; Trim removes
                            // blanks at both ends before splitting.
                            String[] value = macroNode.InnerText.Trim().Split(' ');
                            mst.MacroName = macroNode.Attributes["MacroName"].Value;
                            mst.MacroID = Convert.ToInt16(macroNode.Attributes["MacroID"].Value);
                            mst.KeyList = new ArrayList(value);
                            MacroCmdSave.Add(mst);   
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        #endregion

        #region 读宏
        /// <summary>
        /// 读宏
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        public MacroStruct ReadMacro(string Profile, string Name)
        {
            // Returned as is when nothing matches, so callers then get a new MacroStruct with its
            // default fields.
            MacroStruct mst = new MacroStruct();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode MacroNode = xmldoc.SelectSingleNode("//MyMacros");

            if (MacroNode != null)
            {

                foreach (XmlNode macroNode in MacroNode)
                {
                    if (macroNode.Attributes["MacroName"] != null)
                    {
                        // There is no break, so with duplicate names the last matching entry wins.
                        if (macroNode.Attributes["MacroName"].Value == Name)
                        {
                            // No trimming here, so trailing spaces in the stored text would add
                            // empty keys to the list.
                            String[] value = macroNode.InnerText.Split(' ');
                            mst.MacroName = macroNode.Attributes["MacroName"].Value;
                            mst.MacroID = Convert.ToInt16(macroNode.Attributes["MacroID"].Value);
                            mst.KeyList = new ArrayList(value);

                        }
                    }

                }
            }
            return mst;
        }
        #endregion

        #region 查找宏的列表
        /// <summary>
        /// 查找宏的列表
        /// </summary>
        /// <param name="Profile"></param>
        /// <returns></returns>
        public List<MacroStruct> FindMacroList(string Profile)
        {
            // A new list on each call; unlike the ReadCurrentProfile methods this one leaves
            // MacroCmdSave alone.
            List<MacroStruct> List = new List<MacroStruct>();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode MacroNode = xmldoc.SelectSingleNode("//MyMacros");

            if (MacroNode != null)
            {
                foreach (XmlNode macroNode in MacroNode)
                {
                    if (macroNode.Attributes["Apply"] != null)
                    {
                        // Only entries whose Apply is exactly 1 are listed.
                        if (macroNode.Attributes["Apply"].Value == "1")
                        {
                            MacroStruct mst = new MacroStruct();
                            String[] value = macroNode.InnerText.Split(' ');
                            mst.MacroName = macroNode.Attributes["MacroName"].Value;
                            mst.MacroID = Convert.ToInt16(macroNode.Attributes["MacroID"].Value);
                            mst.KeyList = new ArrayList(value);
                            List.Add(mst);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return List;
        }
        #endregion

        #region 更新最后使用的档案名字
        /// <summary>
        /// 更新最后使用的档案名字
        /// </summary>
        /// <param name="profile"></param>
        public void UpDataBaseProfile(string profile)
        {
            // CurrentConfigFile stores the name with .xml while the first ConfigFile entry stores
            // it bare: profile Game gives Game.xml and Game. The third InitFile overload compares
            // file names against the .xml form.
            string XMLName = profile + ".xml";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Edits the database chosen by InitFile; before any InitFile call the path is empty
            // and Load throws.
            xmldoc.Load(GT300CurrentDataBaseDir);

            XmlNode CurrentConfigFile = xmldoc.SelectSingleNode("//CurrentConfigFile");
            // SelectSingleNode takes the first match, so only the first ConfigFile entry is
            // renamed; a database lacking these elements throws on the assignments below.
            XmlNode ConfigFileName = xmldoc.SelectSingleNode("//ConfigFileName");
            XmlNode ConfigAppName = xmldoc.SelectSingleNode("//ConfigAppName");

            CurrentConfigFile.InnerText = XMLName;
            ConfigFileName.InnerText = profile;
            ConfigAppName.InnerText = profile;
            xmldoc.Save(GT300CurrentDataBaseDir);
        }
        #endregion

        #region 读数据库
        /// <summary>
        /// 读数据库
        /// </summary>
        /// <param name="DataBaseFileDir"></param>
        public string ReadDataBase(string DataBaseFileDir)
        {
            string CurrentConfigFileName = string.Empty;
            // The lists are emptied first, so they mirror only this database.
            liConfigName.Clear();
            liConfigIcon.Clear();
            liConfigApp.Clear();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(DataBaseFileDir);
            XmlNode root = xmldoc.SelectSingleNode("//MyDataBase");
            XmlNodeList Fatherlist = xmldoc.SelectNodes("//ConfigFile");
            if (root != null)
            {

                CurrentConfigFileName = root.SelectSingleNode("CurrentConfigFile").InnerText;
                // Each ConfigFile entry adds one item to liConfigName and liConfigApp at the same
                // position; an entry missing either child throws.
                foreach (XmlNode node in Fatherlist)
                {
                    liConfigName.Add(node.SelectSingleNode("ConfigFileName").InnerText);
                    liConfigApp.Add(node.SelectSingleNode("ConfigAppName").InnerText);
                }
            }
            // Returns the CurrentConfigFile text, with its .xml extension as the writers store it,
            // or an empty string when there is no MyDataBase root.
            return CurrentConfigFileName;
        }
        #endregion

        #region join字符串
        /// <summary>
        /// join字符串
        /// </summary>
        /// <param name="outbyte"></param>
        /// <returns></returns>
        public string JoinByte(byte[] outbyte)
        {
            // Same space-joined form the colour and macro texts use: bytes 1, 2, 3 give 1 2 3, and
            // an empty array gives an empty string.
            string b = string.Empty;
            for (int i = 0; i < outbyte.Length; i++)
            {
                b = b + outbyte[i] + " ";
            }
            return b.Trim();
        }
        #endregion

        #region 查找功能
        /// <summary>
        /// 查找功能
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public string FindFuction(CommonEntity cmd)
        {
            // Codes without a label, such as 0xA5 to 0xAA or 0xFB, return an empty string.
            string ck = string.Empty;
            // Lookup is by UsingID first, and a few codes also look at UsingDataOne to
            // UsingDataThree. Every CurrentLanguage index read here must exist in the loaded
            // language file.
            switch (cmd.UsingID)
            {
                case 0xB0:
                    ck = CurrentLanguage[36];
                    break;
                case 0xB1:
                    ck = CurrentLanguage[37];
                    break;
                case 0xB2:
                    ck = CurrentLanguage[38];
                    break;
                case 0xB3:
                    ck = CurrentLanguage[22];
                    break;
                case 0xB4:
                    ck = CurrentLanguage[23];
                    break;
                case 0xB5:
                    ck = CurrentLanguage[39];
                    break;
                case 0xB6:
                    ck = CurrentLanguage[40];
                    break;
                case 0xC4:
                    ck = CurrentLanguage[45];
                    break;
                case 0xC5:
                    ck = CurrentLanguage[46];
                    break;
                case 0xB7:
                    ck = CurrentLanguage[41];
                    break;
                case 0xB8:
                    ck = CurrentLanguage[42];
                    break;
                case 0xB9:
                    // Each of 3, 5 and 255 picks its own element, and any other UsingDataOne gives
                    // an empty label. These are the values FouctionItem sets for choices 38, 39
                    // and 40.
                    if (cmd.UsingDataOne == 3)
                        ck = CurrentLanguage[62];
                    if (cmd.UsingDataOne == 5)
                        ck = CurrentLanguage[63];
                    if (cmd.UsingDataOne == 255)
                        ck = CurrentLanguage[64];
                    
                    break;
                case 0x90:
                    ck = CurrentLanguage[29];
                    break;
                case 0x91:
                    ck = CurrentLanguage[30];
                    break;
                case 0x92:
                    ck = CurrentLanguage[34];
                    break;
                case 0x93:
                    ck = CurrentLanguage[28];
                    break;
                case 0x94:
                    ck = CurrentLanguage[33];
                    break;
                case 0x96:
                    ck = CurrentLanguage[31];
                    break;
                case 0x95:
                    ck = CurrentLanguage[32];
                    break;
                case 0xA0:
                    ck = CurrentLanguage[27];
                    break;
                case 0xA1:
                    ck = CurrentLanguage[50];
                    break;
                case 0xA2:
                    ck = CurrentLanguage[85];
                    break;
                case 0xA3:
                    ck = CurrentLanguage[24];
                    break;
                case 0xA4:
                    ck = CurrentLanguage[51];
                    break;
                case 0xA5:
                case 0xA6:
                case 0xA7:
                case 0xA8:
                case 0xA9:
                case 0xAA:
                    break;

                case 0xC1:                    
                    ck = CurrentLanguage[44];
                    break;
                case 0xC0:
                     ck = CurrentLanguage[74];
                    break;

                case 0xC7:
                    // Sub-codes 0 to 3 match FouctionItem: choice 4 leaves 0, 16 sets 1, 43 sets
                    // 2, and 18 sets 3 after storing a program path.
                    switch (cmd.UsingDataOne)
                    {
                        case 0x00:
                            ck = CurrentLanguage[25];
                            break;
                        case 0x01:
                            ck = CurrentLanguage[52];
                            break;
                        case 0x02:
                            ck = CurrentLanguage[67];
                            break;
                        case 0x03:
                            ck = CurrentLanguage[54];
                            break;
                    }
                    
                    break;

                case 0xBA:
                    ck = CurrentLanguage[43];
                    break;
                case 0xD0:
                    ck = CurrentLanguage[55];
                    break;

                case 0xFB:
                    break;
                case 0xFC:
                    ck = CurrentLanguage[65];
                    break;
                case 0xFD:
                    // For 0xFD the label depends on the triple UsingDataOne, UsingDataTwo,
                    // UsingDataThree: 4, 44, 27 (set by FouctionItem choice 12) gives element 48,
                    // and 8, 10, 15 (choice 45) gives element 189. A triple not listed gives an
                    // empty label.
                    switch (cmd.UsingDataOne)
                    {
                        case 1:
                            if (cmd.UsingDataTwo == 6 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[57];
                            if (cmd.UsingDataTwo == 25 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[58];
                            if (cmd.UsingDataTwo == 27 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[59];
                            if (cmd.UsingDataTwo == 29 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[60];
                            break;
                        case 4:
                            if (cmd.UsingDataThree == 27 && cmd.UsingDataTwo == 44)
                                ck = CurrentLanguage[48];
                            if (cmd.UsingDataThree == 17 && cmd.UsingDataTwo == 44)
                                ck = CurrentLanguage[49];
                            if (cmd.UsingDataTwo == 43 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[55];
                            break;
                        case 8:
                            if (cmd.UsingDataTwo == 0 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[53];
                            if (cmd.UsingDataTwo == 43 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[56];
                            if (cmd.UsingDataTwo == 10 && cmd.UsingDataThree == 15)
                                ck = CurrentLanguage[189];
                            if (cmd.UsingDataTwo == 14 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[193];
                            if (cmd.UsingDataTwo == 4 && cmd.UsingDataThree == 0)
                                ck = CurrentLanguage[192];
                            break;
                        case 9:
                            if (cmd.UsingDataTwo == 11 && cmd.UsingDataThree == 7)
                                ck = CurrentLanguage[190];
                            if (cmd.UsingDataTwo == 12 && cmd.UsingDataThree == 61)
                                ck = CurrentLanguage[191];
                            break;
                    }
                    break;

                default:
                    // Codes 0xF0 to 0xF3 are macro bindings shown by macro name, with UsingDataOne
                    // holding the macro ID.
                    if (cmd.UsingID >= 0xF0 && cmd.UsingID <= 0xF3)
                    {
                        int ID = cmd.UsingDataOne;
                        try
                        {

                            // The device's macro name list is tried first; an exception anywhere
                            // in this lookup is caught by the outer catch and leaves the label
                            // empty.
                            ck = DeviceInfo._628HID.myMouseMacroName.Find(delegate(MacroNameStruct var) { return var.MacroID == ID; }).Name;
                            
                            // An empty name falls back to the shared MacroList: first by ID, then
                            // by the binding's ConfigName.
                            if (string.IsNullOrEmpty(ck))
                            {
                                if (Common.MacroList.MacroStructList.Count > 0)
                                {
                                    try
                                    {
                                        MacroStruct mst = Common.MacroList.MacroStructList.Find(delegate(MacroStruct var) { return var.MacroID == ID; });
                                        if (mst == null)
                                        {
                                            // If the name search finds nothing either, the
                                            // resulting exception is caught and element 1 of the
                                            // language lines is used.
                                            ck = Common.MacroList.MacroStructList.Find(delegate(MacroStruct var) { return var.MacroName == cmd.ConfigName; }).MacroName;
                                        }
                                        else
                                        {
                                            ck = mst.MacroName;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        ck = CurrentLanguage[1];
                                    }
                                }
                                else
                                {
                                    // With an empty shared list the label at element 1 is used.
                                    ck = CurrentLanguage[1];
                                }
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    else
                    {
                        // Any other code not listed gets the label at element 66.
                        ck = CurrentLanguage[66];
                    }
                    break;
            }
            return ck;
        }
        #endregion

        #region 键值事件
        /// <summary>
        /// 键值事件
        /// </summary>
        /// <param name="Description"></param>
        /// <param name="CoEntity"></param>
        /// <param name="MacroID"></param>
        /// <returns></returns>
        public bool FouctionItem(int Description, CommonEntity CoEntity, int MacroID)
        {
            // Applies a menu choice, Description, to CoEntity's function fields and returns
            // whether the entity now holds an assignment. A first switch clears the fields, and a
            // second fills in the codes that FindFuction later turns back into labels.
            bool sw = false;
            // Choices 0x25 (37), 0x29 (41) and 0x2A (42) get special clearing; every other choice
            // resets all five fields to 0 before the second switch sets them.
            switch (Description)
            {
                case 0x25:
                    // For choice 37 a binding with code 0xC0 keeps its data fields and loses only
                    // its code; any other binding is fully cleared. The second switch then does
                    // nothing for 37 and returns false.
                    if (CoEntity.UsingID != 0xC0)
                    {                        
                        CoEntity.UsingID = 0;
                        CoEntity.UsingDataTwo = 0;
                        CoEntity.UsingDataThree = 0;
                        CoEntity.UsingDataOne = 0;
                        CoEntity.UsingDataFour = 0;
                    }
                    else
                    {
                        CoEntity.UsingID = 0; 
                    }
                    break;
                case 0x29:
                    // For choice 41 a binding with code 0xFC is left untouched, other bindings are
                    // cleared, and the second switch returns true without setting anything.
                    if (CoEntity.UsingID != 0xFC)
                    {
                        CoEntity.UsingID = 0;
                        CoEntity.UsingDataTwo = 0;
                        CoEntity.UsingDataThree = 0;
                        CoEntity.UsingDataOne = 0;
                        CoEntity.UsingDataFour = 0;
                    } 
                    break;
                // Choice 42 changes nothing here and returns false below.
                case 0x2A:
                    break;
                default:
                    CoEntity.UsingID = 0;
                    CoEntity.UsingDataTwo = 0;
                    CoEntity.UsingDataThree = 0;
                    CoEntity.UsingDataOne = 0;
                    CoEntity.UsingDataFour = 0;
                    break;
            }
            // Codes set here pair with FindFuction's cases: choice 2 sets 0xB3, which FindFuction
            // labels with element 22.
            switch (Description)
            {
                case 1:
                    CoEntity.UsingID = 0xA3;
                    sw = true;
                    break;
                case 2:
                    CoEntity.UsingID = 0xB3;
                    sw = true;
                    break;
                case 3:
                    CoEntity.UsingID = 0xB4;
                    sw = true;
                    break;
                case 4://启动
                    CoEntity.UsingID = 0xC7;
                    sw = true;
                    break;
                case 5:
                    CoEntity.UsingID = 0x93;
                    sw = true;
                    break;
                case 6:
                    CoEntity.UsingID = 0x90;
                    sw = true;
                    break;
                case 7:
                    CoEntity.UsingID = 0x91;
                    sw = true;
                    break;
                case 8:
                    CoEntity.UsingID = 0x96;
                    sw = true;
                    break;
                case 9:
                    CoEntity.UsingID = 0x95;
                    sw = true;
                    break;
                case 10:
                    CoEntity.UsingID = 0x94;
                    sw = true;
                    break;
                case 11:
                    CoEntity.UsingID = 0x92;
                    sw = true;
                    break;
                // Choices 12 and 13 differ only in UsingDataThree, 27 versus 17, which FindFuction
                // uses to pick elements 48 and 49.
                case 12:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 4;
                    CoEntity.UsingDataTwo = 44;
                    CoEntity.UsingDataThree = 27;
                    sw = true;
                    break;
                case 13:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 4;
                    CoEntity.UsingDataTwo = 44;
                    CoEntity.UsingDataThree = 17;
                    sw = true;
                    break;
                case 14:
                    CoEntity.UsingID = 0xA1;
                    sw = true;
                    break;
                case 15:
                    CoEntity.UsingID = 0xA4;
                    sw = true;
                    break;
                case 16:
                    CoEntity.UsingID = 0xC7;
                    CoEntity.UsingDataOne = 1;
                    sw = true;
                    break;
                case 17:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 8;
                    sw = true;
                    break;
                case 18://浏览
                    // Choice 18 asks the user for a file; cancelling returns false and leaves the
                    // fields cleared by the first switch.
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    fileDialog.Title = "Open";
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string outStr = string.Empty;
                        string _name = string.Empty;
                        string exName = string.Empty;
                        string fileName;
                        fileName = fileDialog.FileName;
                        exName = Path.GetFileName(fileName);
                        _name = Path.GetFileNameWithoutExtension(fileName);
                        
                        // The chosen path goes into the App attribute of this key's KeyData in the
                        // active profile, where AppExPath reads it back; nothing is stored unless
                        // the file holds a KeyData with this MouseIndex.
                        SaveExePath(AppticonCurrentDir, fileName, CoEntity.MouseIndex);
                        CoEntity.UsingID = 0xC7;
                        CoEntity.UsingDataOne = 0x03;
                        // The key's own index is kept in UsingDataTwo after a byte cast, so index
                        // 5 stores 5 and an index of 256 would store 0.
                        CoEntity.UsingDataTwo = (byte)CoEntity.MouseIndex;
                        sw = true;
                    }
                    else
                        sw = false;
                    break;
                // Choice 19 uses code 0xD0 with data 4 and 43; FindFuction labels 0xD0 by the code
                // alone.
                case 19:
                    CoEntity.UsingID = 0xD0;
                    CoEntity.UsingDataOne = 4;
                    CoEntity.UsingDataTwo = 43;
                    sw = true;
                    break;
                case 20:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 8;
                    CoEntity.UsingDataTwo = 43;
                    sw = true;
                    break;
                case 21:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 1;
                    CoEntity.UsingDataTwo = 6;
                    sw = true;
                    break;
                case 22:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 1;
                    CoEntity.UsingDataTwo = 25;
                    sw = true;
                    break;
                case 23:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 1;
                    CoEntity.UsingDataTwo = 27;
                    sw = true;
                    break;
                case 24:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 1;
                    CoEntity.UsingDataTwo = 29;
                    sw = true;
                    break;
                case 25:
                    CoEntity.UsingID = 0xB0;
                    sw = true;
                    break;
                case 26:
                    CoEntity.UsingID = 0xB1;
                    sw = true;
                    break;
                case 27:
                    CoEntity.UsingID = 0xB2;
                    sw = true;
                    break;
                case 28:
                    CoEntity.UsingID = 0xB5;
                    sw = true;
                    break;
                case 29:
                    CoEntity.UsingID = 0xB6;
                    sw = true;
                    break;
                case 31:
                    CoEntity.UsingID = 0xB7;
                    sw = true;
                    break;
                case 30:
                    CoEntity.UsingID = 0xB8;
                    sw = true;
                    break;
                case 32:
                    CoEntity.UsingID = 0xC1;
                    sw = true;
                    break;
                case 33:
                    CoEntity.UsingID = 0xC4;
                    sw = true;
                    break;
                case 34:
                    CoEntity.UsingID = 0xC5;
                    sw = true;
                    break;
                case 35:
                    CoEntity.UsingID = 0xBA;
                    sw = true;
                    break;
                // Choices 37, 42, 49 and 200 set nothing and return false; 37 and 42 were handled
                // in the first switch, while 49 and 200 leave the key fully cleared.
                case 37:
                    break;
                case 38:
                    CoEntity.UsingID = 0xB9;
                    CoEntity.UsingDataOne = 3;
                    sw = true;
                    break;
                case 39:
                    CoEntity.UsingID = 0xB9;
                    CoEntity.UsingDataOne = 5;
                    sw = true;
                    break;
                case 40:
                    CoEntity.UsingID = 0xB9;
                    CoEntity.UsingDataOne = 255;
                    sw = true;
                    break;
                // Choice 41 returns true with whatever the first switch left.
                case 41:
                    sw = true;
                    break;
                case 42:
                    break;
                case 43:
                    CoEntity.UsingID = 0xC7;
                    CoEntity.UsingDataOne = 2;
                    sw = true;
                    break;
                case 44:
                    CoEntity.UsingID = 0xA0;
                    sw = true;
                    break;
                case 45:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 8;
                    CoEntity.UsingDataTwo = 10;
                    CoEntity.UsingDataThree = 15;
                    sw = true;
                    break;
                case 46:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 9;
                    CoEntity.UsingDataTwo = 11;
                    CoEntity.UsingDataThree = 7;
                    sw = true;
                    break;
                case 47:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 9;
                    CoEntity.UsingDataTwo = 12;
                    CoEntity.UsingDataThree = 61;
                    sw = true;
                    break;
                case 48:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 8;
                    CoEntity.UsingDataTwo = 14;
                    sw = true;
                    break;
                case 49:
                    break;
                case 50:
                    CoEntity.UsingID = 0xFD;
                    CoEntity.UsingDataOne = 8;
                    CoEntity.UsingDataTwo = 4;
                    sw = true;
                    break;
                // Choice 51 clears the function and still returns true, whereas unknown choices
                // also end cleared but return false.
                case 51:
                    CoEntity.UsingID = 0;
                    CoEntity.UsingDataOne = 0;
                    CoEntity.UsingDataTwo = 0;
                    sw = true;
                    break;
                case 52:
                    CoEntity.UsingID = 0xA2;
                    sw = true;
                    break;
                case 200:
                    break;
                default:
                    // Unknown choices return false after the first switch has already cleared all
                    // five fields.
                    sw = false;
                    break;
            }
            return sw;
        }
        #endregion

        #region 保存程序路径
        /// <summary>
        /// 保存程序路径
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="AppPath"></param>
        /// <param name="MouseIndex"></param>
        public void SaveExePath(string Path, string AppPath, int MouseIndex)
        {
            // Errors are swallowed; because Save comes last inside the try, a missing file, a
            // KeyData without an App attribute or a non-numeric MouseIndex leaves the file
            // unchanged.
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(Path);
                XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");

                if (xn != null)
                {
                    foreach (XmlNode CNode in xn)
                    {
                        if (CNode.Attributes["MouseIndex"] != null)
                        {
                            // Only the first KeyData with this MouseIndex is changed, and the loop
                            // then stops.
                            if (Convert.ToInt32(CNode.Attributes["MouseIndex"].Value) == MouseIndex)
                            {
                                CNode.Attributes["App"].Value = AppPath;
                                break;
                            }
                        }
                    }
                }
                xmldoc.Save(Path);
            }
            catch (Exception)
            { }
        }
        #endregion

        #region 启动程序
        /// <summary>
        /// 启动程序
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="MouseIndex"></param>
        public void AppExPath(string Path, int MouseIndex)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Load sits outside the try, so a missing or malformed profile throws to the caller;
            // only errors while searching or starting the program are swallowed.
            xmldoc.Load(Path);
            XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");
            try
            {
                if (xn != null)
                {
                    foreach (XmlNode CNode in xn)
                    {
                        if (CNode.Attributes["MouseIndex"] != null)
                        {
                            // The App path of the first matching key is started through the shell,
                            // so it can be a program or a document with an associated program; an
                            // empty path starts nothing.
                            if (Convert.ToInt32(CNode.Attributes["MouseIndex"].Value) == MouseIndex)
                            {
                                //进程启动器
                                if (!string.IsNullOrEmpty(CNode.Attributes["App"].Value))
                                    Process.Start(CNode.Attributes["App"].Value);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion

        #region 16进制转10进制
        /// <summary>
        /// 16进制转10进制
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public int HexDPIConvert(int hex)
        {
            // Maps each listed code to a value in steps of 100 from 200 to 5000: 0x04 gives 200,
            // 0x12 gives 800, 0x73 gives 5000. Any code not listed returns 0.
            int t = 0;
            // The listed codes rise by 2 or 3 per step, so in-between integers such as 0x05 are
            // absent and also return 0.
            switch (hex)
            {
                case 0x04:
                    t = 200;
                    break;
                case 0x06:
                    t = 300;
                    break;
                case 0x08:
                    t = 400;
                    break;
                case 0x0B:
                    t = 500;
                    break;
                case 0x0D:
                    t = 600;
                    break;
                case 0x0F:
                    t = 700;
                    break;
                case 0x12:
                    t = 800;
                    break;
                case 0x14:
                    t = 900;
                    break;
                case 0x16:
                    t = 1000;
                    break;
                case 0x19:
                    t = 1100;
                    break;
                case 0x1B:
                    t = 1200;
                    break;
                case 0x1D:
                    t = 1300;
                    break;
                case 0x20:
                    t = 1400;
                    break;
                case 0x22:
                    t = 1500;
                    break;
                case 0x24:
                    t = 1600;
                    break;
                case 0x27:
                    t = 1700;
                    break;
                case 0x29:
                    t = 1800;
                    break;
                case 0x2B:
                    t = 1900;
                    break;
                case 0x2E:
                    t = 2000;
                    break;
                case 0x30:
                    t = 2100;
                    break;
                case 0x32:
                    t = 2200;
                    break;
                case 0x34:
                    t = 2300;
                    break;
                case 0x37:
                    t = 2400;
                    break;
                case 0x39:
                    t = 2500;
                    break;
                case 0x3b:
                    t = 2600;
                    break;
                case 0x3E:
                    t = 2700;
                    break;
                case 0x40:
                    t = 2800;
                    break;
                case 0x42:
                    t = 2900;
                    break;
                case 0x45:
                    t = 3000;
                    break;
                case 0x47:
                    t = 3100;
                    break;
                case 0x49:
                    t = 3200;
                    break;
                case 0x4C:
                    t = 3300;
                    break;
                case 0x4E:
                    t = 3400;
                    break;
                case 0x50:
                    t = 3500;
                    break;
                case 0x53:
                    t = 3600;
                    break;
                case 0x55:
                    t = 3700;
                    break;
                case 0x57:
                    t = 3800;
                    break;
                case 0x5A:
                    t = 3900;
                    break;
                case 0x5C:
                    t = 4000;
                    break;
                case 0x5E:
                    t = 4100;
                    break;
                case 0x61:
                    t = 4200;
                    break;
                case 0x63:
                    t = 4300;
                    break;
                case 0x65:
                    t = 4400;
                    break;
                case 0x68:
                    t = 4500;
                    break;
                case 0x6A:
                    t = 4600;
                    break;
                case 0x6C:
                    t = 4700;
                    break;
                case 0x6F:
                    t = 4800;
                    break;
                case 0x71:
                    t = 4900;
                    break;
                case 0x73:
                    t = 5000;
                    break;
            }
            return t;
        }

        /// <summary>
        /// 16进制和显示值对应
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public int HexConvertValue(int hex)
        {
            // Same codes as HexDPIConvert mapped to positions 0 to 48: 0x04 gives 0, 0x12 gives 6,
            // 0x73 gives 48. Position p matches value 200 + 100 × p, so 0x12, position 6 and 800
            // agree with HexDPIConvert. An unlisted code returns 0, the same as the position of
            // 0x04.
            int t = 0;
            switch (hex)
            {
                case 0x04:
                    t = 0;
                    break;
                case 0x06:
                    t = 1;
                    break;
                case 0x08:
                    t = 2;
                    break;
                case 0x0B:
                    t = 3;
                    break;
                case 0x0D:
                    t = 4;
                    break;
                case 0x0F:
                    t = 5;
                    break;
                case 0x12:
                    t = 6;
                    break;
                case 0x14:
                    t = 7;
                    break;
                case 0x16:
                    t = 8;
                    break;
                case 0x19:
                    t = 9;
                    break;
                case 0x1B:
                    t = 10;
                    break;
                case 0x1D:
                    t = 11;
                    break;
                case 0x20:
                    t = 12;
                    break;
                case 0x22:
                    t = 13;
                    break;
                case 0x24:
                    t = 14;
                    break;
                case 0x27:
                    t = 15;
                    break;
                case 0x29:
                    t = 16;
                    break;
                case 0x2B:
                    t = 17;
                    break;
                case 0x2E:
                    t = 18;
                    break;
                case 0x30:
                    t = 19;
                    break;
                case 0x32:
                    t = 20;
                    break;
                case 0x34:
                    t = 21;
                    break;
                case 0x37:
                    t = 22;
                    break;
                case 0x39:
                    t = 23;
                    break;
                case 0x3b:
                    t = 24;
                    break;
                case 0x3E:
                    t = 25;
                    break;
                case 0x40:
                    t = 26;
                    break;
                case 0x42:
                    t = 27;
                    break;
                case 0x45:
                    t = 28;
                    break;
                case 0x47:
                    t = 29;
                    break;
                case 0x49:
                    t = 30;
                    break;
                case 0x4C:
                    t = 31;
                    break;
                case 0x4E:
                    t = 32;
                    break;
                case 0x50:
                    t = 33;
                    break;
                case 0x53:
                    t = 34;
                    break;
                case 0x55:
                    t = 35;
                    break;
                case 0x57:
                    t = 36;
                    break;
                case 0x5A:
                    t = 37;
                    break;
                case 0x5C:
                    t = 38;
                    break;
                case 0x5E:
                    t = 39;
                    break;
                case 0x61:
                    t = 40;
                    break;
                case 0x63:
                    t = 41;
                    break;
                case 0x65:
                    t = 42;
                    break;
                case 0x68:
                    t = 43;
                    break;
                case 0x6A:
                    t = 44;
                    break;
                case 0x6C:
                    t = 45;
                    break;
                case 0x6F:
                    t = 46;
                    break;
                case 0x71:
                    t = 47;
                    break;
                case 0x73:
                    t = 48;
                    break;
            }
            return t;
        }

                /// <summary>
        /// 显示值和16进制对应
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public int ValueConvertHex(int Value)
        {
            // Inverse of HexConvertValue: position 6 gives 0x12 and 48 gives 0x73. A position
            // outside 0 to 48 returns 0, which is not one of the listed codes.
            int t = 0;
            switch (Value)
            {
                case 0:
                    t = 0x04;
                    break;
                case 1:
                    t = 0x06;
                    break;
                case 2:
                    t = 0x08;
                    break;
                case 3:
                    t = 0x0B;
                    break;
                case 4:
                    t = 0x0D;
                    break;
                case 5:
                    t = 0x0F;
                    break;
                case 6:
                    t = 0x12;
                    break;
                case 7:
                    t = 0x14;
                    break;
                case 8:
                    t = 0x16;
                    break;
                case 9:
                    t = 0x19;
                    break;
                case 10:
                    t = 0x1B;
                    break;
                case 11:
                    t = 0x1D;
                    break;
                case 12:
                    t = 0x20;
                    break;
                case 13:
                    t = 0x22;
                    break;
                case 14:
                    t = 0x24;
                    break;
                case 15:
                    t = 0x27;
                    break;
                case 16:
                    t = 0x29;
                    break;
                case 17:
                    t = 0x2B;
                    break;
                case 18:
                    t = 0x2E;
                    break;
                case 19:
                    t = 0x30;
                    break;
                case 20:
                    t = 0x32;
                    break;
                case 21:
                    t = 0x34;
                    break;
                case 22:
                    t = 0x37;
                    break;
                case 23:
                    t = 0x39;
                    break;
                case 24:
                    t = 0x3b;
                    break;
                case 25:
                    t = 0x3E;
                    break;
                case 26:
                    t = 0x40;
                    break;
                case 27:
                    t = 0x42;
                    break;
                case 28:
                    t = 0x45;
                    break;
                case 29:
                    t = 0x47;
                    break;
                case 30:
                    t = 0x49;
                    break;
                case 31:
                    t = 0x4C;
                    break;
                case 32:
                    t = 0x4E;
                    break;
                case 33:
                    t = 0x50;
                    break;
                case 34:
                    t = 0x53;
                    break;
                case 35:
                    t = 0x55;
                    break;
                case 36:
                    t = 0x57;
                    break;
                case 37:
                    t = 0x5A;
                    break;
                case 38:
                    t = 0x5C;
                    break;
                case 39:
                    t = 0x5E;
                    break;
                case 40:
                    t = 0x61;
                    break;
                case 41:
                    t = 0x63;
                    break;
                case 42:
                    t = 0x65;
                    break;
                case 43:
                    t = 0x68;
                    break;
                case 44:
                    t = 0x6A;
                    break;
                case 45:
                    t = 0x6C;
                    break;
                case 46:
                    t = 0x6F;
                    break;
                case 47:
                    t = 0x71;
                    break;
                case 48:
                    t = 0x73;
                    break;
            }
            return t;
        }

        /// <summary>
        /// 对应其文本内容，返回值
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public int TextConvertValue(int text)
        {
            // Turns a displayed value into its position, (value − 200) / 100 for the listed
            // hundreds: 800 gives 6 and 5000 gives 48. Values between steps or out of range, such
            // as 850 or 100, return 0, the position of 200.
            int t = 0;
            switch (text)
            {
                case 200:
                    t = 0;
                    break;
                case 300:
                    t = 1;
                    break;
                case 400:
                    t = 2;
                    break;
                case 500:
                    t = 3;
                    break;
                case 600:
                    t = 4;
                    break;
                case 700:
                    t = 5;
                    break;
                case 800:
                    t = 6;
                    break;
                case 900:
                    t = 7;
                    break;
                case 1000:
                    t = 8;
                    break;
                case 1100:
                    t = 9;
                    break;
                case 1200:
                    t = 10;
                    break;
                case 1300:
                    t = 11;
                    break;
                case 1400:
                    t = 12;
                    break;
                case 1500:
                    t = 13;
                    break;
                case 1600:
                    t = 14;
                    break;
                case 1700:
                    t = 15;
                    break;
                case 1800:
                    t = 16;
                    break;
                case 1900:
                    t = 17;
                    break;
                case 2000:
                    t = 18;
                    break;
                case 2100:
                    t = 19;
                    break;
                case 2200:
                    t = 20;
                    break;
                case 2300:
                    t = 21;
                    break;
                case 2400:
                    t = 22;
                    break;
                case 2500:
                    t = 23;
                    break;
                case 2600:
                    t = 24;
                    break;
                case 2700:
                    t = 25;
                    break;
                case 2800:
                    t = 26;
                    break;
                case 2900:
                    t = 27;
                    break;
                case 3000:
                    t = 28;
                    break;
                case 3100:
                    t = 29;
                    break;
                case 3200:
                    t = 30;
                    break;
                case 3300:
                    t = 31;
                    break;
                case 3400:
                    t = 32;
                    break;
                case 3500:
                    t = 33;
                    break;
                case 3600:
                    t = 34;
                    break;
                case 3700:
                    t = 35;
                    break;
                case 3800:
                    t = 36;
                    break;
                case 3900:
                    t = 37;
                    break;
                case 4000:
                    t = 38;
                    break;
                case 4100:
                    t = 39;
                    break;
                case 4200:
                    t = 40;
                    break;
                case 4300:
                    t = 41;
                    break;
                case 4400:
                    t = 42;
                    break;
                case 4500:
                    t = 43;
                    break;
                case 4600:
                    t = 44;
                    break;
                case 4700:
                    t = 45;
                    break;
                case 4800:
                    t = 46;
                    break;
                case 4900:
                    t = 47;
                    break;
                case 5000:
                    t = 48;
                    break;
            }
            return t;
        }
        #endregion

        #region 删除宏
        /// <summary>
        /// 删除宏
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="ID"></param>
        public void DelMacro(string Profile, int ID)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            // MyMacros must exist; a null node throws on the next line.
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");
            // The loop runs over a copy so removals do not disturb it, and every entry with the ID
            // is removed, not only the first.
            foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
            {
                // Non-element children such as comments or whitespace have no Attributes and are
                // skipped; an element without MacroID throws.
                if (node.Attributes != null)
                {
                    if (node.Attributes["MacroID"].Value == ID.ToString())
                    {
                        xn.RemoveChild(node);
                    }
                }
            }
            xmldoc.Save(Profile);
        }

        /// <summary>
        /// Same as the ID overload, but every entry whose MacroName equals name is removed.
        /// </summary>
        public void DelMacro(string Profile,string name)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");
            foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes["MacroName"].Value == name.ToString())
                    {
                        xn.RemoveChild(node);
                    }
                }
            }
            xmldoc.Save(Profile);
        }

        /// <summary>
        /// 删除宏所有
        /// </summary>
        /// <param name="Profile"></param>
        public void DelMacroAll(string Profile)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");
            // RemoveAll drops every child and any attributes of MyMacros, leaving an empty element
            // the macro methods can append to again; a missing MyMacros throws.
            xn.RemoveAll();
            xmldoc.Save(Profile);
        }

        /// <summary>
        /// 是否有宏存在
        /// </summary>
        /// <param name="MacroID"></param>
        /// <returns></returns>
        public bool IsMacro(string Profile, int MacroID)
        {
            bool f = false;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");

            // Scans all entries without stopping early and returns true if any has the given
            // MacroID; MyMacros must exist.
            foreach (XmlNode node in xn)
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes["MacroID"].Value == MacroID.ToString())
                    {
                        f = true;
                    }
                }
            }
            return f;
        }
        #endregion

        #region 更新当前保存
        /// <summary>
        /// 更新当前保存
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="Ver"></param>
        public void UpdateSaveInfro(string Profile, string Ver)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            // MyUpdateVer holds one Ver element per version text, each with an Update flag.
            XmlNode xn = xmldoc.SelectSingleNode("//MyUpdateVer");
            // The first call creates the section with one Ver whose Update is True; Ver 2 on a
            // fresh file adds a MyUpdateVer holding a Ver with text 2.
            if (xn == null)
            {
                XmlElement xns = xmldoc.CreateElement("MyUpdateVer");
                XmlElement node = xmldoc.CreateElement("Ver");
                node.InnerText = Ver;
                node.SetAttribute("Update", "True");
                xns.AppendChild(node);
                xmldoc.DocumentElement.AppendChild(xns);
            }
            else
            {
                // With the section present, only an existing Ver whose text equals Ver is set to
                // True; a version not yet listed is not added.
                foreach (XmlNode node in xn)
                {
                    if (node.InnerText == Ver)
                    {
                        node.Attributes["Update"].Value = "True";
                        break;
                    }
                }
            }

            xmldoc.Save(Profile);
        }
        #endregion

        #region 更新当前信息库
        /// <summary>
        /// 更新当前信息库
        /// </summary>
        /// <param name="Profile"></param>
        /// <param name="Ver"></param>
        /// <returns></returns>
        public bool UpdateDefault(string Profile, string Ver)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(Profile);
            // Tells whether UpdateSaveInfro has recorded Ver: true only when a Ver element with
            // that text has Update exactly True.
            XmlNode xn = xmldoc.SelectSingleNode("//MyUpdateVer");
            if (xn == null)
            {
                return false;
            }
            else
            {
                foreach (XmlNode node in xn)
                {
                    if (node.InnerText == Ver)
                    {
                        // A matching Ver without an Update attribute throws here.
                        if (node.Attributes["Update"].Value == "True")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        #endregion

        #region 重命名文件
        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <param name="DesPath"></param>
        public bool ModifyFileName(string SrcPath, string DesPath)
        {
            // Returns false when SrcPath is missing or the move fails, for example because DesPath
            // already exists, which File.Move refuses.
            try
            {
                if (File.Exists(SrcPath))
                {
                    File.Move(SrcPath, DesPath);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 更新宏列表
        /// <summary>
        /// 更新宏列表
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <returns></returns>
        public List<MacroStruct> FindMacroPC(string SrcPath, string DeviceType)
        {
            List<MacroStruct> ListMacroPC = new List<MacroStruct>();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            // MySetUp must exist with a DriverType attribute or this check throws; a file stamped
            // for another device type yields an empty list.
            XmlNode xnDevice= xmldoc.SelectSingleNode("//MySetUp");
            if (xnDevice.Attributes["DriverType"].Value != DeviceType)
            {
                return ListMacroPC;
            }
            else
            {
                XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");

                if (xn != null)
                {
                    foreach (XmlNode node in xn)
                    {
                        if (node.Attributes["MacroName"] != null)
                        {
                            MacroStruct file = new MacroStruct();
                            file.MacroName = node.Attributes["MacroName"].Value;
                            file.MacroID = Convert.ToInt32(node.Attributes["MacroID"].Value);
                            // An entry without Apply counts as not applied, and only the exact
                            // text 1 counts as applied.
                            if (node.Attributes["Apply"] == null)
                            {
                                file.IsApply = false;
                            }
                            else
                            {
                                file.IsApply = node.Attributes["Apply"].Value == "1" ? true : false;
                            }
                            // Trimmed at both ends before splitting, as in
                            // ReadCurrentProfile(string, int).
                            file.KeyList = new ArrayList(node.InnerText.Trim().Split(' '));
                            ListMacroPC.Add(file);
                        }
                    }
                }
                return ListMacroPC;
            }
        }
        #endregion

        #region 更新宏列表
        /// <summary>
        /// 更新宏列表
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <returns></returns>
        public void ModifyMacroID(string SrcPath, string Name, int NewID)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");

            if (xn != null)
            {
                // Every entry named Name gets NewID; Apply becomes 1 only where the attribute
                // already exists, so entries written without it stay without it.
                foreach (XmlNode node in xn)
                {
                    if (node.Attributes["MacroName"] != null)
                    {
                        if (node.Attributes["MacroName"].Value == Name)
                        {
                            node.Attributes["MacroID"].Value = NewID.ToString();
                            if (node.Attributes["Apply"] != null)
                            {
                                node.Attributes["Apply"].Value = "1";
                            }
                        }
                    }
                }
                xmldoc.Save(SrcPath);
            }
        }
        #endregion

        #region 更新宏列表
        /// <summary>
        /// 修改键值
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <param name="NewID"></param>
        /// <param name="MouseIndex"></param>
        public void ModifyKey(string SrcPath, string Name, int NewID, int MouseIndex)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            XmlNode xn = xmldoc.SelectSingleNode("//MySetUp");

            if (xn != null)
            {
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    if (xn.ChildNodes[i].Attributes["MouseIndex"] != null)
                    {
                        // A KeyData changes only when both its MouseIndex and its display text
                        // match; NewID goes into UsingDataOne, the field ReadCurrentProfile and
                        // FindFuction treat as the macro ID for macro codes.
                        if (xn.ChildNodes[i].Attributes["MouseIndex"].Value == MouseIndex.ToString() && xn.ChildNodes[i].InnerText == Name)
                        {
                            xn.ChildNodes[i].Attributes["UsingDataOne"].Value = NewID.ToString();
                        }
                    }
                }
                xmldoc.Save(SrcPath);
            }
        }
        #endregion

        #region 更新宏列表
        /// <summary>
        /// 取消宏的应用
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <param name="Name"></param>
        /// <param name="ID"></param>
        public void ModifyMacroApply(string SrcPath,string Name,int ID)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");

            if (xn != null)
            {
                // Turns off only entries matching both Name and ID, so other entries with the same
                // name keep their flag; a matching entry without an Apply attribute throws.
                foreach (XmlNode node in xn)
                {
                    if (node.Attributes["MacroName"] != null)
                    {
                        if (node.Attributes["MacroName"].Value == Name&& node.Attributes["MacroID"].Value==ID.ToString())
                        {
                            node.Attributes["Apply"].Value = "0";
                        }
                    }
                }
                xmldoc.Save(SrcPath);
            }
        }



        /// <summary>
        /// 取消所有宏的应用
        /// </summary>
        /// <param name="SrcPath"></param>
        public void ModifyMacroApplyAll(string SrcPath)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");

            if (xn != null)
            {
                // Every named entry that has an Apply attribute is set to 0; entries without one
                // are left as they are.
                foreach (XmlNode node in xn)
                {
                    if (node.Attributes["MacroName"] != null)
                    {
                        if (node.Attributes["Apply"] != null) node.Attributes["Apply"].Value = "0";
                    }
                }
                xmldoc.Save(SrcPath);
            }
        }
        #endregion

        #region 删除宏
        /// <summary>
        /// 删除宏
        /// </summary>
        /// <param name="SrcPath"></param>
        /// <param name="MacroID"></param>
        /// <param name="MacroName"></param>
        public void DeleteMacro(string SrcPath,int MacroID,string MacroName)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(SrcPath);
            XmlNode xn = xmldoc.SelectSingleNode("//MyMacros");
            if (xn != null)
            {
                // Either branch removes the entry when its MacroName equals MacroName, so every
                // entry with that name goes whatever its ID, and entries matching only the ID
                // stay.
                foreach (XmlNode node in xn.ChildNodes.Cast<XmlNode>().ToList())
                {
                    // Each child needs MacroID and MacroName attributes, or the comparison throws.
                    if (node.Attributes["MacroID"].Value == MacroID.ToString() && node.Attributes["MacroName"].Value == MacroName)
                    {
                        xn.RemoveChild(node);
                    }
                    else
                    {
                        if (node.Attributes["MacroName"].Value == MacroName)
                        {
                            xn.RemoveChild(node);
                        }
                    }
                }
                xmldoc.Save(SrcPath);
            }

        }
        #endregion
    }
}
