/*
 * Helper routines for a mouse-configuration WinForms tool. They handle text layout and font
 * changes on controls, and convert device data (GLOAB_SETTING structs, KEY_REGIST_T arrays, raw
 * ArrayList buffers) into CommonEntity, LEDentity and AdvancedSettingEntity objects that
 * EntitytoFormShow then puts onto combo boxes. The reset methods work the other way: they write
 * default values into the entities, then push fixed-layout 65-byte commands through the shared
 * DeviceInfo._628HID object, pausing briefly after most sends. Font name, size and language come
 * from static MyXML members. Macro and function-name lookups use this instance's own MyXML, and
 * the device type reported by DeviceInfo._628HID chooses the DPI defaults and the data-file
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Common;

namespace MG400
{
    public class ELVAVELHelper
    {

        /// <summary>
        /// Instance used only for lookups: FindFuction turns a key entity into its display name,
        /// and IsMacro checks whether a macro is already stored. Static MyXML members such as
        /// fontname, fontsize, DefaultLanName and CurrentLanguage are read directly from the class
        /// instead.
        /// </summary>
        MyXML Myxml = new MyXML();

        /// <summary>
        /// 排序
        /// </summary>
        public static int SoftMacro(Common.MacroStruct item1, Common.MacroStruct item2)
        {
            string s1 = item1.MacroName;
            string s2 = item2.MacroName;
            // Comparison<MacroStruct> for a natural sort on MacroName. A null name sorts before
            // any non-null name, and two null names count as equal.
            if (s1 == null && s2 == null)
            {
                return 0;
            }
            if (s1 == null)
            {
                return -1;
            }

            if (s2 == null)
            {
                return 1;
            }

            int num1, num2;
            // Fast path for when both names are whole integers: "2" vs "10" compares 2 with 10 and
            // returns a negative value, whereas plain string order would put "10" first.
            if (int.TryParse(s1, out num1) && int.TryParse(s2, out num2))
            {
                return num1.CompareTo(num2);
            }
            int len1 = s1.Length;
            int len2 = s2.Length;
            int index1 = 0;
            int index2 = 0;
            // Otherwise both names are walked in step, one run at a time. A run is a maximal
            // stretch of digits or of non-digits, so "ab12c" splits into "ab", "12" and "c".
            // Matching runs are compared, and the first run that differs decides the result.
            while (index1 < len1 && index2 < len2)
            {
                char c1 = s1[index1];
                char c2 = s2[index2];

                // Each run buffer is as long as its whole string, so even a run that spans the
                // entire name fits.
                char[] run1 = new char[len1];
                int   run1Length = 0;
                char[] run2 = new char[len2];
                int   run2Length = 0;

                // The run keeps the first character and grows while the next character has the
                // same digit/non-digit class as run1[0]. It stops early at the end of the string,
                // leaving index1 just past the run.
                do
                {
                    run1[run1Length++] = c1;
                    index1++;
                    if (index1 < len1)
                    {
                        c1 = s1[index1];
                    }
                    else
                    {
                        break;
                    }

                } while (char.IsDigit(c1) == char.IsDigit(run1[0]));

                do
                {
                    run2[run2Length++] = c2;
                    index2++;
                    if (index2 < len2)
                    {
                        c2 = s2[index2];
                    }
                    else
                    {
                        break;
                    }

                } while (char.IsDigit(c2) == char.IsDigit(run2[0]));

                string run1Text = new string(run1);
                string run2Text = new string(run2);
                int result;
                // When both runs start with a digit they are compared as Int64 values, so "9"
                // sorts before "10". Otherwise an ordinary string comparison is used.
                if (char.IsDigit(run1[0]) && char.IsDigit(run2[0]))
                {
                    long number1 = Convert.ToInt64(run1Text);
                    long number2 = Convert.ToInt64(run2Text);
                    result = number1.CompareTo(number2);
                }
                else
                {
                    result = run1Text.CompareTo(run2Text);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // Reached only when one name runs out with every compared run equal. The shorter name
            // then sorts first through the length difference.
            return s1.Length - s2.Length;


 
        }
        /// <summary>
        /// 将字符串分割
        /// </summary>
        public void ImageButtonStringWrap(String tempString, int Index, ref Common.ImageButton myButton,bool IsTab,int TabUp,int TabDown)
        {
            // Splits the text at Index; item1 gets the characters before it and item2 the rest.
            // Substring throws ArgumentOutOfRangeException when Index is negative or greater than
            // the length.
            String item1 = tempString.Substring(0, Index);
            String item2 = tempString.Substring(Index, tempString.Length - Index);

            if (IsTab)
            {
                // PadLeft pads each half to a total width rather than adding that many spaces:
                // "Hello".PadLeft(8) gives three spaces plus "Hello", and a half already as wide
                // as the width is left as it is.
                myButton.Text = item1.PadLeft(TabUp) + "\n" + item2.PadLeft(TabDown);
            }
            else
                myButton.Text = item1 + "\n" + item2;
        }
        /// <summary>
        /// 将字符串分割
        /// </summary>
        public void LabelStringWrap(String tempString, int Index, ref Label myButton, bool IsTab, int TabUp, int TabDown)
        {
            // Same split-and-pad logic as ImageButtonStringWrap, applied to a WinForms Label.
            String item1 = tempString.Substring(0, Index);
            String item2 = tempString.Substring(Index, tempString.Length - Index);

            if (IsTab)
            {
                myButton.Text = item1.PadLeft(TabUp) + "\n" + item2.PadLeft(TabDown);
            }
            else
                myButton.Text = item1 + "\n" + item2;
        }


        public void ImageButtonStringPadLeft(String tempString, int LeftOffset, ref Common.ImageButton myButton)
        {

            // Right-aligns the text within a width of LeftOffset characters by padding on the
            // left; longer text is left unchanged.
            myButton.Text = tempString.PadLeft(LeftOffset);
        }

        public void SettingLabelTopLoaction(int temp, ref Label myLabel)
        {
            // WinForms Y grows downward, so subtracting temp moves the label up by temp pixels
            // while X stays the same.
            myLabel.Location = new Point(myLabel.Location.X, myLabel.Location.Y - temp);
        }

        public void SettingLabelLeftLoaction(int temp, ref Label myLabel)
        {
            // Moves the label left by temp pixels; a negative temp moves it right.
            myLabel.Location = new Point(myLabel.Location.X - temp, myLabel.Location.Y);
        }

        public void SettingLabelDownLoaction(int temp, ref Label myLabel)
        {
            // Moves the label down by temp pixels.
            myLabel.Location = new Point(myLabel.Location.X, myLabel.Location.Y + temp);
        }

        /// <summary>
        /// 调整Label的位置
        /// </summary>
        public void SettingLabelControlLoaction(int Temp, bool IsType, ref Common.ELVAVELLabelEx myLabel)
        {
            // IsType true moves the label right by Temp pixels and false moves it left; Y is never
            // changed.
            if (IsType)
            {
                myLabel.Location = new Point(myLabel.Location.X + Temp, myLabel.Location.Y);
            }
            else
            {
                myLabel.Location = new Point(myLabel.Location.X - Temp, myLabel.Location.Y);
            }
        }
        /// <summary>
        /// 调整Label的位置
        /// </summary>
        public void SettingLabelControlLoaction(int Temp, bool IsType, ref Label myLabel)
        {
            // Same horizontal shift as the ELVAVELLabelEx overload, for a plain Label.
            if (IsType)
            {
                myLabel.Location = new Point(myLabel.Location.X + Temp, myLabel.Location.Y);
            }
            else
            {
                myLabel.Location = new Point(myLabel.Location.X - Temp, myLabel.Location.Y);
            }
        }
        /// <summary>
        /// 修改FFont
        /// </summary>
        public void FontSetting(System.Collections.ArrayList myFonts)
        {

            // Null entries and objects of any other type are skipped. The three type checks are
            // independent, so an object matching more than one of them gets its font set more than
            // once.
            foreach (Object control in myFonts)
            {

                if (control != null)
                {
                    if (control is ImageButton)
                    {
                        ImageButton button = control as ImageButton;
                        // A new Font is built for each control from the current static MyXML font
                        // name and size, so this has to run again after those settings change.
                        button.Font = new Font(MyXML.fontname, MyXML.fontsize);
                    }

                    if (control is Common.ELVAVELLabelEx)
                    {
                        Common.ELVAVELLabelEx myLabel = control as Common.ELVAVELLabelEx;
                        myLabel.Font = new Font(MyXML.fontname, MyXML.fontsize);
                    }
                    if (control is Common.LabelEx)
                    {
                        Common.LabelEx keybutton = control as Common.LabelEx;
                        keybutton.Font = new Font(MyXML.fontname, MyXML.fontsize);
                    }

                }

            }



        }


        public void MenuSetting(Common.ContextMenuStripEx myMenu)
        {
            // Fixed menu layout: the strip is 204×225 pixels and every item at both levels is
            // sized to 204×22 with auto-sizing turned off.
            int menuWH = 204;
            int height = 225;
            bool ComputerFunction = false;
            myMenu.Size = new Size(menuWH, height);
            myMenu.ShowItemToolTips = false;
            foreach (ToolStripMenuItem item in myMenu.Items)
            {
                item.AutoToolTip = false;
                item.AutoSize = false;
                item.Size = new Size(menuWH, 22);
                item.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                item.Font = new Font(MyXML.fontname, MyXML.fontsize + 1.2F, FontStyle.Regular);
                // Marks that the current top-level item is the one named toolComputerFunction, so
                // that its sub-items get the longer text in some languages below.
                if (item.Name == "toolComputerFunction")
                    ComputerFunction = true;
                foreach (ToolStripMenuItem lv1 in item.DropDownItems)
                {
                    lv1.AutoToolTip = false;
                    lv1.AutoSize = false;
                    lv1.Size = new Size(menuWH, 22);
                    lv1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                    // Every second-level item has its text replaced by a fixed string chosen by
                    // the language name. Japanese and French use a longer string only under
                    // toolComputerFunction, and any language not listed falls to the default
                    // string.
                    switch (MyXML.DefaultLanName)
                    {
                        case "Japanese":
                            if (ComputerFunction)
                                lv1.Text = "Predeterminaaaaaabbb";
                            else
                                lv1.Text = "Predetermina";
                            break;
                        case "German":
                            lv1.Text = "Predeterminaaaaaa";
                            break;
                        case "French":
                            if (ComputerFunction)
                                lv1.Text = "Predeterminaaaaaabbb";
                            else
                                lv1.Text = "Predetermina";
                            break;
                        case "Spanish":
                            lv1.Text = "Predeterminaaa";
                            break;
                        case "Russian":
                            lv1.Text = "Predeterminaaabb";
                            break;
                        case "Portuguese":
                            lv1.Text = "Predeterminaaaaaab";
                            break;
                        default:
                            lv1.Text = "Predetermina";
                            break;
                    }

                    // Sub-items use the same enlarged font as the top-level items: the configured
                    // size plus 1.2 points.
                    lv1.Font = new Font(MyXML.fontname, MyXML.fontsize + 1.2F, FontStyle.Regular);
                }

                // Cleared after each top-level item's children are handled, so the flag applies
                // only to the children of toolComputerFunction.
                ComputerFunction = false;
            }


        }



        /// <summary>
        /// Returns an estimated display width rather than a count of Chinese characters. ASCII
        /// letters and digits count 1, characters above code point 0xFF count 2, and everything
        /// else (spaces, punctuation, Latin-1 symbols) counts 0. Example: "A中1" gives 1 + 2 + 1 =
        /// 4. An empty string gives 0.
        /// </summary>
        public int IsHanZi(String text)
        {
            int count = 0;
            // Each pattern is anchored at the start and is tested against a single character, so
            // it classifies just that character. The regexes are rebuilt on every call.
            Regex wide = new Regex(@"^[^\x00-\xff]");
            Regex letter = new Regex("^[a-zA-Z]");
            Regex digit = new Regex("^[0-9]");

            int narrowWidth = 0;
            int wideWidth = 0;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (letter.IsMatch(c.ToString()))
                {
                    narrowWidth += 1;
                }
                else if (wide.IsMatch(c.ToString()))
                {
                    wideWidth += 2;
                }
                else if(digit.IsMatch(c.ToString()))
                {
                    narrowWidth += 1;
                }
            }
            count = narrowWidth + wideWidth;

            return count;

        }
        /// <summary>
        /// </summary>
        /// <param name="Ver"></param>
        /// <param name="labFWVer"></param>
        public void GetFWVer(int Ver, Label labFWVer)
        {
            // Zero or negative versions leave the label text unchanged.
            if (Ver > 0)
            {
                // The version is written in hex with at least two digits, and each hex digit
                // becomes one version part. 0x123 (291) gives "123", shown as "F/W 1.2.3". 0x15
                // (21) gives "F/W 0.1.5". 5 gives "05", shown as "F/W 0.0.5". Values of 0x1000 or
                // more give four digits, which match no branch, so the label is not changed.
                char[] digits = Ver.ToString("x2").ToCharArray();
                if (digits.Length == 3)
                    labFWVer.Text = "F/W " + digits[0] + "." + digits[1] + "." + digits[2];
                if (digits.Length == 2)
                    labFWVer.Text = "F/W 0." + digits[0] + "." + digits[1];
                if (digits.Length == 1)
                    labFWVer.Text = "F/W 0.0." + digits[0];
            }
        }

        /// <summary>
        /// Same formatting as the Label overload, but the text is returned. It is String.Empty when
        /// Ver is not positive or has four or more hex digits.
        /// </summary>
        public String GetFWVer(int Ver)
        {
            String fwStr = String.Empty;
            if (Ver > 0)
            {
                char[] digits = Ver.ToString("x2").ToCharArray();
                if (digits.Length == 3)
                    fwStr = "F/W " + digits[0] + "." + digits[1] + "." + digits[2];
                if (digits.Length == 2)
                    fwStr = "F/W 0." + digits[0] + "." + digits[1];
                if (digits.Length == 1)
                    fwStr = "F/W 0.0." + digits[0];
            }
            return fwStr;
        }

        /// <summary>
        /// Despite the name, this only sets an ImageButton's text to the current language string at
        /// Index; other control types are ignored.
        /// </summary>
        public void FontInit(object control, int Index)
        {
            if (control is ImageButton)
            {
                ((ImageButton)control).Text = MyXML.CurrentLanguage[Index];
            }

        }


        public void ConventByte(byte byData, ref Common.AdvancedSettingEntity ad)
        {
            // Unpacks bits 0–3 into four 0/1 flags. Example: 0x05 gives level 1 = 1, level 2 = 0,
            // level 3 = 1, level 4 = 0. Higher bits are ignored.
            ad.DPILv1State = (byData & (1 << 0)) == (1 << 0) ? 1 : 0;
            ad.DPILv2State = (byData & (1 << 1)) == (1 << 1) ? 1 : 0;
            ad.DPILv3State = (byData & (1 << 2)) == (1 << 2) ? 1 : 0;
            ad.DPILv4State = (byData & (1 << 3)) == (1 << 3) ? 1 : 0;
        }



        //將Byte
        public int FanZhuan(bool yes, ushort Value)
        {
            // Returns the 16-bit value with its two bytes swapped: the low byte becomes the high
            // byte. Example: 0x01FF has low byte 0xFF and high byte 0x01, giving 0xFF01 = 65281.
            int swapped;
            //YES = DPI 寫入ROG 為 True
            if (yes)
            {
                // Casting to Byte keeps only the low 8 bits, and the shift by 8 then extracts the
                // high byte.
                byte me1 = (Byte)(Value << 0);
                byte me2 = (Byte)((Value) >> (0x8));
                swapped = me1 * 256 + me2;
            }
            //NO
            else
            {
                byte me1 = (Byte)(Value << 0);
                byte me2 = (Byte)((Value) >> (0x8));
                swapped = me1 * 256 + me2;
            }

            return swapped;
        }


        public void GetMouBuffConvertEntity(Common.GetMouse GLOAB_MODE, ref List<Common.CommonEntity> MouseComEntityList, ref Common.AdvancedSettingEntity ad, ref Common.LEDentity LEDentity, ref ArrayList ProfileNameList)
        {
        }



        //將回饋的設置解析到物件內
        public void GetMouBuffConvertEntity(ArrayList OutBuff, ref List<Common.CommonEntity> MouseComEntityList)
        {
            // Index walks the buffer in steps of 5 and count numbers the entries produced, which
            // becomes each entry's MouseIndex.
            int Index = 0;
            int count = 0;
            try
            {
                // The list is cleared first, so it ends up holding only this buffer's entries.
                MouseComEntityList.Clear();
                while (Index < OutBuff.Count)
                {

                    CommonEntity item = new CommonEntity();
                    // Each record takes five consecutive items: the ID and then four data bytes.
                    // Every item must be convertible to a byte.
                    item.UsingID = Convert.ToByte(OutBuff[Index]);
                    item.UsingDataOne = Convert.ToByte(OutBuff[Index + 1]);
                    item.UsingDataTwo = Convert.ToByte(OutBuff[Index + 2]);
                    item.UsingDataThree = Convert.ToByte(OutBuff[Index + 3]);
                    item.UsingDataFour = Convert.ToByte(OutBuff[Index + 4]);
                    item.MouseIndex = count;

                    MouseComEntityList.Add(item);
                    count++;
                    // Stops after at most 9 entries, so items after the 45th are ignored.
                    if (count >= 9)
                        break;

                    // A short trailing record or an unconvertible item throws and is caught below.
                    // The list then keeps the entries already added: a 12-item buffer yields 2
                    // entries.
                    Index = Index + 5;
                }
            }
            catch (Exception)
            {
            }

        }

        //將Gloab轉換到LED物件
        public void StructConventListEntity(GLOAB_SETTING gloab_setting, ref LEDentity ledentity)
        {

            // Creates the entity when the caller passes null, so the ref argument always comes
            // back set.
            if (ledentity == null)
                ledentity = new LEDentity();
            ledentity.BreatherFrame = gloab_setting.ledSetting_stru.breatherFrame;
            ledentity.ColorCycleFrame = gloab_setting.ledSetting_stru.colorFrame;
            ledentity.customerFrame = gloab_setting.ledSetting_stru.customerFrame;
            ledentity.ColorIndex = gloab_setting.ledSetting_stru.colorBlackboard_index;
            // 0x1FF is kept as it is; any other value is byte-swapped through FanZhuan before
            // being stored.
            if (gloab_setting.ledSetting_stru.customer_define == 0x1FF)
            {
                ledentity.CustomizeColorIndex = gloab_setting.ledSetting_stru.customer_define;
            }
            else
                ledentity.CustomizeColorIndex = FanZhuan(true, gloab_setting.ledSetting_stru.customer_define);

            ledentity.LightBreather = gloab_setting.ledSetting_stru.brightness;
            ledentity.ModeIndex = gloab_setting.ledSetting_stru.runMode;
            // Run modes 0–4 each map to a LightMode. Mode 2 is the same mode that ResetLight
            // writes. Any other value leaves Mode as it was and only changes ModeIndex.
            if (ledentity.ModeIndex == 0)
            {
                ledentity.Mode = LEDentity.LightMode.彩色呼吸;
            }//0x01
            else if (ledentity.ModeIndex == 1)
            {
                ledentity.Mode = LEDentity.LightMode.彩色循環;
            }//0x02
            else if (ledentity.ModeIndex == 2)
            {
                ledentity.Mode = LEDentity.LightMode.表現;
            }//0x10
            else if (ledentity.ModeIndex == 3)
            {
                ledentity.Mode = LEDentity.LightMode.全亮2FF;
            }
            else if (ledentity.ModeIndex == 4)
            {
                ledentity.Mode = LEDentity.LightMode.關閉00;
            }
            // The 27-byte buffer holds up to nine red/green/blue triples in array order; slots
            // past the array's length stay zero.
            byte[] reBuff = new byte[27];
            int index1 = 0;
            for (int i = 0; i < gloab_setting.ledSetting_stru.colorBlackboard.Length; i++)
            {

                reBuff[index1] = gloab_setting.ledSetting_stru.colorBlackboard[i].red;
                ++index1;
                reBuff[index1] = gloab_setting.ledSetting_stru.colorBlackboard[i].green;
                ++index1;
                reBuff[index1] = gloab_setting.ledSetting_stru.colorBlackboard[i].blue;
                ++index1;

            }
            ledentity.ColorBuff = reBuff;

        }

        //將Gloab轉換到AdvancedSetting物件
        public void StructConventListEntity(GLOAB_SETTING gloab_setting, ref AdvancedSettingEntity AdSetting)
        {
            // The DPI mask bits become the four level-state flags through ConventByte.
            ConventByte(gloab_setting.dpiMask, ref AdSetting);
            AdSetting.AngleSnapping = gloab_setting.optical_AngleSnap;
            AdSetting.CurrentDPILevel = gloab_setting.dpi_gear;
            AdSetting.ReportRate = gloab_setting.report_rate;
            AdSetting.Height = gloab_setting.optical_lift_cutoff;

            // Only the X DPI of each class is copied, and dpi_class needs at least five entries;
            // the fifth goes to DPISnapSwich.
            AdSetting.DPIOne = gloab_setting.dpi_class[0].dpi_x;
            AdSetting.DPITwo = gloab_setting.dpi_class[1].dpi_x;
            AdSetting.DPIThree = gloab_setting.dpi_class[2].dpi_x;
            AdSetting.DPIFour = gloab_setting.dpi_class[3].dpi_x;
            AdSetting.DPISnapSwich = gloab_setting.dpi_class[4].dpi_x;

        }

        //將Gloab轉換到CommonEntity物件
        public void StructConventListEntity(KEY_REGIST_T[] key_function, ref List<CommonEntity> myList, bool IsRead, int Mode)
        {
            // Every element except the last is converted. The loop index is also the MouseIndex
            // that EntitytoFormShow and DefauleKey rely on.
            for (int i = 0; i < key_function.Length - 1; i++)
            {

                CommonEntity item = new CommonEntity();
                // Fixed mapping from slot index to button name; indices above 8 get no name. The
                // order (2 = btnMid, 3 = btnBack, 4 = btnForward) matches the slot-to-control
                // mapping in EntitytoFormShow.
                switch (i)
                {
                    case 0:
                        item.MouseKeyName = "btnLeft";
                        break;
                    case 1:
                        item.MouseKeyName = "btnReght";
                        break;
                    case 4:
                        item.MouseKeyName = "btnForward";
                        break;
                    case 3:
                        item.MouseKeyName = "btnBack";
                        break;
                    case 2:
                        item.MouseKeyName = "btnMid";
                        break;
                    case 7:
                        item.MouseKeyName = "btnUp";
                        break;
                    case 8:
                        item.MouseKeyName = "btnDown";
                        break;
                    case 5:
                        item.MouseKeyName = "btnDPIA";
                        break;
                    case 6:
                        item.MouseKeyName = "btnDPIJ";
                        break;
                }
                item.MouseIndex = i;

                item.UsingDataOne = key_function[i].Byte_1;
                item.UsingDataTwo = key_function[i].Byte_2;
                item.UsingDataThree = key_function[i].Byte_3;
                item.UsingDataFour = key_function[i].Byte_4;
                item.UsingID = key_function[i].UserID;
                // The display name is looked up from the entity's ID and data bytes, so it must be
                // set after those fields.
                item.ConfigName = Myxml.FindFuction(item);

                // Entries are appended without clearing myList first, so calling this twice
                // duplicates them.
                myList.Add(item);


            }

        }

        //檢查那些沒有才去Follow已經儲存MACRO把它抓下來
        public void IsGetMacroToSave()
        {
            // One buffer is reused for every request. Only bytes 1–3 are set, all three are
            // rewritten on each pass, and index 0 stays zero.
            byte[] OutBuff = new byte[65];
            foreach (MacroNameStruct items in DeviceInfo._628HID.myMouseMacroName)
            {
                // Only macros whose ID is not already stored under the current directory are
                // requested from the device.
                if (!Myxml.IsMacro(MyXML.AppticonCurrentDir, items.MacroID))
                {
                    OutBuff[1] = 0xFC;
                    OutBuff[2] = 1;
                    OutBuff[3] = (byte)items.MacroID;
                    // The shared macro-data list is cleared before each request, so it holds data
                    // for at most the macro just requested. The 100 ms pause gives the device time
                    // between requests.
                    DeviceInfo._628HID.myMouseMacroData.Clear();
                    DeviceInfo._628HID.SendToDevice64(OutBuff);
                    Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// 將資料庫的滑鼠按鍵對應到介面
        /// </summary>
        public void EntitytoFormShow(List<CommonEntity> MouseComEntityList, List<ELVAVELComboxEx> MyButtonList)
        {
            // Places each entity's function name on a combo box. Entity order and control order
            // differ: entities 0–8 go to controls 0, 1, 4, 2, 3, 7, 8, 5, 6. MyButtonList
            // therefore needs at least nine controls whenever there are nine entities.
            for (int i = 0; i < MouseComEntityList.Count; i++)
            {
                ConfigEntity item = new ConfigEntity();

                switch (i)
                {
                    case 0:
                        MyButtonList[0].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[0].Name;
                        item.ConfigName = MyButtonList[0].Text;

                        break;
                    case 1:
                        MyButtonList[1].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[1].Name;
                        item.ConfigName = MyButtonList[1].Text;
                        break;
                    case 2:
                        MyButtonList[4].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[4].Name;
                        item.ConfigName = MyButtonList[4].Text;
                        break;
                    case 3:
                        MyButtonList[2].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[2].Name;
                        item.ConfigName = MyButtonList[2].Text;
                        break;
                    case 4:
                        MyButtonList[3].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[3].Name;
                        item.ConfigName = MyButtonList[3].Text;
                        break;
                    case 5:
                        MyButtonList[7].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[7].Name;
                        item.ConfigName = MyButtonList[7].Text;
                        break;
                    case 6:
                        MyButtonList[8].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[8].Name;
                        item.ConfigName = MyButtonList[8].Text;
                        break;
                    case 7:
                        MyButtonList[5].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[5].Name;
                        item.ConfigName = MyButtonList[5].Text;
                        break;
                    case 8:
                        MyButtonList[6].Text = Myxml.FindFuction(MouseComEntityList[i]);
                        item.MouseKeyName = MyButtonList[6].Name;
                        item.ConfigName = MyButtonList[6].Text;
                        break;
                }
                // The control's name and displayed text are copied back into the entity. Entities
                // past index 8 receive whatever a fresh ConfigEntity holds.
                MouseComEntityList[i].MouseKeyName = item.MouseKeyName;
                MouseComEntityList[i].ConfigName = item.ConfigName;
            }
        }

        /// <summary>
        /// 恢復默認按鍵
        /// </summary>
        public void DefauleKey(int Mode)
        {
        }
        public void Delete(int st, int en)
        {

        }
        /// <summary>
        /// 恢復默認按鍵
        /// </summary>
        public void DefauleKey(ref List<CommonEntity> MouseComEntityList)
        {
            // Every entity's four data bytes are zeroed and its ID is set from its MouseIndex.
            // Slots 0–4 get 0xB0–0xB4, 5 and 6 get 0xC4 and 0xC5, and 7 and 8 get 0xB5 and 0xB6.
            // Any other index keeps its current ID.
            foreach (CommonEntity item in MouseComEntityList)
            {
                item.UsingDataOne = 0;
                item.UsingDataTwo = 0;
                item.UsingDataThree = 0;
                item.UsingDataFour = 0;
                switch (item.MouseIndex)
                {
                    case 0:
                        item.UsingID = 0xB0;
                        break;
                    case 1:
                        item.UsingID = 0xB1;
                        break;
                    case 2:
                        item.UsingID = 0xB2;
                        break;
                    case 3:
                        item.UsingID = 0xB3;
                        break;
                    case 4:
                        item.UsingID = 0xB4;
                        break;
                    case 5:
                        item.UsingID = 0xC4;
                        break;
                    case 6:
                        item.UsingID = 0xC5;
                        break;
                    case 7:
                        item.UsingID = 0xB5;
                        break;
                    case 8:
                        item.UsingID = 0xB6;
                        break;

                }
            }
            // After the in-memory reset, command 0x0C with sub-byte 0 is sent to the device,
            // followed by a 100 ms pause.
            byte[] OutBuff = new byte[65];
            OutBuff[1] = 0x0C;
            OutBuff[2] = 00;
            DeviceInfo._628HID.SendToDevice64(OutBuff);
            Thread.Sleep(100);
        }

        /// <summary>
        /// 預設將DPI的按鍵設定為最小
        /// </summary>
        /// <param name="AdSetting"></param>
        public void DefaultLastDPI(ref AdvancedSettingEntity AdSetting)
        {

            // The starting DPI table depends on the connected device type; the fifth value always
            // equals the first.
            if (DeviceInfo._628HID.MyDeviceType == Common.HIDClass.DeviceType.PID_0x1654)
            {
                AdSetting.DPIOne = 15;
                AdSetting.DPITwo = 31;
                AdSetting.DPIThree = 63;
                AdSetting.DPIFour = 127;
                AdSetting.DPISnapSwich = 15;
            }
            else
            {
                AdSetting.DPIOne = 18;
                AdSetting.DPITwo = 36;
                AdSetting.DPIThree = 73;
                AdSetting.DPIFour = 115;
                AdSetting.DPISnapSwich = 18;
            }


            // CurrentDPILevel is zero-based, so 2 selects the third level. In the loop below,
            // DPILevel 3 is the one that gets 0x04.
            AdSetting.CurrentDPILevel = 2;//第三顆
            AdSetting.ReportRate = 4;
            AdSetting.WheelLines = 3;//滾輪行數

            AdSetting.DoubleClkSpeed = 6;//雙擊速度

            // Sends one 0x09 command for each of the 5 levels, numbered from 1. Only the level
            // whose number is one more than the zero-based CurrentDPILevel gets 0x04 in byte 2;
            // every other level gets 0x01. Bytes 4 and 5 carry the same value.
            for (int DPILevel = 1; DPILevel <= 5; DPILevel++)
            {
                byte[] dpiCommand = new byte[65];
                dpiCommand[1] = 0x09;
                dpiCommand[3] = (byte)DPILevel;


                if (AdSetting.CurrentDPILevel == DPILevel - 1)
                    dpiCommand[2] = 0x04;
                else//關閉
                    dpiCommand[2] = 0x01;

                switch (DPILevel)
                {
                    case 1:
                        dpiCommand[4] = (byte)AdSetting.DPIOne;
                        dpiCommand[5] = (byte)AdSetting.DPIOne;
                        break;
                    case 2:
                        dpiCommand[4] = (byte)AdSetting.DPITwo;
                        dpiCommand[5] = (byte)AdSetting.DPITwo;
                        break;
                    case 3:
                        dpiCommand[4] = (byte)AdSetting.DPIThree;
                        dpiCommand[5] = (byte)AdSetting.DPIThree;
                        break;
                    case 4:
                        dpiCommand[4] = (byte)AdSetting.DPIFour;
                        dpiCommand[5] = (byte)AdSetting.DPIFour;
                        break;
                    case 5:
                        dpiCommand[4] = (byte)AdSetting.DPISnapSwich;
                        dpiCommand[5] = (byte)AdSetting.DPISnapSwich;
                        break;
                }
                DeviceInfo._628HID.SendToDevice64(dpiCommand);
                Thread.Sleep(50);
            }

            // Command 0x0A carries the report-rate value in byte 2.
            byte[] ReportRate = new byte[65];
            ReportRate[1] = 0x0A;
            ReportRate[2] = (byte)AdSetting.ReportRate;
            DeviceInfo._628HID.SendToDevice64(ReportRate);
            Thread.Sleep(50);

            // Both the angle-snapping and lift-height settings are zeroed in the entity and sent
            // with command 0x0E. Byte 2 picks the setting (1 for angle snapping, 0 for height) and
            // byte 3 carries the value.
            AdSetting.AngleSnapping = 0;
            byte[] AngleSnapState = new byte[65];
            AngleSnapState[1] = 0x0e;
            AngleSnapState[2] = 1;
            AngleSnapState[3] = (byte)AdSetting.AngleSnapping;
            DeviceInfo._628HID.SendToDevice64(AngleSnapState);
            Thread.Sleep(50);

            AdSetting.Height = 0;
            byte[] LiftHeightState = new byte[65];
            LiftHeightState[1] = 0x0e;
            LiftHeightState[2] = 0x00;
            LiftHeightState[3] = (byte)AdSetting.Height;
            DeviceInfo._628HID.SendToDevice64(LiftHeightState);
            Thread.Sleep(100);

        }

        /// <summary>
        /// DPI起始狀態
        /// </summary>
        public void ResetDPIStute()
        {
            // The mask sets bits 0–3: 1 + 2 + 4 + 8 = 15 (0x0F). It is sent as command 0x09 with
            // sub-byte 0x05, with no pause afterwards.
            int p1 = 1 << 0;
            int p2 = 1 << 1;
            int p3 = 1 << 2;
            int p4 = 1 << 3;
            byte[] ABBUFF = new byte[65];
            ABBUFF[1] = 0x09;
            ABBUFF[2] = 0x05;
            ABBUFF[3] = Convert.ToByte((p1 + p2 + p3 + p4));
            DeviceInfo._628HID.SendToDevice64(ABBUFF);
        }

        /// <summary>
        /// 將燈光平濾化
        /// </summary>
        /// <param name="LEDentity"></param>
        public void ResetLight(ref LEDentity LEDentity)
        {
            // Restores the light defaults in the entity first, then sends them in a single 0x10
            // command. customerFrame is not reset, so the entity's current value is sent.
            LEDentity.BreatherFrame = 0x1e;
            LEDentity.ColorCycleFrame = 0x1e;
            LEDentity.ColorIndex = 1;
            LEDentity.Mode = LEDentity.LightMode.表現;
            LEDentity.LightBreather = 0xFF;
            LEDentity.CustomizeColorIndex = 511;
            LEDentity.ModeIndex = 0x02;
            byte[] OutBuff = new byte[65];
            OutBuff[1] = 0x10;
            OutBuff[2] = 0x01;
            OutBuff[3] = (byte)LEDentity.ModeIndex;
            OutBuff[4] = (byte)LEDentity.BreatherFrame;
            OutBuff[5] = (byte)LEDentity.ColorCycleFrame;
            OutBuff[6] = (byte)LEDentity.customerFrame;
            OutBuff[7] = (byte)LEDentity.ColorIndex;
            OutBuff[8] = (byte)LEDentity.LightBreather;
            // Casting 511 (0x1FF) to byte keeps only the low 8 bits, so the device receives 0xFF
            // in byte 9.
            OutBuff[9] = (byte)LEDentity.CustomizeColorIndex;

            // Bytes 10–30 are a fixed 21-byte block sent as-is. LEDentity.ColorBuff is not updated
            // to match it.
            OutBuff[10] = 0xFF;
            OutBuff[11] = 0x00;
            OutBuff[12] = 0x00;
            OutBuff[13] = 0xFF;
            OutBuff[14] = 0x80;
            OutBuff[15] = 0x00;
            OutBuff[16] = 0xFF;
            OutBuff[17] = 0xFF;
            OutBuff[18] = 0x00;
            OutBuff[19] = 0x00;
            OutBuff[20] = 0xFF;
            OutBuff[21] = 0x00;
            OutBuff[22] = 0x00;
            OutBuff[23] = 0xFF;
            OutBuff[24] = 0xFF;
            OutBuff[25] = 0x80;
            OutBuff[26] = 0x00;
            OutBuff[27] = 0xFF;
            OutBuff[28] = 0xFF;
            OutBuff[29] = 0xFF;
            OutBuff[30] = 0xFF;

            DeviceInfo._628HID.SendToDevice64(OutBuff);
            Thread.Sleep(50);
        }

        /// <summary>
        /// 給滑鼠改變到LOGO的圖案
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>

        public Image BackImageMouseType(Common.HIDClass.DeviceType Type)
        {
            // Every device type, including ones not listed, returns the same resource image.
            Image imageTemp = null;
            switch (Type)
            {
                case Common.HIDClass.DeviceType.PID_0x1654:
                    imageTemp = MG400.Properties.Resources.BRIVERIA_MU201G;
                    break;
                case Common.HIDClass.DeviceType.PID_0xB728:
                    imageTemp = MG400.Properties.Resources.BRIVERIA_MU201G;
                    break;
                case Common.HIDClass.DeviceType.PID_0xB728_ReceiveMode:
                    imageTemp = MG400.Properties.Resources.BRIVERIA_MU201G;
                    break;
                default:
                    imageTemp = MG400.Properties.Resources.BRIVERIA_MU201G;
                    break;
            }
            return imageTemp;
        }

        /// <summary>
        /// Log內寫HEX
        /// </summary>
        /// <param name="title"></param>
        /// <param name="outbuff"></param>
        public void JoinByte(String title, Byte[] outbuff)
        {
            // Bytes are written as decimal values separated by spaces: {1, 255} with title "TX"
            // prints "TX:1 255". Debug.WriteLine is removed from release builds.
            string text = string.Empty;
            for (int i = 0; i < outbuff.Length; i++)
            {
                text = text + outbuff[i] + " ";
            }
            Debug.WriteLine(title + ":" + text.Trim());
        }


        public DataTable ConvertXMLToDataSet()
        {
            // The table file comes from a folder under the startup path that depends on the device
            // type.
            string tablePath = string.Empty;
                StringReader theReader = null;
            XmlTextReader theXMLReader = null;
            if (DeviceInfo._628HID.MyDeviceType == Common.HIDClass.DeviceType.PID_0x1654)
                tablePath = Application.StartupPath + "\\MG628UA\\DataFile\\GT300LanguageFile\\table.xml";
            else
                tablePath = Application.StartupPath + "\\MG628UC\\DataFile\\GT300LanguageFile\\table.xml";
            try
            {
                DataSet ds = new DataSet();
                // The whole file is read into memory and parsed from a string. Setting XmlResolver
                // to null keeps external resources in the XML from being resolved.
                theReader = new StringReader(File.ReadAllText(tablePath));
                theXMLReader = new XmlTextReader(theReader);
                theXMLReader.XmlResolver = null;
                ds.ReadXml(theXMLReader);
                // Returns the first table of the parsed DataSet. A missing file, invalid XML or a
                // document with no tables ends in the catch, which returns null.
                return ds.Tables[0];
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The XML reader is closed whether parsing succeeded or not.
                if(theXMLReader !=null)
                theXMLReader.Close();
            }

        }







    }
}
