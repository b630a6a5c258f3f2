/*
 * Runs the built program under mono as its own process with one argument. Each test then checks
 * the exit code and, for programming runs, the word count and 24-bit sum that the attached unit
 * logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MimeVo.Tests
{
    // The built program as a process, with the unit of stubs/unit.sh attached.
    public class CommandLineTests
    {
        static int Run(string argument, string flip = null)
        {
            // Throws when UNIT_LOG is unset, so no process starts outside stubs/unit.sh.
            DspTests.UnitLog();
            string program = "\"" + typeof(MainForm).Assembly.Location + "\" \"" + argument + "\"";
            ProcessStartInfo start = new ProcessStartInfo("mono", program) { UseShellExecute = false };
            if (flip != null)  // a unit of its own, whose line flips a bit of that word (see stubs/DspUnit.cs)
            {
                // The script sits four directories above the test binaries and gets the whole mono
                // command line, so this run has a unit of its own.
                start = new ProcessStartInfo(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/unit.sh")), "mono " + program) { UseShellExecute = false };
                start.EnvironmentVariables["UNIT_FLIP"] = flip;
            }
            using (Process process = Process.Start(start))
            {
                // A run that hangs fails here after two minutes instead of blocking the suite.
                Assert.True(process.WaitForExit(120000));
                return process.ExitCode;
            }
        }

        [Fact]
        public void ProgramsTheFileGivenAndExitsWithZero()
        {
            string hex = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hex");
            File.WriteAllLines(hex, new[] { "123456", "000010" });
            // The unit's sum is 0x123456 + 0x000010 = 0x123466.
            Assert.Equal(0, Run("FILE=" + hex));
            Assert.Equal("program: 2 words, sum 123466", DspTests.Took());
        }

        [Fact]
        public void AWordThatReachesTheDspChangedFailsTheVerify()
        {
            string hex = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".hex");
            File.WriteAllLines(hex, new[] { "123456", "000010" });
            // Flipping the low bit turns 0x123456 into 0x123457, so the unit sums 0x123467 and the
            // program exits with 7.
            Assert.Equal(7, Run("FILE=" + hex, "4"));  // word 4: the first after the 3-word header
            Assert.Equal("program: 2 words, sum 123467", DspTests.Took());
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
