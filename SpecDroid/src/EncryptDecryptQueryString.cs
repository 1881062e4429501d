/*
 * Converts text to Base64 DES ciphertext and back, using a key string from the caller and a fixed
 * eight-byte IV held in the instance. Encrypt encodes the text as UTF-8, pushes it through an
 * encrypting CryptoStream into a MemoryStream and Base64-encodes the result. Decrypt runs the same
 * steps in reverse order. Each call first overwrites the shared key field with the bytes of the
 * key string it was given.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
 
namespace SpecDroid
{
    public class EncryptDecryptQueryString
    {
        /// <summary>
        /// Set from the UTF-8 bytes of the key string at the start of each call. DES takes an
        /// eight-byte key, so "abcdefgh" fits, but a key of any other byte length makes the Create
        /// call throw, and the method then returns an empty string.
        /// </summary>
        byte[] key = { };
        byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
 
        public string Decrypt(string stringToDecrypt, string sEncryptionKey)
        {
            byte[] inputByteArray = new byte[stringToDecrypt.Length + 1];
            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(sEncryptionKey);
                using DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Input that is not valid Base64 throws FormatException here, which the catch
                // turns into an empty result.
                inputByteArray = Convert.FromBase64String(stringToDecrypt);
                using MemoryStream ms = new MemoryStream();
                using ICryptoTransform decryptor = des.CreateDecryptor(key, IV);
                using CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock must run before ms.ToArray, or the last block is missing from
                // the output. With the wrong key it usually fails with a padding error.
                cs.FlushFinalBlock();
                Encoding encoding = Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }
            catch (System.Exception)
            {
                // What cannot be read or written gives no text, never the error's message.
                return "";
            }
        }

        public string Encrypt(string stringToEncrypt, string SEncryptionKey)
        {
            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(SEncryptionKey);
                using DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
                using MemoryStream ms = new MemoryStream();
                using ICryptoTransform encryptor = des.CreateEncryptor(key, IV);
                using CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // Pads and writes the final block. With the default PKCS7 padding, 5 input bytes
                // become one 8-byte block, 8 bytes become 16, and 16 bytes Base64-encode to 24
                // characters.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (System.Exception)
            {
                // What cannot be read or written gives no text, never the error's message.
                return "";
            }
        }
    }
}
