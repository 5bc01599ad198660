/*
 * Hashes a string's bytes under Encoding.Default with MD5 and returns BitConverter's uppercase hex
 * pairs joined by hyphens, 47 characters for the 16-byte digest.
 */
using System.Text;
using System;

public sealed class clsMd5 
{
	public clsMd5() { }

    public string Encrypt(string originalData)
    {
        byte[] originaByte, hashByte;
        System.Security.Cryptography.MD5 cryptMd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        originaByte = System.Text.Encoding.Default.GetBytes(originalData);
        hashByte = cryptMd5.ComputeHash(originaByte);
        return BitConverter.ToString(hashByte);
    }
}
