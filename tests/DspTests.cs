using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MimeVo.Tests
{
    // These reach the serial port, so they run only through stubs/unit.sh (see README).
    public class DspTests
    {
        // Set by stubs/unit.sh, which hides this machine's console behind the stand-in's port.
        internal static string UnitLog()
        {
            return Environment.GetEnvironmentVariable("UNIT_LOG") ?? throw new InvalidOperationException("Run the tests through stubs/unit.sh");
        }

        // The stand-in's line for the last program that it took.
        internal static string Took()
        {
            return File.ReadAllLines(UnitLog()).Last(line => line.StartsWith("program:"));
        }

        static int ProgramAsTheFormDoes(string extension, params string[] lines)
        {
            UnitLog();
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllLines(file, lines);
            using (MainForm form = new MainForm())
            {
                form.InputFile = file;  // as DAELoad does
                return form.eraseProgramVerify();
            }
        }

        [Fact]
        public void ProgramsTheWordsOfADspFile()
        {
            Assert.Equal(0, ProgramAsTheFormDoes(".dsp", "// DSP program", "\"000001\",", "  \"0AF080\",  ", "not a word", "\"12\",", "\"0A0001\"", "\"FFFFFF\","));
            Assert.Equal("program: 3 words, sum 0AF080", Took());
        }

        [Fact]
        public void HexFileKeepsEveryLineButCommentsAndBlanks()
        {
            Assert.Equal(0, ProgramAsTheFormDoes(".hex", "// hex words", "000001", "", "  0AF080", "// skip", "FFFFFF", "123456"));
            Assert.Equal("program: 4 words, sum 1D24D6", Took());
        }
    }
}
