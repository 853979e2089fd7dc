// Stand-in for the native SWIG module pcre_cpp (PCRECpp and pcre_cppPINVOKE) that PCRECS
// wraps: the members that PCRECS and pcre_cpp.cs call, over Debian's 16-bit PCRE library
// (libpcre16.so.3, package libpcre16-3) through DllImport. Subjects are UTF-16 as .NET strings
// are, so match offsets are string indices, also for non-ASCII text.
using System;
using System.Runtime.InteropServices;

internal class pcre_cppPINVOKE
{
    internal const string Lib = "libpcre16.so.3";
    internal const int PCRE_UTF16 = 0x800, PCRE_ANCHORED = 0x10, PCRE_NOTEMPTY_ATSTART = 0x10000000;
    internal const int PCRE_ERROR_NOMATCH = -1;
    internal const int PCRE_INFO_CAPTURECOUNT = 2, PCRE_INFO_NAMEENTRYSIZE = 7, PCRE_INFO_NAMECOUNT = 8, PCRE_INFO_NAMETABLE = 9;

    [DllImport(Lib)]
    internal static extern IntPtr pcre16_compile([MarshalAs(UnmanagedType.LPWStr)] string pattern, int options, out IntPtr errptr, out int erroffset, IntPtr tableptr);

    [DllImport(Lib)]
    internal static extern IntPtr pcre16_study(IntPtr code, int options, out IntPtr errptr);

    [DllImport(Lib)]
    internal static extern void pcre16_free_study(IntPtr extra);

    [DllImport(Lib)]
    internal static extern int pcre16_fullinfo(IntPtr code, IntPtr extra, int what, out int where);

    [DllImport(Lib, EntryPoint = "pcre16_fullinfo")]
    internal static extern int pcre16_fullinfo_ptr(IntPtr code, IntPtr extra, int what, out IntPtr where);

    [DllImport(Lib)]
    internal static extern int pcre16_exec(IntPtr code, IntPtr extra, IntPtr subject, int length, int startoffset, int options, [Out] int[] ovector, int ovecsize);

    // The library's default pcre16_free is the C library's free.
    [DllImport("libc", EntryPoint = "free")]
    internal static extern void free(IntPtr p);

    // PCRE's own limit on the number of capturing groups.
    internal static int MAX_GROUPS_get()
    {
        return 65535;
    }
}

public class PCRECpp : IDisposable
{
    private IntPtr code, extra, subject;
    private string text, errorText;
    private int errorOffset, length, retCode, groups;
    private int[] ovector;
    private bool matched;

    ~PCRECpp()
    {
        Dispose();
    }

    public void Dispose()
    {
        Free();
        FreeSubject();
        GC.SuppressFinalize(this);
    }

    private void Free()
    {
        if (extra != IntPtr.Zero) pcre_cppPINVOKE.pcre16_free_study(extra);
        if (code != IntPtr.Zero) pcre_cppPINVOKE.free(code);
        code = extra = IntPtr.Zero;
    }

    private void FreeSubject()
    {
        if (subject != IntPtr.Zero) Marshal.FreeHGlobal(subject);
        subject = IntPtr.Zero;
        text = null;
    }

    /// <summary>Compiles in UTF-16 mode with the PCRE option bits given; false on a syntax error.</summary>
    public bool Compile(string expression, int options)
    {
        Free();
        FreeSubject();
        IntPtr err;
        code = pcre_cppPINVOKE.pcre16_compile(expression, options | pcre_cppPINVOKE.PCRE_UTF16, out err, out errorOffset, IntPtr.Zero);
        errorText = err == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(err);
        if (code == IntPtr.Zero)
            return false;
        int captures;
        pcre_cppPINVOKE.pcre16_fullinfo(code, IntPtr.Zero, pcre_cppPINVOKE.PCRE_INFO_CAPTURECOUNT, out captures);
        groups = captures + 1;
        ovector = new int[groups * 3];
        return true;
    }

    public string ErrorDescription() { return errorText; }

    public int ErrorPosition() { return errorOffset; }

    /// <summary>Number of groups, the whole match (group 0) included.</summary>
    public int GroupsCount() { return groups; }

    public int NamesCount()
    {
        int count;
        pcre_cppPINVOKE.pcre16_fullinfo(code, IntPtr.Zero, pcre_cppPINVOKE.PCRE_INFO_NAMECOUNT, out count);
        return count;
    }

    // Each name-table entry is NAMEENTRYSIZE 16-bit units: the group number, then the name.
    private IntPtr NameEntry(int i)
    {
        int size;
        IntPtr table;
        pcre_cppPINVOKE.pcre16_fullinfo(code, IntPtr.Zero, pcre_cppPINVOKE.PCRE_INFO_NAMEENTRYSIZE, out size);
        pcre_cppPINVOKE.pcre16_fullinfo_ptr(code, IntPtr.Zero, pcre_cppPINVOKE.PCRE_INFO_NAMETABLE, out table);
        return table + i * size * 2;
    }

    /// <summary>Group number of the i-th named entry.</summary>
    public int GetNameIndex(int i)
    {
        return (ushort)Marshal.ReadInt16(NameEntry(i));
    }

    /// <summary>Name in the i-th named entry.</summary>
    public string GetName(int i)
    {
        return Marshal.PtrToStringUni(NameEntry(i) + 2);
    }

    public void Optimized()
    {
        IntPtr err;
        if (extra == IntPtr.Zero)
            extra = pcre_cppPINVOKE.pcre16_study(code, 0, out err);
    }

    public bool CanMatch() { return code != IntPtr.Zero; }

    public bool CanMatchNext() { return text != null; }

    /// <summary>Looks for the first match in the first len characters of text.</summary>
    public bool Match(string text, int len)
    {
        FreeSubject();
        this.text = text;
        length = len;
        subject = Marshal.StringToHGlobalUni(text);
        return Exec(0, 0);
    }

    /// <summary>Looks for the next match after the last one; an empty match moves on one character.</summary>
    public bool MatchNext()
    {
        if (!matched)
            return false;
        int start = ovector[0], end = ovector[1];
        if (start != end)
            return Exec(end, 0);
        if (Exec(end, pcre_cppPINVOKE.PCRE_NOTEMPTY_ATSTART | pcre_cppPINVOKE.PCRE_ANCHORED) || GetError())
            return matched;
        if (end >= length)
            return false;
        int next = end + (char.IsHighSurrogate(text[end]) && end + 1 < length ? 2 : 1);
        return Exec(next, 0);
    }

    private bool Exec(int start, int options)
    {
        retCode = pcre_cppPINVOKE.pcre16_exec(code, extra, subject, length, start, options, ovector, ovector.Length);
        matched = retCode >= 0;
        return matched;
    }

    /// <summary>True when the last match failed with an engine error rather than no match.</summary>
    public bool GetError() { return retCode < 0 && retCode != pcre_cppPINVOKE.PCRE_ERROR_NOMATCH; }

    public int GetRetCode() { return retCode; }

    public int GetMatchStart(int group) { return Set(group) ? ovector[2 * group] : -1; }

    public int GetMatchEnd(int group) { return Set(group) ? ovector[2 * group + 1] : -1; }

    public int GetMatchLength(int group) { return Set(group) ? ovector[2 * group + 1] - ovector[2 * group] : 0; }

    public string GetMatch(int group, int len) { return text.Substring(ovector[2 * group], len); }

    private bool Set(int group)
    {
        return matched && group < retCode && ovector[2 * group] >= 0;
    }
}
