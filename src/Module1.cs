/*
 * Reads an input file, applies one of four whole-file transforms chosen by a one-letter mode, and
 * writes the result to a second path. Main validates the arguments, then dispatches to a single
 * transform, which creates or overwrites the output. The byte-reversal mode relies on SetData to
 * swap the byte order of each 32-bit word. Main returns 1 after a transform completes and 0 when
 * it shows usage or rejects the arguments.
 */
namespace BBtool
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.IO;
    
    [StandardModule()]
    internal sealed class Module1
    {
        [STAThread()]
        public static int Main(string[] cmdArgs)
        {
            long modeIndex;
            
            Console.WriteLine("BBtool v1.0");
            Console.WriteLine("by墨石");
            // UBound of an empty argument array is -1, so running with no arguments prints usage
            // and waits for a key before returning 0.
            if (Information.UBound(cmdArgs, 1) == -1)
            {
                Console.WriteLine("用法:BBtool FileName1 FileName2 x");
                Console.WriteLine("a.文件文件内容大写转换为小写");
                Console.WriteLine("b.补全文本文件换行符");
                Console.WriteLine("c.文件反字节");
                Console.WriteLine("d.文件2Byte转4byte");
                Console.ReadKey(true);
                return 0;
            }
            // Exactly three arguments are required (highest index 2): input path, output path,
            // then the mode letter.
            if (Information.UBound(cmdArgs, 1) != 2)
            {
                Console.WriteLine("参数错误!");
                return 0;
            }
            // Only the input is checked; the output path is created or overwritten by whichever
            // transform runs.
            if (!File.Exists(cmdArgs[0]))
            {
                Console.WriteLine("找不到指定文件:" + cmdArgs[0]);
                return 0;
            }
            Console.WriteLine("转换中...");
            modeIndex = 2L;
            // Mode matching is case-sensitive; an unknown mode is an argument error and returns 0.
            if (Operators.CompareString(cmdArgs[(int) modeIndex], "a", false) == 0)
            {
                ChangeBigToSmall(cmdArgs[0], cmdArgs[1]);
            }
            else
            {
                if (Operators.CompareString(cmdArgs[(int) modeIndex], "b", false) == 0)
                {
                    FillEndLine(cmdArgs[0], cmdArgs[1]);
                }
                else
                {
                    if (Operators.CompareString(cmdArgs[(int) modeIndex], "c", false) == 0)
                    {
                        ChangeTurnByte(cmdArgs[0], cmdArgs[1]);
                    }
                    else
                    {
                        if (Operators.CompareString(cmdArgs[(int) modeIndex], "d", false) == 0)
                        {
                            File2BTo4B(cmdArgs[0], cmdArgs[1]);
                        }
                        else
                        {
                            Console.WriteLine("参数错误!");
                            return 0;
                        }
                    }
                }
            }
            Console.WriteLine("转换成功!");
            return 1;
        }

        /// <summary>
        /// Widens each 16-bit value to 32 bits. FileGet reads a little-endian Int16, the assignment
        /// sign-extends it, and FilePut writes four bytes, so FE FF (-2) becomes FE FF FF FF and 01
        /// 00 becomes 01 00 00 00.
        /// </summary>
        public static void File2BTo4B(string Filename1, string Filename2)
        {
            int intData = 0;
            short shortData = 0;

            // Uses fixed VB file numbers 1 and 2, which are both closed at the end so later calls
            // can reuse them.
            FileSystem.FileOpen(1, Filename1, OpenMode.Binary, OpenAccess.Read, OpenShare.Default, -1);
            // Binary mode does not truncate an existing file, so deleting it first keeps leftover
            // bytes from a longer earlier file out of the output.
            if (File.Exists(Filename2)) FileSystem.Kill(Filename2);
            FileSystem.FileOpen(2, Filename2, OpenMode.Binary, OpenAccess.Write, OpenShare.Default, -1);
            while (!(FileSystem.EOF(1)))
            {
                FileSystem.FileGet(1, ref shortData, -1);
                intData = shortData;
                FileSystem.FilePut(2, intData, -1);
            }
            FileSystem.FileClose(1);
            FileSystem.FileClose(2);
        }

        /// <summary>
        /// Reads the whole file as text in the system default encoding, lowercases it, and
        /// overwrites the output in that same encoding.
        /// </summary>
        public static void ChangeBigToSmall(string FileName1, string FileName2)
        {
            string s1 = "";

            s1 = BBtool.My.MyProject.Computer.FileSystem.ReadAllText(FileName1, System.Text.Encoding.Default);
            s1 = Strings.LCase(s1);
            BBtool.My.MyProject.Computer.FileSystem.WriteAllText(FileName2, s1, false, System.Text.Encoding.Default);
        }
        
        /// <summary>
        /// Normalizes line breaks. ReadAllLines splits on CR, LF or CRLF, and the lines are
        /// rejoined with CRLF and no trailing break, so "a\nb\r\nc\n" becomes "a\r\nb\r\nc". An
        /// empty file gives an empty output because UBound is -1 and the loop never runs.
        /// </summary>
        public static void FillEndLine(string FileName1, string FileName2)
        {
            string sTemp1;
            long index = 1;

            string[] sLine1;
            long num;
            sLine1 = File.ReadAllLines(FileName1, System.Text.Encoding.Default);

            num = Information.UBound(sLine1,1);
            sTemp1 = sLine1.Length > 0 ? sLine1[0] : "";
            while (index <= num)
            {
                sTemp1 = sTemp1 + "\r\n" + sLine1[(int)index];
                index += 1L;
            }
            File.WriteAllBytes(FileName2, System.Text.Encoding.Default.GetBytes(sTemp1));
        }

        /// <summary>
        /// Reverses the byte order of each 4-byte group. The source is copied into memory and
        /// zero-padded, then read as little-endian Int32 values. Each value is swapped by SetData
        /// and written back. Input bytes 01 02 03 04 05 become 04 03 02 01 00 00 00 05, so the
        /// output length rounds up to a multiple of 4.
        /// </summary>
        public static void ChangeTurnByte(string FileName1, string FileName2)
        {
            int[] lData;
            BinaryReader br;
            BinaryWriter bw;
            long i;

            byte[] source = File.ReadAllBytes(FileName1);
            MemoryStream fs1 = new MemoryStream();
            fs1.Write(source, 0, source.Length);
            br = new BinaryReader(fs1);
            // Pads an in-memory copy of the source with zero bytes to a multiple of 4; the source
            // file itself is left as it is.
            while(fs1.Length % 4 !=0)
            {
                fs1.Position = fs1.Length;
                fs1.WriteByte(0);
            }
            long MaxLength = fs1.Length;
            // The array holds two spare entries beyond MaxLength/4; only the first MaxLength/4 are
            // filled and written.
            lData = new int[(int)(Math.Round(fs1.Length / 4d + 1d) + 1)];

            // Writing left the position at the end, so reading must restart from 0.
            fs1.Position = 0;
            i = 0;
            while (fs1.Position <= MaxLength - 4)
            {
                lData[(int)i] = br.ReadInt32();
                lData[(int)i] = SetData(lData[(int)i]);
                i += 1L;
            }
            fs1.Close();
            FileStream fs2 = new FileStream(FileName2, FileMode.Create);
            bw = new BinaryWriter(fs2);
            i = 0L;
            while (i < MaxLength / 4d)
            {
                bw.Write(lData[(int)i]);
                i += 1L;
            }
            fs2.Close();
        }

        /// <summary>
        /// Returns Rec with its four bytes reversed. Repeated division splits it into d[3]
        /// (highest) down to d[0]. It is then rebuilt with d[0] as the highest byte, and unchecked
        /// lets a d[0] of 128 or more wrap negative. For example, 0x04030201 returns 0x01020304.
        /// </summary>
        public static int SetData(int Rec)
        {
            int[] d = new int[5];

            // Adding 2^31 clears the sign bit so the divisions see a non-negative value, and 128
            // restores it in the top byte. For -1, d[3] is 127 then 255 and every byte is 255, so
            // the result is -1.
            if (Rec < 0)
            {
                Rec = (int)(Rec + 2147483648);
                d[3] = (int)Math.Floor(Rec / 16777216d);
                Rec = Rec - d[3] * 16777216;
                d[3] = d[3] + 128;
            }
            else
            {
                d[3] = (int)Math.Floor(Rec / 16777216d);
                Rec = Rec - d[3] * 16777216;
            }
            d[2] = (int)Math.Floor(Rec / 65536d);
            Rec = Rec - d[2] * 65536;
            d[1] = (int)Math.Floor(Rec / 256d);
            d[0] = Rec - d[1] * 256;
            int ReData = unchecked(d[3] + d[2] * 256 + d[1] * 256 * 256 + d[0] * 256 * 256 * 256);
            return ReData;
        }
    }
}
