/*
 * Tests the MG400 profile XML and helper conversions. Each test is run through Remote.Elsewhere,
 * which reruns it in its own Tests.exe process beside MG400's data. MG400Profile builds a
 * throwaway home: a private temp folder holding the mouse's bus folder and config, with
 * environment variables pointing there before any MyXML is made. It then creates the default
 * profile, language first. MG400HelperTests lazily builds one such fixture per process and reuses
 * its MyXML and ELVAVELHelper, so profile writes within a test build on each other. Mouse traffic
 * is checked by reading and clearing the reports file in the mouse folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using MG400;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The profile helpers as a setting screen runs them: the mouse on a simulated bus, the user
    /// folders and registry under a folder of the test's own, the language read, the profile made.
    /// </summary>
    public class MG400Profile
    {
        /// <summary>
        /// A new GUID per fixture keeps each process's profile, bus and config apart.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "mg400-" + Guid.NewGuid().ToString("N"));
        public readonly string Mouse;
        public readonly string Profile;
        public readonly MyXML Xml;
        public readonly ELVAVELHelper Helper;

        /// <summary>
        /// The environment variables are set before the first MyXML is created, and LanguageSetting
        /// runs before InitFile. ProfileIsWrittenAndReadBack confirms the profile lands under
        /// Home/config.
        /// </summary>
        public MG400Profile()
        {
            Mouse = Path.Combine(Home, "bus/HID_0B05_1654");
            Directory.CreateDirectory(Mouse);
            Environment.SetEnvironmentVariable("CYUSB_BUS", Path.Combine(Home, "bus"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("HOME", Home);
            new MyXML().LanguageSetting();
            new MyXML().InitFile(Keys(), new AdvancedSettingEntity(), Led());
            // Backslashes become slashes so the path can be used on the test's file system and
            // compared with Path.Combine results.
            Profile = MyXML.AppticonCurrentDir.Replace('\\', '/');
            Xml = new MyXML();
            Helper = new ELVAVELHelper();
        }

        public static List<CommonEntity> Keys()
        {
            // Nine keys, indices 0 to 8, each with UsingID 0xB0 + index and matching btnN/keyN
            // names.
            return Enumerable.Range(0, 9).Select(i => new CommonEntity { MouseIndex = i, MouseKeyName = "btn" + i, UsingID = 0xB0 + i, ConfigName = "key" + i }).ToList();
        }

        public static LEDentity Led()
        {
            return new LEDentity { Mode = LEDentity.LightMode.表現, ModeIndex = 2, ColorIndex = 3, LightBreather = 4, BreatherFrame = 5, ColorCycleFrame = 6, customerFrame = 7, CustomizeColorIndex = 8, ColorBuff = new byte[] { 1, 2, 3 } };
        }

        /// <summary>The reports the mouse took since the last call, as hex lines.</summary>
        public string[] Reports()
        {
            // Reading then deleting the file means each call returns only reports sent since the
            // previous call. File.Delete does not throw on a missing file.
            string file = Path.Combine(Mouse, "reports");
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            File.Delete(file);
            return lines;
        }
    }

    public class MG400HelperTests
    {
        private static MG400Profile profile;
        /// <summary>
        /// Static and created on first use, so all tests in one process share a single home and
        /// profile.
        /// </summary>
        private MG400Profile fixture { get { return profile ?? (profile = new MG400Profile()); } }
        private MyXML xml { get { return fixture.Xml; } }
        private ELVAVELHelper helper { get { return fixture.Helper; } }

        /// <summary>
        /// Wraps the key strings in the ArrayList form MacroStruct expects.
        /// </summary>
        static MacroStruct Macro(int id, string name, params string[] keys)
        {
            return new MacroStruct { MacroID = id, MacroName = name, KeyList = new ArrayList(keys) };
        }

        [Fact]
        public void ProfileIsWrittenAndReadBack()
        {
            // In the host this reruns the test in its own process and returns once that run
            // passes; inside that process it returns false and the body runs.
            if (Remote.Elsewhere(GetType())) return;
            Assert.StartsWith(Path.Combine(fixture.Home, "config/ASUSMU201GDriver/GT300XMLFile"), fixture.Profile);
            Assert.EndsWith("設定檔1.xml", fixture.Profile);
            Assert.Equal("設定檔1.xml", xml.ReadDataBase(MyXML.GT300CurrentDataBaseDir.Replace('\\', '/')));

            var ad = new AdvancedSettingEntity { DPIOne = 0x04, DPITwo = 0x16, DPIThree = 0x2E, DPIFour = 0x40, DPISnapSwich = 0x16, DPILv1State = 1, DPILv2State = 1, DPILv4State = 1, CurrentDPILevel = 2, ReportRate = 1, WheelLines = 5, DoubleClkSpeed = 4, AngleSnapping = 1, Height = 2 };
            var keys = MG400Profile.Keys();
            keys[3].UsingID = 0xC7;
            keys[3].UsingDataOne = 3;
            var led = MG400Profile.Led();
            led.Mode = LEDentity.LightMode.Blink;
            led.customerFrame = 9;
            // Keys and the advanced setting go in with a fresh default LED. SaveAdvanced and
            // UpdateLED then rewrite those parts, so the read-back shows the later Blink mode and
            // customerFrame 9.
            xml.UpdateCurrentProfile(fixture.Profile, keys, ad, MG400Profile.Led());
            xml.SaveAdvanced(fixture.Profile, ad);
            xml.UpdateLED(fixture.Profile, led);

            xml.ReadCurrentProfile(fixture.Profile);
            Assert.Equal(9, xml.MyConfigEntity.Count);
            Assert.Equal(0xC7, xml.MyConfigEntity[3].UsingID);
            Assert.Equal(3, xml.MyConfigEntity[3].UsingDataOne);
            Assert.Equal(new[] { 0x04, 0x16, 0x2E, 0x40, 0x16 }, new[] { xml.MyAdSetting.DPIOne, xml.MyAdSetting.DPITwo, xml.MyAdSetting.DPIThree, xml.MyAdSetting.DPIFour, xml.MyAdSetting.DPISnapSwich });
            Assert.Equal(new[] { 2, 1, 5, 4, 1, 2 }, new[] { xml.MyAdSetting.CurrentDPILevel, xml.MyAdSetting.ReportRate, xml.MyAdSetting.WheelLines, xml.MyAdSetting.DoubleClkSpeed, xml.MyAdSetting.AngleSnapping, xml.MyAdSetting.Height });
            Assert.Equal(LEDentity.LightMode.Blink, xml.MyLEDentity.Mode);
            // ColorCycleFrame 6 survives from the LED written first, because UpdateLED wrote an
            // LED that kept 6.
            Assert.Equal(6, xml.MyLEDentity.ColorCycleFrame);
            Assert.Equal(9, xml.MyLEDentity.customerFrame);
            Assert.Equal(new byte[] { 1, 2, 3 }, xml.MyLEDentity.ColorBuff);
            // DPILv3State was never set, so its 0 must survive the round trip next to the three
            // set to 1.
            Assert.Equal(new[] { 1, 1, 0, 1 }, new[] { xml.MyAdSetting.DPILv1State, xml.MyAdSetting.DPILv2State, xml.MyAdSetting.DPILv3State, xml.MyAdSetting.DPILv4State });

            // Replaces the stored mode with its other text name directly in the file, to show that
            // name is read back as Bright.
            File.WriteAllText(fixture.Profile, File.ReadAllText(fixture.Profile).Replace("MyLightMode=\"Blink\"", "MyLightMode=\"常亮\""));
            xml.ReadCurrentProfile(fixture.Profile);
            Assert.Equal(LEDentity.LightMode.Bright, xml.MyLEDentity.Mode);
        }

        [Fact]
        public void MacrosAreKeptInTheProfile()
        {
            if (Remote.Elsewhere(GetType())) return;
            string profile = fixture.Profile;
            xml.CreatMacro(Macro(1, "Copy", "17", "67"));
            xml.CreatMacro(Macro(2, "Paste", "17", "86"));
            Assert.True(xml.IsMacro(profile, 2));
            Assert.Equal(new[] { "17", "86" }, xml.ReadMacro(profile, "Paste").KeyList.Cast<string>());
            // Newly created macros do not appear in FindMacroList.
            Assert.Empty(xml.FindMacroList(profile));

            // Giving Copy ID 5 puts it in FindMacroList; UpdateProfileMacro with the same macro
            // then takes it out again.
            xml.ModifyMacroID(profile, "Copy", 5);
            Assert.Equal(5, xml.FindMacroList(profile).Single().MacroID);
            xml.ModifyMacroID(profile, "Paste", 2);
            xml.UpdateProfileMacro(Macro(5, "Copy", "17", "67"));
            Assert.Empty(xml.FindMacroList(profile));
            xml.ModifyProfileMacro(Macro(5, "Copy", "17", "88"), profile);
            // Keys are trimmed and blanks dropped before comparing, so padding or empty entries
            // from the rewrite do not matter.
            Assert.Equal(new[] { "17", "88" }, xml.ReadMacro(profile, "Copy").KeyList.Cast<string>().Select(k => k.Trim()).Where(k => k != ""));
            // Both macros are listed for the PID_0x1654 device and none for "UA".
            var pc = xml.FindMacroPC(profile, "PID_0x1654");
            Assert.Equal(new[] { "Paste", "Copy" }, pc.OrderBy(m => m.MacroID).Select(m => m.MacroName));
            Assert.Empty(xml.FindMacroPC(profile, "UA"));

            xml.ModifyMacroApplyAll(profile);
            Assert.Empty(xml.FindMacroList(profile));
            xml.DelMacro(profile, 2);
            Assert.False(xml.IsMacro(profile, 2));
            xml.DeleteMacro(profile, 5, "Copy");
            Assert.False(xml.IsMacro(profile, 5));
        }

        [Fact]
        public void KeyFunctionsNameTheChosenFunctionAndKeepItsProgram()
        {
            if (Remote.Elsewhere(GetType())) return;
            var key = new CommonEntity { MouseIndex = 2, UsingID = 0xB0, UsingDataOne = 9 };
            // Function item 4 sets UsingID to 0xC7 and clears UsingDataOne, and FindFuction names
            // it with the program-launch string. Item 42 is refused and leaves the key as it was.
            Assert.True(xml.FouctionItem(4, key, 0));
            Assert.Equal(0xC7, key.UsingID);
            Assert.Equal(0, key.UsingDataOne);
            Assert.Equal("啟動程式", xml.FindFuction(key));
            Assert.False(xml.FouctionItem(42, key, 0));
            Assert.Equal(0xC7, key.UsingID);

            string marker = Path.Combine(fixture.Home, "launched");
            string app = Path.Combine(fixture.Home, "app.sh");
            // The script only creates a marker file, so the marker's presence proves the launch
            // ran.
            File.WriteAllText(app, "#!/bin/sh\ntouch '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + app).WaitForExit();
            // Saves the script as key 2's program, then asks to launch slots 1 and 2.
            xml.SaveExePath(fixture.Profile, app, 2);
            xml.AppExPath(fixture.Profile, 1);
            xml.AppExPath(fixture.Profile, 2);
            // Polls up to 50 times at 100 ms, about 5 seconds, because the launched process runs
            // on its own.
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void DpiCodesConvertBothWaysAndUpdateTheProfile()
        {
            if (Remote.Elsewhere(GetType())) return;
            // Code 0x24 is 1600 DPI and index 14, and both reverse conversions return there. Code
            // 0x05 gives 0.
            Assert.Equal(1600, xml.HexDPIConvert(0x24));
            Assert.Equal(14, xml.HexConvertValue(0x24));
            Assert.Equal(0x24, xml.ValueConvertHex(14));
            Assert.Equal(14, xml.TextConvertValue(1600));
            Assert.Equal(0, xml.HexDPIConvert(0x05));

            var ad = new AdvancedSettingEntity { DPIOne = 4, DPITwo = 6, DPIThree = 8, DPIFour = 11, DPISnapSwich = 13 };
            xml.DPIUpdate(ad);
            xml.ReadCurrentProfile(fixture.Profile);
            Assert.Equal(11, xml.MyAdSetting.DPIFour);
            ad.DPIFour = 12;
            // With DPIFour changed to 12, the PID_0x1654 device type leaves the stored 11, while
            // PID_0xB728 writes 12.
            xml.SetDriverType(HIDClass.DeviceType.PID_0x1654, ad);
            xml.ReadCurrentProfile(fixture.Profile);
            Assert.Equal(11, xml.MyAdSetting.DPIFour);
            xml.SetDriverType(HIDClass.DeviceType.PID_0xB728, ad);
            xml.ReadCurrentProfile(fixture.Profile);
            Assert.Equal(12, xml.MyAdSetting.DPIFour);
        }

        [Fact]
        public void LanguageComesFromTheSettingOrTheDefault()
        {
            if (Remote.Elsewhere(GetType())) return;
            Assert.True(File.Exists(fixture.Profile));
            // Uses the default language's table entry 78 and default font, both set when the
            // fixture ran LanguageSetting.
            Assert.Equal("確定", MyXML.CurrentLanguage[78]);
            Assert.Equal("微软雅黑", MyXML.fontname);
            // With a LANGUAGE value in the settings key, GetLanguage returns it, and
            // SwichLanguageFont sets both static font names for that language.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\BRIVERIA MU201G Gaming Mouse\\MU201G\\Settings"))
                key.SetValue("LANGUAGE", "Japanese");
            var japanese = new MyXML();
            Assert.Equal("Japanese", japanese.GetLanguage());
            japanese.CurrentLan = japanese.GetLanguage();
            japanese.SwichLanguageFont();
            Assert.Equal("MS Gothic", MyXML.fontname);
            Assert.Equal("ms ui gothic", MyXML.fontnametwo);
            // Deleting the value sends LanguageSetting back to the default, restoring the static
            // fontname for anything that runs later.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\BRIVERIA MU201G Gaming Mouse\\MU201G\\Settings"))
                key.DeleteValue("LANGUAGE");
            new MyXML().LanguageSetting();
            Assert.Equal("微软雅黑", MyXML.fontname);
        }

        [Fact]
        public void HelperConversions()
        {
            if (Remote.Elsewhere(GetType())) return;
            var macros = new[] { "Macro10", "Macro2", "Macro", "b" }.Select(n => new MacroStruct { MacroName = n }).ToList();
            // Macro2 sorts before Macro10, so the numeric suffix is compared as a number, not as
            // text.
            macros.Sort(ELVAVELHelper.SoftMacro);
            Assert.Equal(new[] { "b", "Macro", "Macro2", "Macro10" }, macros.Select(m => m.MacroName));
            Assert.Equal(4, helper.IsHanZi("A中1 ."));
            // Each hex digit is one version part: 0x123 gives 1.2.3, 0x15 gives 0.1.5. 0x1000
            // needs a fourth digit and gives "".
            Assert.Equal("F/W 1.2.3", helper.GetFWVer(0x123));
            Assert.Equal("F/W 0.1.5", helper.GetFWVer(0x15));
            Assert.Equal("", helper.GetFWVer(0x1000));
            var ad = new AdvancedSettingEntity();
            // One bit per level, lowest bit first: 0x05 is binary 0101, so levels 1 and 3 are on.
            helper.ConventByte(0x05, ref ad);
            Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { ad.DPILv1State, ad.DPILv2State, ad.DPILv3State, ad.DPILv4State });
            // Swaps the two bytes: 0x1234 becomes 0x3412.
            Assert.Equal(0x3412, helper.FanZhuan(true, 0x1234));

            var keys = new List<CommonEntity>();
            // The buffer is read in records of five values: 0xB0 and 0xC7 start entities, the
            // second at MouseIndex 1, and the lone trailing 0xB1 makes none.
            helper.GetMouBuffConvertEntity(new ArrayList { 0xB0, 1, 2, 3, 4, 0xC7, 3, 0, 0, 0, 0xB1 }, ref keys);
            Assert.Equal(new[] { 0xB0, 0xC7 }, keys.Select(k => k.UsingID));
            Assert.Equal(1, keys[1].MouseIndex);

            var setting = new GLOAB_SETTING
            {
                dpiMask = 0x0B, dpi_gear = 2, report_rate = 3, optical_lift_cutoff = 1, optical_AngleSnap = 1,
                dpi_class = Enumerable.Range(1, 5).Select(i => new DPI_CLASS { dpi_x = (byte)(i * 10) }).ToArray(),
                ledSetting_stru = new LED_SETTING_STRU { runMode = 2, breatherFrame = 5, colorFrame = 6, customerFrame = 7, customer_define = 0x0102, colorBlackboard = new[] { new RGB_STRU { red = 1, green = 2, blue = 3 } } },
            };
            // dpiMask 0x0B is binary 1011, so levels 1, 2 and 4 are on. DPIOne comes from the
            // first dpi_class (10) and DPISnapSwich from the fifth (50).
            helper.StructConventListEntity(setting, ref ad);
            Assert.Equal(new[] { 1, 1, 0, 1, 10, 50, 2, 3 }, new[] { ad.DPILv1State, ad.DPILv2State, ad.DPILv3State, ad.DPILv4State, ad.DPIOne, ad.DPISnapSwich, ad.CurrentDPILevel, ad.ReportRate });
            LEDentity led = null;
            // The LED is passed as null and created by the call. customer_define 0x0102 comes back
            // byte-swapped as 0x0201, and ColorBuff starts with the first palette colour.
            helper.StructConventListEntity(setting, ref led);
            Assert.Equal(LEDentity.LightMode.表現, led.Mode);
            Assert.Equal(7, led.customerFrame);
            Assert.Equal(0x0201, led.CustomizeColorIndex);
            Assert.Equal(new byte[] { 1, 2, 3 }, led.ColorBuff.Take(3));

            var key = new KEY_REGIST_T[] { new KEY_REGIST_T { UserID = 0xC7, Byte_1 = 0 }, new KEY_REGIST_T { UserID = 0xB0 } };
            var list = new List<CommonEntity>();
            // Of the two key records, only the 0xC7 one yields an entity, named btnLeft with the
            // program-launch function.
            helper.StructConventListEntity(key, ref list, true, 0);
            Assert.Equal("btnLeft", list.Single().MouseKeyName);
            Assert.Equal("啟動程式", list.Single().ConfigName);

            Assert.Equal("ChineseTran", helper.ConvertXMLToDataSet().Rows[0]["Name"]);
        }

        [Fact]
        public void ComboBoxesShowTheKeysFunctionsInScreenOrder()
        {
            if (Remote.Elsewhere(GetType())) return;
            // Each combo offers the same three entries, so the text a key selects can be read back
            // from the combo.
            var combos = Enumerable.Range(0, 9).Select(i => new ELVAVELComboxEx { Name = "combo" + i }).ToList();
            foreach (var combo in combos)
                combo.Items.AddRange(new object[] { "", "啟動程式", "瀏覽" });
            var keys = MG400Profile.Keys();
            keys[2].UsingID = 0xC7;
            keys[3].UsingID = 0xC7;
            keys[3].UsingDataOne = 3;
            // Keys do not map to combos by index: key 2 lands on combo4 and takes that combo's
            // name, while key 3, with UsingDataOne 3, shows its entry on combo2.
            helper.EntitytoFormShow(keys, combos);
            Assert.Equal("啟動程式", combos[4].Text);
            Assert.Equal("瀏覽", combos[2].Text);
            Assert.Equal("combo4", keys[2].MouseKeyName);
            Assert.Equal("瀏覽", keys[3].ConfigName);
        }

        [Fact]
        public void DefaultsAreSentToTheMouse()
        {
            if (Remote.Elsewhere(GetType())) return;
            // Clears reports left by earlier steps so each Single() below sees only one call's
            // traffic.
            fixture.Reports();
            helper.ResetDPIStute();
            // Each reset sends exactly one report, and only its leading bytes are checked.
            Assert.StartsWith("09050F", fixture.Reports().Single());
            var keys = MG400Profile.Keys();
            keys[0].UsingID = 0xC7;
            helper.DefauleKey(ref keys);
            Assert.Equal(0xB0, keys[0].UsingID);
            Assert.StartsWith("0C00", fixture.Reports().Single());
            var led = MG400Profile.Led();
            helper.ResetLight(ref led);
            Assert.Equal(LEDentity.LightMode.表現, led.Mode);
            Assert.StartsWith("1001021E1E07", fixture.Reports().Single());
            var ad = new AdvancedSettingEntity();
            helper.DefaultLastDPI(ref ad);
            // DefaultLastDPI sets the default DPI codes and sends eight reports; the first three
            // are checked by prefix.
            Assert.Equal(new[] { 15, 31, 63, 127, 15 }, new[] { ad.DPIOne, ad.DPITwo, ad.DPIThree, ad.DPIFour, ad.DPISnapSwich });
            string[] reports = fixture.Reports();
            Assert.Equal(8, reports.Length);
            Assert.StartsWith("0901010F0F", reports[0]);
            Assert.StartsWith("0901021F1F", reports[1]);
            Assert.StartsWith("0904033F3F", reports[2]);
        }

        static void Press(Control button, string handler = "OnMouseUp")
        {
            // Looked up on Control itself, so any control's protected mouse handler can be invoked
            // with a left click at (5,5).
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        static string TextOf(Form form, string name)
        {
            // Searches child controls recursively; Single fails when the name is missing or
            // repeated.
            return form.Controls.Find(name, true).Single().Text;
        }

        [Fact]
        public void DialogsShowTheLanguagesTextsAndAnswerOkay()
        {
            if (Remote.Elsewhere(GetType())) return;
            Assert.True(File.Exists(fixture.Profile));
            var message = new MG400.子界面.ELVAVELMessage("Delete?");
            message.Show();
            Assert.Equal("提醒", TextOf(message, "labReminder"));
            Assert.Equal("確定", TextOf(message, "btnOkay"));
            Assert.Equal("取消", TextOf(message, "btnCancel"));
            Assert.Equal("Delete?", TextOf(message, "labtitle"));
            // A mouse-down on the dialog, then a mouse-up on its OK control, closes it with
            // DialogResult.OK.
            Press(message, "OnMouseDown");
            Press(message.Controls.Find("btnOkay", true).Single());
            Assert.Equal(DialogResult.OK, message.DialogResult);

            var reminder = new ELVAVELReminder("Saved");
            reminder.Show();
            Assert.Equal("提醒", TextOf(reminder, "labReminder"));
            Assert.Equal("確定", TextOf(reminder, "btnOkay"));
            Press(reminder, "OnMouseDown");
            Press(reminder.Controls.Find("btnOkay", true).Single());
            Assert.Equal(DialogResult.OK, reminder.DialogResult);
        }
    }
}
