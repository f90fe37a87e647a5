/*
 * Turns a SecureString into text and back with AES, using a key derived from the machine's
 * processor details. Seeder queries those details once and caches them, Generator turns them into
 * a 32-byte key and supplies the vector, and Converter maps cipher bytes to characters one to one.
 * Decrypt rebuilds the key the same way, so it recovers text encrypted under the same seed sum.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace DataManagement.Security
{
    public class DataSafe : ISecureData
    {
        /// <summary>
        /// Null or empty input yields an empty string. The plain text sits in an unmanaged BSTR
        /// only for the write and is zeroed in the finally block; StreamWriter encodes it as UTF-8.
        /// </summary>
        public string Encrypt(SecureString text)
        {
            if (text == null || text.Length == 0) return string.Empty;

            using (Aes encipher = Aes.Create())
            {
                encipher.Key = DataSafe.Generator.GetKey();
                encipher.IV = DataSafe.Generator.GetInitializationVector();

                ICryptoTransform encryptor = encipher.CreateEncryptor(encipher.Key, encipher.IV);

                MemoryStream memoryStream = new MemoryStream();
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                {
                    IntPtr pointer = Marshal.SecureStringToBSTR(text);
                    try
                    {
                        streamWriter.Write(Marshal.PtrToStringUni(pointer));
                    }
                    finally
                    {
                        Marshal.ZeroFreeBSTR(pointer);
                    }
                }

                // Read after the using block, because disposing the writer and CryptoStream
                // flushes the final padded block into memoryStream.
                return DataSafe.Converter.BytesToText(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Empty input gives an empty SecureString. Text not produced by Encrypt can throw from
        /// TextToBytes or from the decryptor.
        /// </summary>
        public SecureString Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return new SecureString();

            byte[] encryptedArray = DataSafe.Converter.TextToBytes(text);
            using (Aes encipher = Aes.Create())
            {
                encipher.Key = DataSafe.Generator.GetKey();
                encipher.IV = DataSafe.Generator.GetInitializationVector();

                ICryptoTransform decryptor = encipher.CreateDecryptor(encipher.Key, encipher.IV);

                MemoryStream memoryStream = new MemoryStream(encryptedArray);
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                using (StreamReader streamReader = new StreamReader(cryptoStream))
                {
                    SecureString result = new SecureString();
                    // The plain text passes through an ordinary string before being copied into
                    // the SecureString.
                    string normalString = streamReader.ReadToEnd();

                    foreach (char letter in normalString)
                    {
                        result.AppendChar(letter);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Each byte maps to the char with the same code, 0 to 255, and back, so the string length
        /// equals the byte count.
        /// </summary>
        private static class Converter
        {
            internal static string BytesToText(byte[] array)
            {
                StringBuilder builder = new StringBuilder();

                foreach (var element in array)
                {
                    builder.Append(System.Convert.ToChar(element));
                }

                return builder.ToString();
            }

            internal static byte[] TextToBytes(string text)
            {
                byte[] result = new byte[text.Length];
                int index = 0;

                foreach (var element in text.ToCharArray())
                {
                    // Convert.ToByte throws OverflowException for a char above 255.
                    result[index] = System.Convert.ToByte(element);
                    index++;
                }

                return result;
            }
        }

        private static class Generator
        {
            private const int KeySize = 32;

            /// <summary>
            /// Sums the seed bytes into an int that seeds System.Random, so the same seed always
            /// gives the same key; a seed text AB gives 65 + 66 = 131. Random.Next(255) yields 0 to
            /// 254 per byte.
            /// </summary>
            internal static byte[] GetKey()
            {
                byte[] textArray = DataSafe.Converter.TextToBytes(DataSafe.Seeder.Result);
                int keySeed = 0;
                foreach (var digit in textArray)
                {
                    keySeed += digit;
                }

                System.Random random = new System.Random(keySeed);
                byte[] key = new byte[DataSafe.Generator.KeySize];
                for (int index = 0; index < DataSafe.Generator.KeySize; index++)
                {
                    key[index] = (byte)random.Next(255);
                }

                return key;
            }

            /// <summary>
            /// Returns the same vector on every call, which Encrypt and Decrypt both depend on.
            /// </summary>
            internal static byte[] GetInitializationVector()
            {
                return new byte[] { 4, 5, 6, 7, 4, 5, 6, 7, 4, 5, 6, 7, 4, 5, 6, 7 };
            }
        }

        private static class Seeder
        {
            private const string Query = "SELECT * FROM Win32_Processor";
            private const string NameParameter = "Name";
            private const string FamilyParameter = "Family";
            private const string ArchitectureParameter = "Architecture";
            private const string NumberOfCoresParameter = "NumberOfCores";
            /// <summary>
            /// Seed text built on first use and kept for the life of the process.
            /// </summary>
            private static string result = null;

            internal static string Result
            {
                get
                {
                    if (DataSafe.Seeder.result == null)
                    {
                        DataSafe.Seeder.result = DataSafe.Seeder.Build();
                    }

                    return DataSafe.Seeder.result;
                }
            }

            /// <summary>
            /// Appends name, family, architecture and core count of every processor WMI reports,
            /// without separators, in enumeration order.
            /// </summary>
            private static string Build()
            {
                StringBuilder builder = new StringBuilder();

                using (System.Management.ManagementObjectSearcher searcher =
                                new System.Management.ManagementObjectSearcher(DataSafe.Seeder.Query))
                {
                    foreach (System.Management.ManagementObject item in searcher.Get())
                    {
                        builder.Append(item[DataSafe.Seeder.NameParameter].ToString());
                        builder.Append(item[DataSafe.Seeder.FamilyParameter].ToString());
                        builder.Append(item[DataSafe.Seeder.ArchitectureParameter].ToString());
                        builder.Append(item[DataSafe.Seeder.NumberOfCoresParameter].ToString());
                    }
                }

                return builder.ToString();
            }
        }
    }
}
