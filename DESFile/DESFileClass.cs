/*
 * Encrypts and decrypts whole files with password-based Rijndael using a 256-bit key, and checks
 * integrity with SHA-256. EncryptFile writes a random 16-byte IV and a random 16-byte salt in
 * clear. After them comes one encrypted stream holding the 8-byte plaintext length, the 8-byte
 * FileHeaderFlag marker, the data and its 32-byte hash. DecryptFile reads the same layout in the
 * same order: it rejects a wrong marker before copying any data, then checks the recomputed hash
 * and the byte count. Both methods build the key through GetCryptoAlgorithm from the password and
 * the per-file salt.
 */
using ALARM_CLOCK_WPF;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.CompilerServices;

    namespace DESFile
    {

        /// <summary>
        /// Thrown by DecryptFile for format and integrity failures, with a message taken from
        /// StringTable.
        /// </summary>
        public class CryptoHelpException : ApplicationException
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CryptoHelpException(string msg)
                : base(msg)
            {
            }
        }

        public class DESFileClass
        {
            /// <summary>
            /// Encrypted right after the length; after decryption it must match exactly, which lets
            /// DecryptFile detect a wrong password or a foreign file before writing any data.
            /// </summary>
            private const UInt64 FileHeaderFlag = 18158797384510146255UL;
            private const int KeyStretchLength = 0x20000;
            /// <summary>
            /// One shared generator supplies every IV and salt.
            /// </summary>
            private static RandomNumberGenerator gRnd = new RNGCryptoServiceProvider();



            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool BytesAreEqual(byte[] a, byte[] b)
            {
                // Arrays of different lengths are never equal; otherwise the loop returns false at
                // the first differing byte. Null arguments throw.
                if (a.Length == b.Length)
                {
                    int i = 0;
                    while (i < a.Length)
                    {
                        if (a[i] != b[i])
                        {
                            return false;
                        }
                        i++;
                    }
                    return true;
                }
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static SymmetricAlgorithm GetCryptoAlgorithm(string password, byte[] salt)
            {
                // Derives the key from the password and salt with 1000 iterations. Because the
                // salt is random for each file, encrypting the same file twice with one password
                // gives different keys and ciphertexts.
                PasswordDeriveBytes keyBytes = new PasswordDeriveBytes(password, salt, StringTable.Get(0), 1000);
                SymmetricAlgorithm algorithm = System.Security.Cryptography.Rijndael.Create();
                algorithm.KeySize = 256;
                algorithm.Key = keyBytes.GetBytes(algorithm.KeySize / 8);
                // PKCS7 adds 1 to 16 bytes, so the encrypted section is 8 + 8 + N + 32 bytes
                // rounded up to a multiple of 16; for N = 100, 148 becomes 160 and the whole file
                // is 32 + 160 = 192 bytes.
                algorithm.Padding = PaddingMode.PKCS7;
                return algorithm;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static byte[] GetRandomByteArray(int length)
            {
                byte[] bytes = new byte[length];
                gRnd.GetBytes(bytes);
                return bytes;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void EncryptFile(string inFile, string outFile, string password)
            {
                using (FileStream input = File.OpenRead(inFile))
                {
                    using (FileStream output = File.Create(outFile))
                    {
                        long length = input.Length;
                        checked
                        {
                            // The checked cast throws OverflowException for inputs larger than
                            // int.MaxValue bytes, leaving only an empty output file.
                            int checkedLength = (int)length;
                            byte[] buffer = new byte[0x20000];
                            int bytesRead = -1;
                            int dataRead = 0;
                            // The IV and salt are written unencrypted at the start because
                            // DecryptFile needs both before it can build its decryptor.
                            byte[] iv = GetRandomByteArray(16);
                            byte[] salt = GetRandomByteArray(16);
                            SymmetricAlgorithm algorithm = GetCryptoAlgorithm(password, salt);
                            algorithm.IV = iv;
                            output.Write(iv, 0, iv.Length);
                            output.Write(salt, 0, salt.Length);
                            HashAlgorithm hashAlgorithm = SHA256.Create();
                            using (CryptoStream encryptStream = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                // A second CryptoStream over Stream.Null feeds the same plaintext
                                // to SHA-256 without storing it, so the hash covers only the data
                                // and not the length or the marker.
                                using (CryptoStream hashStream = new CryptoStream(Stream.Null, hashAlgorithm, CryptoStreamMode.Write))
                                {
                                    BinaryWriter writer = new BinaryWriter(encryptStream);
                                    // BinaryWriter writes little-endian 8-byte values; the length
                                    // is the plaintext size, which DecryptFile uses to know where
                                    // the data ends.
                                    writer.Write(length);
                                    writer.Write(FileHeaderFlag);
                                    // Reads 0x20000-byte (128 KB) blocks until Read returns 0, and
                                    // sends each block to both streams.
                                    while ((bytesRead = input.Read(buffer, 0, buffer.Length)) != 0)
                                    {
                                        encryptStream.Write(buffer, 0, bytesRead);
                                        hashStream.Write(buffer, 0, bytesRead);
                                        dataRead += bytesRead;
                                    }
                                    hashStream.Flush();
                                    // Closing finalizes the hash. hashAlgorithm.Hash is not available
                                    // before this.
                                    hashStream.Close();
                                    byte[] hash = hashAlgorithm.Hash;
                                    // The hash is written inside the encrypted stream, so it is
                                    // itself encrypted and sits right after the data.
                                    encryptStream.Write(hash, 0, hash.Length);
                                    encryptStream.Flush();
                                    // Closing writes the final padded block and also closes the
                                    // underlying output FileStream.
                                    encryptStream.Close();
                                }
                            }
                        }
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void DecryptFile(string inFile, string outFile, string password)
            {
                using (FileStream input = File.OpenRead(inFile))
                {
                    using (FileStream output = File.Create(outFile))
                    {
                        checked
                        {
                            int checkedLength = (int)input.Length;
                            byte[] buffer = new byte[0x20000];
                            int bytesRead = -1;
                            int totalRead = 0;
                            int dataRead = 0;
                            byte[] iv = new byte[16];
                            // The IV and salt must sit exactly where EncryptFile put them, at
                            // bytes 0–15 and 16–31, which is why totalRead starts at 32.
                            input.Read(iv, 0, 16);
                            byte[] salt = new byte[16];
                            input.Read(salt, 0, 16);
                            SymmetricAlgorithm algorithm = GetCryptoAlgorithm(password, salt);
                            algorithm.IV = iv;
                            totalRead = 32;
                            long storedLength = -1;
                            HashAlgorithm hashAlgorithm = SHA256.Create();
                            using (CryptoStream decryptStream = new CryptoStream(input, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
                            {
                                using (CryptoStream hashStream = new CryptoStream(Stream.Null, hashAlgorithm, CryptoStreamMode.Write))
                                {
                                    BinaryReader reader = new BinaryReader(decryptStream);
                                    // The stored length drives the copy below, so reading stops
                                    // exactly at the end of the data and leaves the trailing hash
                                    // for the comparison.
                                    storedLength = reader.ReadInt64();
                                    ulong headerFlag = reader.ReadUInt64();
                                    if (FileHeaderFlag != headerFlag)
                                    {
                                        throw new CryptoHelpException(StringTable.Get(16));
                                    }
                                    // For a 300,000-byte file, chunks = 300000 / 131072 = 2 and
                                    // remainder = 300000 − 262144 = 37856, giving two full reads
                                    // and one partial read.
                                    long chunks = storedLength / 0x20000;
                                    long remainder = storedLength % 0x20000;
                                    for (int chunk = 0; chunk < chunks; chunk++)
                                    {
                                        bytesRead = decryptStream.Read(buffer, 0, buffer.Length);
                                        output.Write(buffer, 0, bytesRead);
                                        hashStream.Write(buffer, 0, bytesRead);
                                        totalRead += bytesRead;
                                        dataRead += bytesRead;
                                    }
                                    if (remainder > 0)
                                    {
                                        // The read is limited to remainder so the hash bytes that
                                        // follow are not copied into the output.
                                        bytesRead = decryptStream.Read(buffer, 0, (int)remainder);
                                        output.Write(buffer, 0, bytesRead);
                                        hashStream.Write(buffer, 0, bytesRead);
                                        totalRead += bytesRead;
                                        dataRead += bytesRead;
                                    }
                                    hashStream.Flush();
                                    hashStream.Close();
                                    output.Flush();
                                    // The output is closed with all data written before the hash
                                    // is checked, so a mismatch throws after the decrypted file is
                                    // already on disk.
                                    output.Close();
                                    byte[] hash = hashAlgorithm.Hash;
                                    // HashSize is 256 bits, so 32 bytes are read; a short read or
                                    // any differing byte throws.
                                    byte[] storedHash = new byte[hashAlgorithm.HashSize / 8];
                                    bytesRead = decryptStream.Read(storedHash, 0, storedHash.Length);
                                    if (storedHash.Length != bytesRead || !BytesAreEqual(storedHash, hash))
                                    {
                                        throw new CryptoHelpException(StringTable.Get(30));
                                    }
                                }
                            }
                            // Runs after the streams are disposed and compares the bytes actually
                            // copied with the stored length.
                            if (dataRead != storedLength)
                            {
                                throw new CryptoHelpException(StringTable.Get(44));
                            }
                        }
                    }
                }
            }
        }
    }
