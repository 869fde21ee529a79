/*
 * Tests run Module1.Main end to end inside a temporary directory. Each test writes an input file
 * and calls Main with the input path, output path and mode letter while console output is
 * captured. It then checks the exit code, the printed text and the output bytes. In these tests
 * Main returns 1 after a conversion and 0 for usage or argument errors.
 */
namespace BBtool.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class Module1Tests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own randomly named
        /// directory, which Dispose deletes recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Module1Tests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Runs Main as the program does and returns its exit code with what it printed.
        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                return Module1.Main(args);
            }
            finally
            {
                // Restoring the writer in finally keeps a throwing Main from leaving Console
                // redirected for later tests.
                Console.SetOut(console);
                output = captured.ToString();
            }
        }

        private byte[] Convert(byte[] source, string mode)
        {
            string input = Path.Combine(dir, "in"), target = Path.Combine(dir, "out");
            File.WriteAllBytes(input, source);
            // A successful conversion must return 1 and print the success message.
            Assert.Equal(1, Run(out string output, input, target, mode));
            Assert.Contains("转换成功!", output);
            return File.ReadAllBytes(target);
        }

        [Fact]
        public void ModeALowersTheCase()
        {
            Convert(System.Text.Encoding.UTF8.GetBytes("Hello WORLD\nMiXeD 123\n"), "a");
            Assert.Equal("hello world\nmixed 123\n", File.ReadAllText(Path.Combine(dir, "out")));
        }

        [Fact]
        public void ModeBJoinsLinesByCrLf()
        {
            // Both LF and CRLF come out as CRLF, and no line break is added after the last line.
            byte[] result = Convert(System.Text.Encoding.ASCII.GetBytes("one\ntwo\r\nthree"), "b");
            Assert.Equal("one\r\ntwo\r\nthree", System.Text.Encoding.ASCII.GetString(result));
        }

        [Fact]
        public void ModeCReversesEachWordAndLeavesTheSource()
        {
            byte[] result = Convert(new byte[] { 0x11, 0x22, 0x33, 0x44, 0xAA, 0xBB, 0xCC, 0xDD, 0x01, 0x02 }, "c");
            // The two full 4-byte words are byte-reversed. The trailing 01 02 is padded to four
            // bytes before reversing, giving 00 00 02 01.
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11, 0xDD, 0xCC, 0xBB, 0xAA, 0x00, 0x00, 0x02, 0x01 }, result);
            Assert.Equal(10, new FileInfo(Path.Combine(dir, "in")).Length);
        }

        [Fact]
        public void ModeDWidensSignedShorts()
        {
            byte[] result = Convert(new byte[] { 0x01, 0x00, 0xFF, 0xFF, 0x34, 0x12 }, "d");
            // Each little-endian 16-bit value is sign-extended to 32 bits: FFFF (-1) becomes FF FF
            // FF FF, and 0x1234 gains two zero bytes.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0x34, 0x12, 0x00, 0x00 }, result);
        }

        [Fact]
        public void NoArgumentsShowsTheUsage()
        {
            Assert.Equal(0, Run(out string output));
            Assert.Contains("用法:BBtool FileName1 FileName2 x", output);
            Assert.Contains("d.文件2Byte转4byte", output);
        }

        [Fact]
        public void ArgumentErrorsAreReported()
        {
            // Two arguments instead of three count as an argument error.
            Assert.Equal(0, Run(out string output, "a", "b"));
            Assert.Contains("参数错误!", output);

            string missing = Path.Combine(dir, "missing");
            Assert.Equal(0, Run(out output, missing, Path.Combine(dir, "out"), "a"));
            Assert.Contains("找不到指定文件:" + missing, output);
        }
    }
}
