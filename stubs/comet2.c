/* Stand-in for comet2.dll: real machine state, but only LD, ST, ADDA, RET, START, END, DC and DS.
 * Built by tcc, as GNU ld refuses the @ in decorated names; no pointers in tables (tcc on arm64). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define Normal 0x10000
#define Illegal (-1)

static unsigned short mm[65536], gr[8], sp, pr;
static int fr, defaddr, nlab, laddr[1024];
static char *line[0x10000], daline[64], lname[1024][64];
static char ops[8][6] = {"LD", "ST", "ADDA", "RET", "START", "END", "DC", "DS"};
static int code[4] = {0x1000, 0x1100, 0x2000, 0x8100};

void init_page(int p) __asm__("?init_page@@YAXH@Z") { memset(mm + p * 256, 0, 256 * sizeof *mm); }
void free_disasm_line(int l) __asm__("?free_disasm_line@@YAXH@Z") { free(line[l]); line[l] = 0; }
void init_disasm_line(void) __asm__("?init_disasm_line@@YAXXZ")
{
    for (int l = 0; l < 0x10000; l++)
        free_disasm_line(l);
}
void init_main_memory(void) __asm__("?init_main_memory@@YAXXZ") { memset(mm, 0, sizeof mm); }
void init_gr(void) __asm__("?init_gr@@YAXXZ") { memset(gr, 0, sizeof gr); }
void init_reg(int pc) __asm__("?init_reg@@YAXH@Z") { pr = pc; sp = fr = 0; }
int get_gr(int n) __asm__("?get_gr@@YAHH@Z") { return gr[n]; }
int get_sp(void) __asm__("?get_sp@@YAHXZ") { return sp; }
int get_pr(void) __asm__("?get_pr@@YAHXZ") { return pr; }
int get_fr(void) __asm__("?get_fr@@YAHXZ") { return fr; }
void set_gr(int n, int v) __asm__("?set_gr@@YAXHH@Z") { gr[n] = v; }
void set_sp(int v) __asm__("?set_sp@@YAXH@Z") { sp = v; }
void set_pr(int v) __asm__("?set_pr@@YAXH@Z") { pr = v; }
void set_fr(int o, int s, int z) __asm__("?set_fr@@YAXHHH@Z") { fr = o * 4 + s * 2 + z; }
_Bool is_valid_start_label(void) __asm__("?is_valid_start_label@@YA_NXZ") { return defaddr >= 0; }
int get_defaddr(void) __asm__("?get_defaddr@@YAHXZ") { return defaddr; }
int signext(int n) __asm__("?signext@@YAHH@Z") { return (short)n; }
void write_mm(int a, int d) __asm__("?write_mm@@YAXHH@Z") { mm[a] = d; }
int read_mm(int a) __asm__("?read_mm@@YAHH@Z") { return mm[a]; }

/* Index of w in code, 4 if unknown. */
static int decode(int w)
{
    int m = 0;
    while (m < 4 && code[m] != (w & 0xff8f))
        m++;
    return m;
}

/* -1 for an undefined label. */
static int val(char *s)
{
    if (*s >= '0' && *s <= '9' || *s == '-')
        return atoi(s) & 0xffff;
    for (int i = 0; i < nlab; i++)
        if (!strcmp(lname[i], s))
            return laddr[i];
    return -1;
}

int simone(void) __asm__("?simone@@YAHXZ")
{
    int w = mm[pr], r = w >> 4 & 7, adr = mm[pr + 1 & 0xffff], m = decode(w);
    int v = (m == 2 ? (short)gr[r] : 0) + (short)mm[adr];
    if (m > 3)
        return Illegal;
    if (m == 3)
        pr = mm[sp++];
    else if (m == 1)
        mm[adr] = gr[r];
    else
    {
        gr[r] = v;
        fr = (v < -32768 || v > 32767) * 4 + (gr[r] >> 15) * 2 + !gr[r];
    }
    if (m < 3)
        pr += 2;
    return Normal;
}

void c2asm(const char *f) __asm__("?c2asm@@YAXPBD@Z")
{
    FILE *fp = fopen(f, "r");
    char b[256];
    int a, m, ok = 1;
    defaddr = -1;
    if (!fp)
        return;
    nlab = defaddr = 0;
    for (int pass = 0; pass < 2 && ok; pass++)
        for (rewind(fp), a = 0; ok && fgets(b, sizeof b, fp);)
        {
            b[strcspn(b, ";")] = 0;
            char w[4][64] = {""};
            int k = *b > ' ', r = 0, v;
            if (sscanf(b, "%63s%63s%63s", w[0], w[1], w[2]) <= k)
                continue;
            if (k && !pass)
            {
                strcpy(lname[nlab], w[0]);
                laddr[nlab++] = a;
            }
            for (m = 0; m < 8 && strcmp(ops[m], w[k]); m++);
            char *x = w[k + 1];
            ok = m < 8;
            if (m < 3)
                sscanf(w[k + 1], "GR%d,%63s", &r, x = w[3]);
            if (m < 4)
                mm[a++] = code[m] | r << 4;
            if (m < 3 || m == 6)
            {
                mm[a++] = v = val(x);
                ok = !pass || v >= 0;
            }
            if (m == 4)
                defaddr = *x ? val(x) : a;
            if (m == 7)
                a += atoi(x);
        }
    fclose(fp);
    defaddr = ok ? defaddr : -1;
}

int disasm(int a) __asm__("?disasm@@YAHH@Z")
{
    int w = mm[a], m = decode(w);
    if (m < 3)
        sprintf(daline, "%s GR%d,#%04X", ops[m], w >> 4 & 7, mm[a + 1 & 0xffff]);
    else
        sprintf(daline, m == 3 ? "RET" : "DC #%04X", w);
    return m < 3 ? 2 : 1;
}

void set_disasm_line(int l, const char *s) __asm__("?set_disasm_line@@YAXHQBD@Z")
{
    free(line[l]);
    line[l] = strdup(s);
}
char *get_disasm_line(int l) __asm__("?get_disasm_line@@YAPADH@Z") { return line[l]; }
char *get_daline(void) __asm__("?get_daline@@YAPADXZ") { return daline; }
