/*
 * Assembles the file named by the first argument, then steps through it from the default address,
 * printing each instruction with signed GR1 and FR, stopping after RET runs.
 */
using System;
using System.Runtime.InteropServices;
using static Comet2.Simurator;

namespace Comet2
{
    class Program
    {
        static void Main(string[] args)
        {
            C2Asm(args[0]);
            if (!IsValidStartLabel())
            {
                Console.WriteLine(args[0] + " can't be assembled");
                return;
            }
            InitGR();
            InitReg(GetDefAddr());
            for (string text = ""; text != "RET";)
            {
                // Disassembled before SimOne, so the text names the instruction about to run.
                DisAsm(GetPR());
                text = Marshal.PtrToStringAnsi(GetDALine());
                SimOne();
                Console.WriteLine($"{text,-14} GR1={SignExt(GetGR(1))} FR={GetFR()}");
            }
        }
    }
}
