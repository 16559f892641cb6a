/*
 * Exposes functions of the native comet2.dll to managed code as static extern methods, plus a few
 * integer constants. All state they read or change, such as registers, main memory and disassembly
 * lines, lives inside the DLL and is shared across these calls, not kept in managed fields. Each
 * binding is resolved by its decorated C++ export name on first call, so a missing export fails
 * then with EntryPointNotFoundException.
 */
using System;
using System.Runtime.InteropServices;

namespace Comet2
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly; it holds no instance state.
    /// </summary>
    class Simurator
    {
        public const int DisAsmLineSize = 0x10000;

        /// <summary>
        /// Normal has the same value as DisAsmLineSize, 0x10000 (65536), so a received value alone
        /// cannot show which constant it came from.
        /// </summary>
        public const int Normal = 0x10000;
        public const int Illegal = (-1);

        [DllImport("comet2.dll", EntryPoint = "?init_page@@YAXH@Z")]
        public static extern void InitPage(int p);

        [DllImport("comet2.dll", EntryPoint = "?init_disasm_line@@YAXXZ")]
        public static extern void InitDisAsmLine();

        [DllImport("comet2.dll", EntryPoint = "?init_main_memory@@YAXXZ")]
        public static extern void InitMainMemory();

        [DllImport("comet2.dll", EntryPoint = "?init_gr@@YAXXZ")]
        public static extern void InitGR();

        [DllImport("comet2.dll", EntryPoint = "?init_reg@@YAXH@Z")]
        public static extern void InitReg(int pc);

        [DllImport("comet2.dll", EntryPoint = "?get_gr@@YAHH@Z")]
        public static extern int GetGR(int n);

        [DllImport("comet2.dll", EntryPoint = "?get_sp@@YAHXZ")]
        public static extern int GetSP();

        [DllImport("comet2.dll", EntryPoint = "?get_pr@@YAHXZ")]
        public static extern int GetPR();

        [DllImport("comet2.dll", EntryPoint = "?get_fr@@YAHXZ")]
        public static extern int GetFR();

        [DllImport("comet2.dll", EntryPoint = "?set_gr@@YAXHH@Z")]
        public static extern void SetGR(int n, int v);

        [DllImport("comet2.dll", EntryPoint = "?set_sp@@YAXH@Z")]
        public static extern void SetSP(int v);

        [DllImport("comet2.dll", EntryPoint = "?set_pr@@YAXH@Z")]
        public static extern void SetPR(int v);

        /// <summary>
        /// Takes the three flags as separate arguments, while GetFR returns a single int.
        /// </summary>
        [DllImport("comet2.dll", EntryPoint = "?set_fr@@YAXHHH@Z")]
        public static extern void SetFR(int of, int sf, int zf);

        /// <summary>
        /// The result is marshalled as one byte, since default bool marshalling reads four bytes
        /// and could misread a one-byte native result.
        /// </summary>
        [DllImport("comet2.dll", EntryPoint = "?is_valid_start_label@@YA_NXZ")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsValidStartLabel();

        [DllImport("comet2.dll", EntryPoint = "?get_defaddr@@YAHXZ")]
        public static extern int GetDefAddr();

        [DllImport("comet2.dll", EntryPoint = "?signext@@YAHH@Z")]
        public static extern int SignExt(int n);

        [DllImport("comet2.dll", EntryPoint = "?simone@@YAHXZ")]
        public static extern int SimOne();

        [DllImport("comet2.dll", EntryPoint = "?write_mm@@YAXHH@Z")]
        public static extern void WriteMM(int addr, int data);

        [DllImport("comet2.dll", EntryPoint = "?read_mm@@YAHH@Z")]
        public static extern int ReadMM(int addr);

        /// <summary>
        /// The path is passed as a null-terminated ANSI string, so characters outside the system
        /// code page may not reach the DLL intact.
        /// </summary>
        [DllImport("comet2.dll", EntryPoint = "?c2asm@@YAXPBD@Z", CharSet = CharSet.Ansi)]
        public static extern void C2Asm(string filename);

        [DllImport("comet2.dll", EntryPoint = "?disasm@@YAHH@Z")]
        public static extern int DisAsm(int line);

        [DllImport("comet2.dll", EntryPoint = "?free_disasm_line@@YAXH@Z")]
        public static extern void FreeDisAsmLine(int line);

        [DllImport("comet2.dll", EntryPoint = "?set_disasm_line@@YAXHQBD@Z", CharSet = CharSet.Ansi)]
        public static extern void SetDisAsmLine(int line, string data);

        /// <summary>
        /// Returned as IntPtr so the marshaller won't free the native buffer as it would for a
        /// string return; callers convert it, e.g. with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("comet2.dll", EntryPoint = "?get_disasm_line@@YAPADH@Z", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetDisAsmLine(int line);
        
        [DllImport("comet2.dll", EntryPoint = "?get_daline@@YAPADXZ")]
        public static extern IntPtr GetDALine();
    }
}
