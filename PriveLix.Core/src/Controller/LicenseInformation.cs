/*
 * Holds the fields of a license and packs them into bytes: one type byte, CustomerId as 8
 * little-endian bytes, the Version byte, PurchaiseDate as 8 little-endian tick bytes, then User
 * and Organization, each a length byte followed by two bytes per character, low byte first.
 * ByteArrayToInfo reads the same fields in the same order, so the two methods must change
 * together.
 */
using System;
 
namespace Controller
{
    public struct LicenseInformation
    {
        public enum LicType
        {
            Evalution = 1,
            Real = 2
        };
        
        // May not be equal to string.Length
        public const byte UserMaxLength = 50;
        public const byte OrganizationMaxLength = 50;

        public LicType LicenseType;
        public long CustomerId;
        public byte Version;
        public DateTime PurchaiseDate;
        public string User;
        public string Organization;

        public static byte [] InfoToByteArray(LicenseInformation info)
        {
            // Fill array with 16-bit symbols of string
 
            string user = info.User;
            // User and Organization must be non-null; a default instance throws
            // NullReferenceException here.
            if (user.Length > LicenseInformation.UserMaxLength) 
                user = info.User.Substring(0, LicenseInformation.UserMaxLength);
            string organization = info.Organization;
            if (organization.Length > LicenseInformation.OrganizationMaxLength) 
                organization = organization.Substring(0, LicenseInformation.OrganizationMaxLength);
            
            // 20 fixed bytes plus two per kept character: a 3-character user and an empty
            // organization give 20 + 6 = 26, that is 1 + 8 + 1 + 8 field bytes, then 1 + 6 and 1
            // for the strings.
            int arraySize = 
                1  // type
                + 2 * (user.Length + organization.Length) // Strings
                + 2 + 16 // String lengths, CustomerId, PurchaiseDate
                + 1; // Version
                
            byte[] result = new byte[arraySize]; 
            int index = 0;            
            
            // Only Evalution is written as 0; Real and any other value, including LicType's
            // default 0, become 1 and read back as Real.
            WriteByte(result, ref index, (info.LicenseType == LicType.Evalution) ? 
            ((byte)0) : ((byte)1));
            WriteLong(result, ref index, info.CustomerId); // 8 bytes
            WriteByte(result, ref index, info.Version);
            WriteDateTime(result, ref index, info.PurchaiseDate); // 8 bytes
            
            WriteString(result, ref index, user);
            WriteString(result, ref index, organization);
            
            return result;
        }

        public static LicenseInformation ByteArrayToInfo(byte[] data)
        {
            try
            {            
            LicenseInformation result = new LicenseInformation();
            int index = 0;
            
            byte type = ReadByte(data, ref index);
            result.LicenseType = (type == 0) ? LicType.Evalution : LicType.Real;

            result.CustomerId = ReadLong(data, ref index);
            result.Version = ReadByte(data, ref index);
            result.PurchaiseDate = ReadDateTime(data, ref index);
            
            result.User = ReadString(data, ref index);
            result.Organization = ReadString(data, ref index);
            
            return result;
            }
            catch (System.IndexOutOfRangeException)
            {
                // Data shorter than the fields or string lengths it declares ends here, giving a
                // default instance with null strings and LicenseType 0; trailing bytes are
                // ignored, and ticks outside DateTime's range throw ArgumentOutOfRangeException,
                // which is not caught.
                return new LicenseInformation();
            }
        }

        private static string ReadString(byte[] array, ref int pos)
        {
            // The length byte allows at most 255 characters, enough for the 50-character limits.
            byte length = (ReadByte(array, ref pos));
            string result = "";
            
            for (int i = 0; i < length; i++)
                result += ReadChar(array, ref pos);
            
            return result;
        }

        private static char ReadChar(byte[] array, ref int pos)
        {
            int result = 0;
            result += ReadByte(array, ref pos);
            result += 256 * ReadByte(array, ref pos);
            return (char) result;
        }
        
        private static byte ReadByte(byte[] array, ref int pos)
        {
            return array[pos++];
        }
         
        private static DateTime ReadDateTime(byte[] array, ref int pos)
        {
            long ticks = ReadLong(array, ref pos);
            DateTime result = new DateTime(ticks);
            return result;
        }

        private static long ReadLong(byte[] array, ref int pos)
        {
            long result = 0;
            for (int i = 0; i < 8; i++)
            {
                // div is 256^i, so bytes are weighted little-endian; in the default unchecked
                // context the product for byte 7 wraps, which restores the sign of negative
                // values.
                long div = 1;
                for (int j = 0; j < i; j++) div *= 256;
                result += div * ReadByte(array, ref pos);
            }
            return result; 
        }

        private static void WriteChar(byte[] array, ref int ptr, char c)
        {
            array[ptr++] = (byte) (c % 256);
            array[ptr++] = (byte) (c / 256);
        }

        private static void WriteByte(byte[] array, ref int ptr, byte b)
        {
            array[ptr++] = b;
        }

        private static void WriteLong(byte[] array, ref int ptr, long v)
        {
            for (int i = 0; i < 8; i++)
            {
                // For negative v the shifted value is negative and % 256 gives a negative
                // remainder, but the byte cast keeps the low 8 bits, so -1 writes eight 0xFF bytes
                // that ReadLong turns back into -1.
                byte b = (byte) ((v >> (8 * i)) % 256);
                array[ptr++] = b;
            }
        }

        private static void WriteString(byte[] array, ref int ptr, string s)
        {
            WriteByte(array, ref ptr, (byte)s.Length);
            foreach (char c in s) WriteChar(array, ref ptr, c);
        }

        private static void WriteDateTime(byte[] array, ref int ptr, DateTime t)
        {
            long ticks = t.Ticks;
            WriteLong(array, ref ptr, ticks);
        }
   }
}
