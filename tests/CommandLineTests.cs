using System.Diagnostics;
using System.IO;
using Xunit;

namespace MimeVo.Tests
{
    // The built program as a process, with the unit of stubs/unit.sh attached.
    public class CommandLineTests
    {
        static int Run(string argument)
        {
            DspTests.UnitLog();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" \"" + argument + "\"") { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(120000));
                return process.ExitCode;
            }
        }

        [Fact]
        public void ProgramsTheFileGivenAndExitsWithZero()
        {
            string hex = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hex");
            File.WriteAllLines(hex, new[] { "123456", "000010" });
            Assert.Equal(0, Run("FILE=" + hex));
            Assert.Equal("program: 2 words, sum 123466", DspTests.Took());
        }

        [Theory]
        [InlineData("X=1", 9)]
        [InlineData("FILE=/nonexistent/missing.dsp", 6)]
        public void ExitsWithTheCodeOfTheStepThatFailed(string argument, int code)
        {
            Assert.Equal(code, Run(argument));
        }
    }
}
