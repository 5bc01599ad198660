/*
 * Symmetric string cipher. Encrypt hashes the key with clsMd5 into four 32-bit words and zero-pads
 * the UTF-8 bytes to a multiple of 8. It mixes each 8-byte block, as two little-endian uints,
 * through eight rounds in code and emits lowercase hex. Decrypt parses the hex, runs decode's
 * inverse rounds with the same key, turns the bytes back into text and strips the NUL padding. Any
 * exception makes either method return an empty string.
 */
using System.Text;
using System;

public sealed class TEA : iTEA
{
    public TEA() { }

    public string Encrypt
    (string Data, string Key)
    {

            try
            {
                // Setup Key
                clsMd5 MD5 = new clsMd5();
                // Both methods derive the key the same way, so the same Key string must be passed
                // to Decrypt.
                uint[] K = FormatKey(MD5.Encrypt(Key));

                // Add padding if needed
                byte[] StringBytes = System.Text.Encoding.UTF8.GetBytes(Data);
                // Pads with zero bytes, so 13 bytes become 16; these trailing zeros are the NULs
                // Decrypt later removes.
                if (StringBytes.Length % 8 != 0)
                {
                    int paddedLength = StringBytes.Length;
                    while (paddedLength % 8 != 0)
                    {
                        paddedLength++;
                    }
                    StringBytes = (byte[])ArrayHelper.ReDimPreserve(StringBytes, paddedLength);
                }

                // Build output string
                string Output = "";
                uint[] v = new uint[2];
                for (int ctr = 0; ctr < StringBytes.Length; ctr += 8)
                {
                    v[0] = ConvertBytesToUInt(StringBytes[ctr], StringBytes[ctr + 1], StringBytes[ctr + 2], StringBytes[ctr + 3]);
                    v[1] = ConvertBytesToUInt(StringBytes[ctr + 4], StringBytes[ctr + 5], StringBytes[ctr + 6], StringBytes[ctr + 7]);
                    code(v, K);
                    // Each block adds 16 hex characters, so 16 input bytes give 32 output
                    // characters.
                    Output += ConvertUIntToHexString(v[0]);
                    Output += ConvertUIntToHexString(v[1]);
                }

                return Output;
            }
            catch (Exception)
            {
                return string.Empty;
            }
    }

    public string Decrypt
    (string Data, string Key)
    {

            try
            {
                // Setup Key
                clsMd5 MD5 = new clsMd5();
                uint[] K = FormatKey(MD5.Encrypt(Key));

                // Add padding if needed
                int dataBytesLen = 0;
                // Data must be the hex text Encrypt produced; the result is padded as above in
                // case it is not a whole number of blocks.
                byte[] StringBytes = HexEncoding.GetBytes(Data, out dataBytesLen);
                if (StringBytes.Length % 8 != 0)
                {
                    int paddedLength = StringBytes.Length;
                    while (paddedLength % 8 != 0)
                    {
                        paddedLength++;
                    }
                    StringBytes = (byte[])ArrayHelper.ReDimPreserve(StringBytes, paddedLength);
                }

                // Build Outputstring
                string Output = "";
                uint[] v = new uint[2];
                for (int ctr = 0; ctr < StringBytes.Length; ctr += 8)
                {
                    v[0] = ConvertBytesToUInt(StringBytes[ctr], StringBytes[ctr + 1], StringBytes[ctr + 2], StringBytes[ctr + 3]);
                    v[1] = ConvertBytesToUInt(StringBytes[ctr + 4], StringBytes[ctr + 5], StringBytes[ctr + 6], StringBytes[ctr + 7]);
                    decode(v, K);
                    Output += ConvertUIntToString(v[0]);
                    Output += ConvertUIntToString(v[1]);
                }

                // Each char from ConvertUIntToString is 0 to 255, so encoding 28591 (ISO-8859-1)
                // maps it back to one byte, and UTF-8 decoding then rebuilds multi-byte
                // characters.
                return Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(Output)).Replace("\0", "");
            }
            catch (Exception)
            {
                return string.Empty;
            }
    }

    private void code(uint[] v, uint[] k)
    {
        // Each loop pass updates y and then z using the running sum and two key words, chosen by
        // sum's low two bits and by bits 11 and 12.
        uint y = v[0], z = v[1], sum = 0, delta = 0x9E3779B9, n = 8;

        // sum grows by delta with uint wraparound. Because delta is odd, no earlier multiple
        // equals delta*8, so the loop runs exactly eight times.
        while (sum != (delta * n))
        {
            y += ((z << 4 ^ z >> 5) + z) ^ (sum + k[sum & 3]);
            sum += delta;
            z += ((y << 4 ^ y >> 5) + y) ^ (sum + k[(sum >> 11) & 3]);
        }

        v[0] = y;
        v[1] = z;
    }

    private void decode(uint[] v, uint[] k)
    {
        uint y = v[0], z = v[1], sum = 0, delta = 0x9E3779B9, n = 8;

        // Starts from the sum Encrypt ends with and undoes the steps in reverse order, subtracting
        // z's update before y's.
        sum = delta * n;

        // The sum reaches zero only after the eighth subtraction, since no smaller multiple of an
        // odd delta wraps to zero.
        while (sum > 0)
        {
            z -= ((y << 4 ^ y >> 5) + y) ^ (sum + k[(sum >> 11) & 3]);
            sum -= delta;
            y -= ((z << 4 ^ z >> 5) + z) ^ (sum + k[sum & 3]);
        }

        v[0] = y;
        v[1] = z;
    }

    private string ConvertUIntToString
    (uint Input)
    {


            StringBuilder sb = new StringBuilder();
            // Emits the least significant byte first, the inverse of ConvertBytesToUInt.
            sb.Append((char)((Input) & 0xFF));
            sb.Append((char)((Input >> 8) & 0xFF));
            sb.Append((char)((Input >> 16) & 0xFF));
            sb.Append((char)((Input >> 24) & 0xFF));
            return sb.ToString();
    }

    private string ConvertUIntToHexString
    (uint Input)
    {



            StringBuilder sb = new StringBuilder();

            // LSB must get processed first so it needs added to the string first
            sb.Append(ConvertByteToHex((byte)((Input) & 0xFF)));
            sb.Append(ConvertByteToHex((byte)((Input >> 8) & 0xFF)));
            sb.Append(ConvertByteToHex((byte)((Input >> 16) & 0xFF)));
            sb.Append(ConvertByteToHex((byte)((Input >> 24) & 0xFF)));
            return sb.ToString();

    }

    private string ConvertByteToHex
    (byte bByte)
    {


            string sREt = string.Empty;
            int i = bByte;
            // Gives two lowercase hex digits, so byte 10 becomes "0a".
            sREt += string.Format("{0:x2}", Convert.ToUInt32(i.ToString()));
            return sREt;

    }

    private uint ConvertStringToUInt_OLD
    (string Input)
    {
        // Packs the first four characters little-endian, with the first character lowest.
        uint uintReturn = (uint)Input[0];
        uintReturn += ((uint)Input[1] << 8);
        uintReturn += ((uint)Input[2] << 16);
        uintReturn += ((uint)Input[3] << 24);
        return uintReturn;
    }

    private uint ConvertHexStringToUInt
    (string Input)
    {

            int bytesLen = 0;
            byte[] bytes = HexEncoding.GetBytes(Input, out bytesLen);

            // Uses the first four bytes HexEncoding returns, little-endian.
            uint uintReturn = (uint)bytes[0];
            uintReturn += ((uint)bytes[1] << 8);
            uintReturn += ((uint)bytes[2] << 16);
            uintReturn += ((uint)bytes[3] << 24);
            return uintReturn;
    }

    private uint ConvertBytesToUInt
    (byte a, byte b, byte c, byte d)
    {

            uint ret;
            // Bytes 01 02 03 04 become 0x04030201; the char casts leave the values unchanged.
            ret = (char)a;
            ret += (uint)((char)b) << 8;
            ret += (uint)((char)c) << 16;
            ret += (uint)((char)d) << 24;
            return ret;
    }

    private uint[] FormatKey
    (string Key)
    {
        // The key must be exactly 128bits (32 hex chars), pad with spaces

        if (Key.Length == 0)
        {
            throw new ArgumentException("Key must be between 1 and 16 characters in length");
        }

        // Strip the '-' separators of the hash string
        Key = Key.Replace("-", "");

        // BitConverter's 16-byte MD5 text is 47 characters with hyphens and 32 without, so padding
        // and cutting to 32 leave it as is.
        Key = Key.PadRight(32, ' ').Substring(0, 32);

        // Convert string to uint array of 4 values
        uint[] result = new uint[4];
        int resultCtr = 0;
        for (int i = 0; i < Key.Length; i += 8)
        {
            // Four 8-hex-digit slices give the four key words.
            result[resultCtr++] = ConvertHexStringToUInt(Key.Substring(i, 8));
        }
     

        return result;
    }
}
