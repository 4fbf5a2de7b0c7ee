using ALARM_CLOCK_WPF;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.CompilerServices;

    namespace DESFile
    {

        /// <summary>
        /// Raised when decryption finds a bad header, a hash mismatch or a length mismatch.
        /// </summary>
        public class CryptoHelpException : ApplicationException
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CryptoHelpException(string msg)
                : base(msg)
            {
            }
        }

        /// <summary>
        /// File format: 16-byte IV, 16-byte salt, then encrypted with AES-256/PKCS7: Int64
        /// plaintext length, UInt64 FileHeaderFlag, the plaintext, and its 32-byte SHA-256 hash.
        /// </summary>
        public class DESFileClass
        {
            private const UInt64 FileHeaderFlag = 18158797384510146255UL;
            private const int KeyStretchLength = 0x20000;
            private static RandomNumberGenerator gRnd = new RNGCryptoServiceProvider();



            /// <summary>
            /// Returns false when lengths differ, and stops at the first differing byte.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static bool BytesAreEqual(byte[] i, byte[] o)
            {
                if (i.Length == o.Length)
                {
                    int ab = 0;
                    while (ab < i.Length)
                    {
                        if (i[ab] != o[ab])
                        {
                            return default(bool);
                        }
                        ab = checked(ab + 1);
                    }
                    return true;
                }
                return default(bool);
            }

            /// <summary>
            /// Derives a 256-bit key from the password and salt with 1000 iterations. The IV is set
            /// by the caller.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static SymmetricAlgorithm GetCryptoAlgorithm(string i, byte[] o)
            {
                PasswordDeriveBytes ab = new PasswordDeriveBytes(i, o, StringTable.Get(0), 1000);
                SymmetricAlgorithm ac = System.Security.Cryptography.Rijndael.Create();
                ac.KeySize = 256;
                // 256 / 8 = 32 key bytes.
                ac.Key = ab.GetBytes(checked((int)Math.Round((double)ac.KeySize / 8.0)));
                ac.Padding = PaddingMode.PKCS7;
                return ac;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static byte[] GetRandomByteArray(int i)
            {
                byte[] o = new byte[i];
                gRnd.GetBytes(o);
                return o;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void EncryptFile(string inFile, string outFile, string password)
            {
                using (FileStream i = File.OpenRead(inFile))
                {
                    using (FileStream o = File.Create(outFile))
                    {
                        long ab = i.Length;
                        checked
                        {
                            // Files over int.MaxValue bytes throw OverflowException here, before
                            // the output is written.
                            int ac = (int)ab;
                            byte[] ad = new byte[0x20000];
                            int ae = -1;
                            int af = 0;
                            // Rijndael's default 128-bit block needs a 16-byte IV.
                            byte[] ag = GetRandomByteArray(16);
                            // A fresh random salt per file gives each file its own key for the
                            // same password.
                            byte[] ah = GetRandomByteArray(16);
                            SymmetricAlgorithm ai = GetCryptoAlgorithm(password, ah);
                            ai.IV = ag;
                            // IV and salt are written unencrypted, because decryption needs them
                            // before it can derive the key.
                            o.Write(ag, 0, ag.Length);
                            o.Write(ah, 0, ah.Length);
                            HashAlgorithm aj = SHA256.Create();
                            using (CryptoStream ak = new CryptoStream(o, ai.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                // Writing the plaintext through this stream into Stream.Null feeds
                                // the SHA-256 hash without keeping a copy.
                                using (CryptoStream al = new CryptoStream(Stream.Null, aj, CryptoStreamMode.Write))
                                {
                                    BinaryWriter am = new BinaryWriter(ak);
                                    // The length comes before the flag. DecryptFile reads both in
                                    // this order.
                                    am.Write(ab);
                                    am.Write(FileHeaderFlag);
                                    while ((ae = i.Read(ad, 0, ad.Length)) != 0)
                                    {
                                        ak.Write(ad, 0, ae);
                                        al.Write(ad, 0, ae);
                                        af += ae;
                                    }
                                    al.Flush();
                                    // Closing finalizes the hash. aj.Hash is not available before
                                    // this.
                                    al.Close();
                                    byte[] an = aj.Hash;
                                    ak.Write(an, 0, an.Length);
                                    ak.Flush();
                                    // Closing writes the last block with PKCS7 padding. Without it
                                    // the tail of the file is lost.
                                    ak.Close();
                                }
                            }
                        }
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void DecryptFile(string inFile, string outFile, string password)
            {
                using (FileStream i = File.OpenRead(inFile))
                {
                    using (FileStream o = File.Create(outFile))
                    {
                        checked
                        {
                            int ab = (int)i.Length;
                            byte[] ac = new byte[0x20000];
                            int ad = -1;
                            int ae = 0;
                            int af = 0;
                            byte[] ag = new byte[16];
                            i.Read(ag, 0, 16);
                            byte[] ah = new byte[16];
                            i.Read(ah, 0, 16);
                            // Same derivation as encryption, so the same password and stored salt
                            // give the same key.
                            SymmetricAlgorithm ai = GetCryptoAlgorithm(password, ah);
                            ai.IV = ag;
                            // Counts the 32 IV and salt bytes already consumed.
                            ae = 32;
                            long aj = -1;
                            HashAlgorithm ak = SHA256.Create();
                            using (CryptoStream al = new CryptoStream(i, ai.CreateDecryptor(), CryptoStreamMode.Read))
                            {
                                using (CryptoStream am = new CryptoStream(Stream.Null, ak, CryptoStreamMode.Write))
                                {
                                    BinaryReader an = new BinaryReader(al);
                                    aj = an.ReadInt64();
                                    ulong ao = an.ReadUInt64();
                                    // With a wrong password the decrypted header is effectively
                                    // random, so this check rejects it before any output is
                                    // written.
                                    if (FileHeaderFlag != ao)
                                    {
                                        throw new CryptoHelpException(StringTable.Get(16));
                                    }
                                    // Reads exactly the stored length in 0x20000-byte chunks, so
                                    // the trailing hash is not copied to the output. Example:
                                    // 300000 bytes gives 2 full chunks (262144) and a remainder of
                                    // 37856.
                                    long ap = aj / 0x20000;
                                    long aq = aj % 0x20000;
                                    for (int ar = 0; ar < ap; ar = checked(ar + 1))
                                    {
                                        ad = al.Read(ac, 0, ac.Length);
                                        o.Write(ac, 0, ad);
                                        am.Write(ac, 0, ad);
                                        ae += ad;
                                        af += ad;
                                    }
                                    if (aq > 0)
                                    {
                                        ad = al.Read(ac, 0, (int)aq);
                                        o.Write(ac, 0, ad);
                                        am.Write(ac, 0, ad);
                                        ae += ad;
                                        af += ad;
                                    }
                                    am.Flush();
                                    am.Close();
                                    o.Flush();
                                    // The output file is closed and fully written before the hash
                                    // is checked, so it remains on disk when the check throws.
                                    o.Close();
                                    byte[] @as = ak.Hash;
                                    // HashSize 256 / 8 = 32 bytes, the size of the hash written by
                                    // EncryptFile.
                                    byte[] at = new byte[checked((int)(Math.Round((double)ak.HashSize / 8.0) - 1.0 + 1.0))];
                                    ad = al.Read(at, 0, at.Length);
                                    if (at.Length != ad || !BytesAreEqual(at, @as))
                                    {
                                        throw new CryptoHelpException(StringTable.Get(30));
                                    }
                                }
                            }
                            // Catches a stored length larger than the data actually present, where
                            // reads came back short.
                            if (af != aj)
                            {
                                throw new CryptoHelpException(StringTable.Get(44));
                            }
                        }
                    }
                }
            }
        }
    }
