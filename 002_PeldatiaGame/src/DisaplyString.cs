/*
 * Formatting helpers for UI text: unit suffixes for a float property, Roman numerals, signed and
 * rich-text colored numbers, and a duration string with localized unit labels.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public static class DisaplyString
    {
        /// <summary>
        /// Any ValueProperty not listed returns an empty string; e.g. 8 with OfflineLimit gives
        /// "8H".
        /// </summary>
        public static string ToDisaplyString(this float v, EnumDefine.ValueProperty valueProperty)
        {
            string returnValue = String.Empty;
            switch (valueProperty)
            {
                case EnumDefine.ValueProperty.OfflineLimit:
                    returnValue = string.Format("{0}H", v);
                    break;

                case EnumDefine.ValueProperty.MoneyEnhance:
                    returnValue = string.Format("{0}%", v);
                    break;
            }

            return returnValue;
        }

        public static string ConvertToRoman(int number)
        {
            // Outside 1 to 3999 this logs an error and returns null, so callers must check the
            // result.
            if (number < 1 || number > 3999)
            {
                ULogger.Error(0, "number out of range");
                return null;
            }

            string[] unitStrings ={
        "M",
        "CM",
        "D",
        "CD",
        "C",
        "XC",
        "L",
        "XL",
        "X",
        "IX",
        "V",
        "IV",
        "I",
    };

            int[] values ={
        1000,
        900,
        500,
        400,
        100,
        90,
        50,
        40,
        10,
        9,
        5,
        4,
        1,
    };

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Greedy walk over descending values, subtractive pairs included: 1994 takes M, CM, XC
            // and IV, giving MCMXCIV.
            for (int i = 0; i < unitStrings.Length; i++)
            {
                while (number >= values[i])
                {
                    number -= values[i];
                    sb.Append(unitStrings[i]);
                }
            }

            return sb.ToString();
        }

        public static string ToOperatorString(this long value)
        {
            // Zero counts as non-negative and gets a plus sign: 0 gives "+0" and -3 gives "-3".
            if (value >=0) 
            {
                return "+" + value.ToString();
            }

            return value.ToString();
        }

        public static string ToOperatorAbsString(this long value)
        {
            if (value >= 0)
            {
                return value.ToString();
            }

            // Math.Abs throws OverflowException for long.MinValue.
            return Math.Abs(value).ToString();
        }

        public static string ToOperatorColorString(this long value)
        {
            string rtn = ToOperatorString(value);
            // Zero yields an empty string rather than an uncolored "+0"; for other values the sign
            // stays in the text.
            if (value > 0)
            {      
                rtn = "<color=#48FF1E>" + rtn + "</color>";
            }
            else if (value < 0) 
            {
                rtn = "<color=#FF2424>" + rtn + "</color>";
            }
            else 
            {
                rtn = string.Empty;
            }

            return rtn;
        }

        public static string ToOperatorColorAbsString(this long value)
        {
            bool abs = value < 0;
            // After Abs the sign is carried only by the color: -7 becomes "+7" inside the negative
            // color tag.
            value = Math.Abs(value);
            string rtn = ToOperatorString(value);
            if (value==0)
            {
                rtn = string.Empty;
            }else if(abs)
            {
                rtn = "<color=#FF2424>" + rtn + "</color>";
            }
            else
            {
                rtn = "<color=#48FF1E>" + rtn + "</color>";
            }
            return rtn;
        }

        public static string ToFormatCustomTimeString(this long value)
        {
            // The four ids are looked up as localized unit labels and passed to FormatNumCustom in
            // day, hour, minute, second order.
            string day = 80017.ToWords();
            string hour = 6.ToWords();
            string minute = 5.ToWords();
            string second = 4.ToWords();

            return value.FormatNumCustom(day, hour, minute, second);

        }

    }
}
