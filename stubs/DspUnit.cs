// Stand-in for the unit's USB serial bridge and its DSP, which this machine doesn't have. Mono runs
// it from stubs/unit.sh on one end of a socat pty pair, the program's port being the other end. It
// answers the bridge's commands as MainForm sends them and prints what it took (word count,
// 24-bit sum) so that a run can be checked. A command whose letter stands in UNIT_IGNORE is not
// carried out, for a unit that misses a step; what then comes out of order is not answered. With
// UNIT_FLIP=n the line flips the low bit of the n-th word after each "*x", as a noisy line would.
// Usage: mono DspUnit.exe <its end of the pty> <file made once it listens>
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

class DspUnit
{
    const int BootAdd = 0x88;

    static void Main(string[] args)
    {
        FileStream input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        FileStream output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        string ignore = Environment.GetEnvironmentVariable("UNIT_IGNORE") ?? "";
        int flip = int.Parse(Environment.GetEnvironmentVariable("UNIT_FLIP") ?? "0");
        bool bootMode = false, addressed = false;
        int stage = -1;  // -1 running its program; after a reset in boot mode 0, 1 once booted
        List<uint> words = new List<uint>();
        Queue<byte[]> replies = new Queue<byte[]>();
        File.WriteAllText(args[1], "");

        while (true)
        {
            if (input.ReadByte() != '*')
                continue;
            char command = (char)input.ReadByte();
            byte[] arg = new byte["xy".IndexOf(command) >= 0 ? 3 : command == 'R' ? 4 : command == 'e' ? 1 : 0];
            for (int i = 0; i < arg.Length; i++)
                arg[i] = (byte)input.ReadByte();
            if (ignore.IndexOf(command) >= 0)
                continue;
            switch (command)
            {
                case '?':
                    Send(output, Encoding.ASCII.GetBytes("D2A"));
                    break;
                case 'U':
                    bootMode = true;
                    break;
                case 'B':
                    bootMode = false;
                    break;
                case '#':
                    stage = bootMode ? 0 : -1;
                    replies.Clear();
                    break;
                case 'x':
                    addressed = arg[0] == BootAdd;
                    words.Clear();
                    break;
                case 'y':
                    words.Add((uint)(arg[0] << 16 | arg[1] << 8 | arg[2]) ^ (words.Count + 1 == flip ? 1u : 0u));
                    break;
                case 'z':
                    if (addressed && stage == 0)
                    {
                        Console.WriteLine("bootloader: {0} words", words.Count);
                        replies.Enqueue(Encoding.ASCII.GetBytes("rdy"));  // booted
                        replies.Enqueue(Encoding.ASCII.GetBytes("ok!"));  // erased
                        stage = 1;
                    }
                    else if (addressed && stage == 1 && words.Count >= 3 && words[0] == 0 && words[2] == 0 && words[1] == words.Count - 3)
                    {
                        uint sum = 0;
                        for (int i = 3; i < words.Count; i++)
                            sum = (sum + words[i]) & 0xFFFFFF;
                        Console.WriteLine("program: {0} words, sum {1:X6}", words.Count - 3, sum);
                        replies.Enqueue(Encoding.ASCII.GetBytes("ok!"));
                        replies.Enqueue(new byte[] { (byte)(sum >> 16), (byte)(sum >> 8), (byte)sum });
                        replies.Enqueue(Encoding.ASCII.GetBytes("ok!"));
                        stage = 2;
                    }
                    else
                        Console.WriteLine("refused: a write of {0} words out of order", words.Count);
                    break;
                case 'R':
                    if (arg[0] == BootAdd && replies.Count > 0)
                        Send(output, replies.Dequeue());
                    break;
            }
        }
    }

    static void Send(FileStream output, byte[] bytes)
    {
        output.Write(bytes, 0, bytes.Length);
        output.Flush();
    }
}
