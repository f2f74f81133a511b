/*
 * Converts between integers and hex text, including fixed-width strings that pack an event code
 * and one or two parameters as bracketed hex fields.
 */
using System;
using System.Globalization;

namespace DataConvert.Generic
{
    static class MyDataConvert
    {
        /// <summary>
        /// 將Int Value轉換成16進制的字串
        /// </summary>
        /// <param name="value">數值</param>
        internal static string IntToHexString(Int32 value)
        {
            string strOut = "";
            // Pads to two digits only below 16: 5 gives 0x05, 255 gives 0xFF and 300 gives 0x12C.
            if (value < 16)
            {
                strOut = "0x0" + string.Format("{0:X}", value);
            }
            else
            {
                strOut = "0x" + string.Format("{0:X}", value);
            }
            return strOut;
        }

        /// <summary>
        /// 將字串的16進位轉換成為整數型態
        /// </summary>
        /// <param name="value">16進位字串</param>
        internal static int HexStringToInt(string value)
        {
            // The 0x prefix is optional and matched in any case, so 0x1A and 1a both give 26. Text
            // that is not hex makes int.Parse throw FormatException.
            if (value.ToUpper().StartsWith("0X"))
            {
                value = value.Substring(2);
            }

            return int.Parse(value, NumberStyles.HexNumber);
        }

        internal static int GetEventType_HexStringToInt(string value)
        {
            int nCountLenth = 2;
            string strHeader = "[0x";
            string strEntityPart = value;
            // With the [0x header, only the two digits after it are parsed, so [0x1A] gives 26. A
            // string without the header is parsed whole.
            if (value.StartsWith(strHeader))
            {
                strEntityPart = value.Substring(strHeader.Length, nCountLenth);
                value = value.Substring(strHeader.Length + nCountLenth);
            }

            return int.Parse(strEntityPart, NumberStyles.HexNumber);
        }

        internal static int GetEventParam_HexStringToInt(string value)
        {
            int nCountLenth = 2;
            string strHeader = "[0x";
            string strEntityPart = value;
            if (value.StartsWith(strHeader))
            {
                strEntityPart = value.Substring(strHeader.Length, nCountLenth);
            }

            return int.Parse(strEntityPart, NumberStyles.HexNumber);
        }

        internal static bool Paser_1Param_EventValue_HexStringToInt(string value, out int EventType, out int Param1)
        {
            // Fixed layout: the event field is characters 0 to 5, characters 6 to 8 are skipped,
            // and the parameter is characters 9 to 14. A shorter string throws
            // ArgumentOutOfRangeException. The result is always true, because failures throw
            // instead.
            string StrEvent = value.Substring(0, 6);
            string StrParam1 = value.Substring(9, 6);

            EventType = GetEventType_HexStringToInt(StrEvent);
            Param1 = GetEventParam_HexStringToInt(StrParam1);
            return true;
        }

        internal static bool Paser_2Param_EventValue_HexStringToInt(string value, out int EventType, out int Param1, out int Param2)
        {
            string StrEvent = value.Substring(0, 6);
            string StrParam1 = value.Substring(9, 6);
            // The second parameter comes after the same three-character gap, at 18 to 23, so the
            // input needs at least 24 characters.
            string StrParam2 = value.Substring(18, 6);

            EventType = GetEventType_HexStringToInt(StrEvent);
            Param1 = GetEventParam_HexStringToInt(StrParam1);
            Param2 = GetEventParam_HexStringToInt(StrParam2);
            return true;
        }
    }
}
