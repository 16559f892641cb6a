/*
 * Tests share the simulator's static state; sources go through a temp file into C2Asm, and
 * IsValidStartLabel reports whether assembly succeeded.
 */
using System.IO;
using Xunit;
using static Comet2.Simurator;
using static System.Runtime.InteropServices.Marshal;

public class SimuratorTests
{
    static bool Assemble(string source)
    {
        string path = Path.GetTempPath() + "test.cas";
        File.WriteAllText(path, source);
        C2Asm(path);
        return IsValidStartLabel();
    }

    [Fact]
    public void AssembledProgramRuns()
    {
        WriteMM(100, 0x8100);
        InitMainMemory();
        // 32767 + 1 gives 0x8000, which ST writes to C at address 0, so it reads back as -32768.
        Assert.True(Assemble("; sum\n START GO\nC DS 2\nA DC 32767\nB DC 1\nGO LD GR1,A\n ADDA GR1,B\n ST GR1,C\n RET\n"));
        InitReg(GetDefAddr());
        SetSP(1);
        for (int i = 0; i < 4; i++)
            SimOne();
        Assert.Equal((0x8000, -32768, 6, 0, 2), (GetGR(1), SignExt(ReadMM(0)), GetFR(), GetPR(), GetSP()));
        // 0x8100 disassembles as RET, but InitMainMemory ran after it was written, so the word at
        // 100 is expected to be illegal and PR not to move.
        SetPR(100);
        Assert.Equal((Illegal, 100), (SimOne(), GetPR()));
        InitPage(0);
        InitGR();
        SetGR(2, 5);
        SetFR(0, 1, 1);
        Assert.Equal((0, 0, 5, 3), (ReadMM(0), GetGR(1), GetGR(2), GetFR()));
    }

    [Fact]
    public void RefusedSources()
    {
        // Only the lone RET is expected to assemble.
        Assert.Equal((false, false, false, true), (Assemble(" JUMP 0\n"), Assemble(" LD GR1,X\n"), Assemble(" START X\n"), Assemble(" RET\n")));
        C2Asm("missing.cas");
        Assert.False(IsValidStartLabel());
    }

    [Fact]
    public void DisassemblyLines()
    {
        WriteMM(0, 0x1010);
        WriteMM(1, 0x10);
        WriteMM(2, 0x8100);
        WriteMM(3, 0xFF00);
        string Text(int a) => DisAsm(a) + " " + PtrToStringAnsi(GetDALine());
        // The count is words used: LD takes its address word, and 0xFF00 shows as DC.
        Assert.Equal(("2 LD GR1,#0010", "1 RET", "1 DC #FF00"), (Text(0), Text(2), Text(3)));
        SetDisAsmLine(5, "RET");
        SetDisAsmLine(6, "RET");
        FreeDisAsmLine(6);
        Assert.Equal(("RET", null), (PtrToStringAnsi(GetDisAsmLine(5)), PtrToStringAnsi(GetDisAsmLine(6))));
        InitDisAsmLine();
        Assert.Null(PtrToStringAnsi(GetDisAsmLine(5)));
    }
}
