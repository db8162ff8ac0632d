// Stand-in for the FPGA board and its debug monitor, not part of the program: 64 KiB of plain
// memory answering the monitor protocol on the serial line given as the first argument. It
// executes no code: a step adds 2 to the program counter (r14), and a running program is an echo.
using System;
using System.IO;

class Board
{
    const int SAVE_REG_ADDR = 0x0072;
    const int PC_ADDR = SAVE_REG_ADDR + 13 * 2;
    const int BP_LOGIC_BASE_ADDR = 0x6004;
    static byte[] memory = new byte[0x10000];
    static Stream input, output;

    static int Next()
    {
        int data = input.ReadByte();
        if (data < 0) Environment.Exit(0);
        return data;
    }

    static int NextWord()
    {
        return Next() << 8 | Next();
    }

    static int Word(int addr)
    {
        return memory[addr & 0xFFFF] << 8 | memory[(addr + 1) & 0xFFFF];
    }

    static void SetWord(int addr, int data)
    {
        memory[addr & 0xFFFF] = (byte)(data >> 8);
        memory[(addr + 1) & 0xFFFF] = (byte)data;
    }

    static void Send(params byte[] data)
    {
        output.Write(data, 0, data.Length);
        output.Flush();
    }

    static void Main(string[] args)
    {
        // One stream a direction: a FileStream that reads and writes a tty writes its read
        // buffer back out.
        input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        bool running = false;
        while (true)
        {
            int command = Next();
            if (running)
            {
                if (command == 0x03)
                {
                    running = false;
                    Send(0);
                }
                else
                {
                    Send((byte)command);
                    SetWord(PC_ADDR, Word(PC_ADDR) + 2);
                }
                continue;
            }
            int addr;
            switch ((char)command)
            {
                case 'b': Send(memory[NextWord()]); break;
                case 'w': addr = NextWord(); Send(memory[addr], memory[(addr + 1) & 0xFFFF]); break;
                case 'B': addr = NextWord(); memory[addr] = (byte)Next(); break;
                case 'W': addr = NextWord(); SetWord(addr, NextWord()); break;
                case 's': SetWord(PC_ADDR, Word(PC_ADDR) + 2); break;
                case 'r': Array.Clear(memory, SAVE_REG_ADDR, 15 * 2); break;
                case 'g':
                    if (Word(BP_LOGIC_BASE_ADDR) == 0xFFFF) running = true;
                    else
                    {
                        SetWord(PC_ADDR, Word(BP_LOGIC_BASE_ADDR));
                        Send(0);
                    }
                    break;
            }
        }
    }
}
