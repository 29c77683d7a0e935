/*
 * Serializes objects with BinaryFormatter through a DES CryptoStream built from the key and IV
 * given at construction, writing either to a file or to a byte array, and reverses the process.
 * Every method catches exceptions and reports failure as false, null or default(T) instead of
 * throwing. When decryption fails for any reason other than a missing file, the file is copied to
 * a name with a random suffix and then deleted, so the next load finds no file and returns
 * default.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace Galrotra
{
    public class Cryptor
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        private DESCryptoServiceProvider des;
        private BinaryFormatter formatter;

        private System.Random random = new System.Random();

        /// <summary>
        /// Key and IV are kept as given; DES needs 8-byte values, otherwise creating the transform
        /// throws and the calling method reports failure.
        /// </summary>
        public Cryptor(byte[] key, byte[] iv)
        {
            this.key = key;
            this.iv = iv;
            des = new DESCryptoServiceProvider();
            formatter = new BinaryFormatter();
        }

        public bool EncryptToFile<T>(string path, T t)
        {
            try
            {
                // FileMode.Create truncates an existing file. Disposing the CryptoStream writes
                // the final padded block after true has been chosen; an exception thrown then
                // still reaches the catch and returns false.
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using (CryptoStream cs = new CryptoStream(file, des.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        formatter.Serialize(cs, t); 
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public T DecryptFromFile<T>(string path)
        {
            try
            {
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (CryptoStream cs = new CryptoStream(file, des.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                    {
                        return (T) formatter.Deserialize(cs);
                    }
                }
            } catch (FileNotFoundException)
            {
                // A missing file returns default (null for reference types) and leaves the disk
                // untouched.
                return default(T);
            } catch (Exception)
            {
                try
                {
                    // For example "save.dat" becomes "save.dat.bak.k3x"; errors in the copy or
                    // delete are swallowed.
                    File.Copy(path, path + ".bak." + RandomString(3));
                    File.Delete(path);
                } catch (Exception) { }
                return default(T);
            }
        }

        public byte[] EncryptToArray<T>(T t)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        formatter.Serialize(cs, t);
                        // The padded last block is written only on FlushFinalBlock; ToArray before
                        // it would return the data without that block.
                        cs.FlushFinalBlock();
                        return ms.ToArray();
                    }
                }
            } catch (Exception)
            {
                return null;
            }
        }

        public T DecryptFromArray<T>(byte[] array)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(array))
                {
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                    {
                        return (T) formatter.Deserialize(cs);
                    }
                }
            } catch (Exception)
            {
                // A null array makes the MemoryStream constructor throw, which also lands here and
                // returns default.
                return default(T);
            }
        }

        private string RandomString(int length)
        {
            // Picks length characters by random index from the string, using the instance's shared
            // Random.
            return new string(Enumerable.Repeat("abcdefghigklmnopqrstuvwxyz1234567890", length).Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
