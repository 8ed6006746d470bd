/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the digest as lowercase hexadecimal.
 */
using System.Text;

using System.Security.Cryptography;

using UnityEngine;


public static class MD5
{
    // 해시
    public static string Get(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);



        // hash bytes

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        byte[] hashBytes = md5.ComputeHash(bytes);



        // Convert the hashed bytes to a string (base 16)

        string hashString = "";



        for (int i = 0; i < hashBytes.Length; i++)

        {

            // Each byte becomes two hex digits, with a single digit left-padded (0x0a gives "0a"),
            // so the 16-byte digest always yields 32 characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');

        }



        // The string is already 32 characters, so this padding changes nothing.
        return hashString.PadLeft(32, '0');

    }

    public static string UserCryptoStr
    {
        get
        {
            StringBuilder tempPw = new StringBuilder();
            return GetHashData(tempPw.ToString());
        }
    }

    /// <summary>
    /// Delegates to Get.
    /// </summary>
    public static string GetHashData(string pw)
    {
        return MD5.Get(pw);
    }
}
