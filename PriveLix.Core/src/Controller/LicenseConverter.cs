/*
 * Turns license bytes into a text key and back: the bytes are read as one little-endian number and
 * written five bits per digit as '0'-'9' and 'a'-'v', most significant first, behind a type
 * letter. ConvertFromKey undoes the digit step, GetKeyType and GetKeyBody split off the type
 * letter, and ParsePlainDate reads a date from a plain key.
 */
using System;

namespace Controller
{
    public class LicenseConverter
    {
        public enum KeyType
        {
            Plain,
            Coded
        }

        const int xxx = 10;
        
        private static char ValToDigit(byte b)
        {
            if (b <= 9)
                return (char)('0' + b);
            else
                return (char)(b - xxx + 'a');
        }

        /// <summary>
        /// Anything that is not '0'-'9' is treated as a letter, so upper case wraps, e.g. 'A' gives
        /// byte 234; KeyToLicense lowercases first.
        /// </summary>
        private static byte CharToVal(char c)
        {
            if (c >= '0' && c <= '9')
                return (byte)(c - '0');
            else
                return (byte)(c - 'a' + xxx);
        }

        // Return part on constructed number16, like this: number[from:to]
        private static uint Bits16(uint number16, int from, int to)
        {
           // Keeps from - to bits starting at bit to: Bits16(182, 7, 2) shifts 10110110 to 101101
           // and masks with 31, giving 01101 = 13.
           return (number16 >> to) &
               ((uint) Math.Pow(2, from - to) - 1);  
        }

        // Convert long number into new base. Each several positions will be converted to new char
        private static string ConvertToNumber(byte[] longNumber, byte base2)
        {
            string s = string.Empty;
            for (int i = 0; i < longNumber.Length * 8; i += base2)
            {
                uint from2 = longNumber[i / 8];
                // A group crosses into the next byte when it starts past bit 8 - base2 (bits 4-7
                // for base 5), so that byte is added above; the last byte has no follower and its
                // top group is zero-padded. Example {0xFF, 0x01}: groups 31, 15, 0, 0 are
                // prepended to give "00fv".
                if ((i % 8) > (8 - base2) && i / 8 < longNumber.Length - 1) 
                    from2 += ((uint)longNumber[i / 8 + 1]) << 8;
                byte v2 = (byte) Bits16(from2, i % 8 + base2, i % 8);
                s = ValToDigit(v2) + s;
            }
            return s;
        }

        public static string LicenseToKey(byte[] license)
        {
            return AddKeyTypeSymbol(KeyType.Coded) + ConvertToNumber(license, 5);
        }

        private static char AddKeyTypeSymbol(KeyType keyType)
        {
            switch (keyType)
            {
            case KeyType.Coded:
                return 'c';
            case KeyType.Plain:
                return 'p';
            }
            return 'c';
        }
        
        // Convert from new base to normal. This is reverse procedure to ConvertToNumber.
        private static byte[] ConvertFromKey(string key, byte base2)
        {
            // n digits give floor(5n/8) bytes: "00fv" gives 2, an empty key an empty array, and
            // one character a zero-length array whose first write throws IndexOutOfRangeException.
            uint fromArrayLen = (uint) Math.Floor((double) base2 / 8 * key.Length);
            byte[] fromArray = new byte[fromArrayLen];
            for (int i = 0; i < fromArray.Length; i++)
                fromArray[i] = 0;

            int t = 0;
            int i2 = key.Length - 1;
            byte next = 0;
            while (i2 >= 0)
            {
                byte v2 = CharToVal(key[i2--]);
                // Digits are taken from the right; each adds its value at its bit offset plus the
                // previous carry. For "00fv": v sets byte 0 to 31, f gives 31 + 480 = 511, so byte
                // 0 becomes 255 and carry 1 becomes byte 1, yielding {0xFF, 0x01}.
                int v22 = ((int) fromArray[t / 8]) + (v2 << (t % 8)) + next;
                next = (byte) (v22 / 256);
                fromArray[t / 8] = (byte) (v22 % 256);
                t += base2;
            }
            return fromArray;
        }

        public static KeyType GetKeyType(string key)
        {
            // Only a leading 'p' means plain; any other first character counts as coded, and an
            // empty key throws.
            if (key[0] == 'p')
                return KeyType.Plain;
            return KeyType.Coded;
        }

        public static string GetKeyBody(string keyWithType)
        {
            return keyWithType.Substring(1); 
        }

        public static byte[] KeyToLicense(string key)
        {
            // Only newline, carriage return and space are trimmed; the type letter is not removed
            // here, GetKeyBody does that.
            string keyTrimed = key.Trim(new char[] { '\n', '\r', ' ' });
            return ConvertFromKey(keyTrimed.ToLower(), 5);
        }

        static int dayIndex = 4, monthIndex = 18, yearIndex = 10; 
        public static DateTime ParsePlainDate(string plainKey)
        {
            try
            {
                // Each character is shifted down by xxx, so ':' becomes '0'; short input,
                // non-digit text or an impossible date throws and yields DateTime.MinValue.
                string dts = "";
                for (int i = 0; i < plainKey.Length; i++)
                    dts += (char)(plainKey[i] - xxx);
                
                int day = int.Parse(dts.Substring(dayIndex, 2));
                int month = int.Parse(dts.Substring(monthIndex, 2));
                int year = int.Parse(dts.Substring(yearIndex, 4));
                
                return new DateTime(year, month, day);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }
    } 
}
