// Stand-in for the native document-filter engine behind WELROBEX.DocumentFilters (the SWIG module welrobex_docfilters,
// welrobex_docfiltersPINVOKE and IGRTime), which is outside code and not to be had here. Compiled
// into WELROBEX.documentfilters.dll because the proxies call the internal PINVOKE class.
// It is no document engine: it opens a file (or bytes, or an IGRStream) and gives plain text, UTF-8
// and UTF-16 (with a byte order mark) text back in chunks through the proxies' calls. Any other file
// is reported as the engine reports what it can't read: an Open error with the engine's error code
// (2 wrong type, 5 password for an encrypted ZIP, 1 when the file can't be opened), so TextExtractor's
// own error paths run. No sub-files or images. Handles are GCHandles of the managed objects below.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace WELROBEX.DocumentFilters {

public class welrobex_docfilters {
  public const int IGR_BODY_AND_META = 1;
}

/// <summary>The engine's date of a sub-file, in C struct tm fields.</summary>
public class IGRTime {
  private readonly DateTime _time;

  internal IGRTime(IntPtr cPtr, bool cMemoryOwn) {
    _time = welrobex_docfiltersPINVOKE.Get<DateTime?>(cPtr) ?? DateTime.MinValue;
    if (cMemoryOwn && cPtr != IntPtr.Zero) GCHandle.FromIntPtr(cPtr).Free();
  }

  public int year { get { return _time.Year - 1900; } }
  public int month { get { return _time.Month - 1; } }
  public int day { get { return _time.Day; } }
  public int hour { get { return _time.Hour; } }
  public int min { get { return _time.Minute; } }
  public int sec { get { return _time.Second; } }
}

internal class welrobex_docfiltersPINVOKE {

  public class SWIGPendingException {
    [ThreadStatic] private static Exception _pending;
    public static bool Pending { get { return _pending != null; } }
    public static void Set(Exception e) { _pending = e; }
    public static Exception Retrieve() { Exception e = _pending; _pending = null; return e; }
  }

  /// <summary>An opened document: its bytes, the detected type and the text reader.</summary>
  private class Document {
    public string Name;
    public DateTime Time;
    public Stream Source;
    public int FileType;
    public Encoding TextEncoding;
    public bool PasswordProtected;
    public StreamReader Reader;
  }

  /// <summary>The native side of an IGRStream: the director's Read and Seek.</summary>
  private class StreamObject {
    public IGRStream.SwigDelegateIGRStream_0 Read;
    public IGRStream.SwigDelegateIGRStream_1 Seek;
  }

  private class DataBuffer {
    public MemoryStream Bytes = new MemoryStream();
  }

  internal static T Get<T>(IntPtr h) {
    return h == IntPtr.Zero ? default(T) : (T)GCHandle.FromIntPtr(h).Target;
  }

  private static T Get<T>(HandleRef h) where T : class {
    T o = Get<T>(h.Handle);
    if (o == null) throw new ApplicationException("Invalid handle, error code 14");
    return o;
  }

  private static IntPtr New(object o) { return GCHandle.ToIntPtr(GCHandle.Alloc(o)); }

  private static void Delete(HandleRef h) {
    if (h.Handle == IntPtr.Zero) return;
    GCHandle g = GCHandle.FromIntPtr(h.Handle);
    Document d = g.Target as Document;
    if (d != null) Close(d);
    g.Free();
  }

  /// <summary>Runs a call as the native side does: a failure is left pending for the proxy.</summary>
  private static T Call<T>(Func<T> f) {
    try { return f(); }
    catch (Exception e) { SWIGPendingException.Set(e is ApplicationException ? e : new ApplicationException(e.Message, e)); return default(T); }
  }

  private static void Call(Action f) { Call<object>(() => { f(); return null; }); }

  private static ApplicationException OpenError(int code) {
    return new ApplicationException("Error opening document, error code " + code);
  }

  /// <summary>Sniffs the first 4 KB: byte order marks, an encrypted ZIP entry, binary bytes.</summary>
  private static Document Load(Stream s, string name, DateTime time) {
    Document d = new Document { Name = name, Time = time, Source = s };
    byte[] b = new byte[4096];
    int n = 0, r;
    while (n < b.Length && (r = s.Read(b, n, b.Length - n)) > 0) n += r;
    s.Position = 0;
    if (n >= 2 && ((b[0] == 0xFF && b[1] == 0xFE) || (b[0] == 0xFE && b[1] == 0xFF))) {
      d.FileType = 75; d.TextEncoding = b[0] == 0xFF ? Encoding.Unicode : Encoding.BigEndianUnicode;
    } else if (n >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) {
      d.FileType = 74; d.TextEncoding = Encoding.UTF8;
    } else if (n >= 8 && b[0] == 'P' && b[1] == 'K' && b[2] == 3 && b[3] == 4) {
      d.FileType = 59; d.PasswordProtected = (b[6] & 1) != 0;
    } else {
      int control = 0, high = 0;
      for (int i = 0; i < n; i++) {
        if (b[i] == 0 || (b[i] < 0x20 && b[i] != '\t' && b[i] != '\n' && b[i] != '\r' && b[i] != '\f' && b[i] != 0x1B)) control++;
        if (b[i] >= 0x80) high++;
      }
      if (control * 10 <= n && Array.IndexOf(b, (byte)0, 0, n) < 0) {
        bool utf8 = high > 0 && IsUtf8(b, n);
        d.FileType = utf8 ? 74 : 2;
        d.TextEncoding = utf8 || high == 0 ? Encoding.UTF8 : Encoding.GetEncoding(28591);
      }
    }
    return d;
  }

  private static bool IsUtf8(byte[] b, int n) {
    // Not flushed: a character cut at the end of the sample is no error.
    try { new UTF8Encoding(false, true).GetDecoder().GetCharCount(b, 0, n, false); return true; }
    catch (DecoderFallbackException) { return false; }
  }

  private static Document LoadFile(string filename) {
    FileStream fs;
    try { fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); }
    catch (Exception) { throw OpenError(1); }
    return Load(fs, Path.GetFileName(filename), File.GetLastWriteTime(filename));
  }

  private static void Close(Document d) {
    if (d.Reader != null) d.Reader.Dispose();
    d.Reader = null;
    d.Source.Dispose();
  }

  private static string Hash(Document d, HashAlgorithm h) {
    long pos = d.Source.Position;
    d.Source.Position = 0;
    byte[] hash = h.ComputeHash(d.Source);
    d.Source.Position = pos;
    return BitConverter.ToString(hash).Replace("-", "");
  }

  public static IntPtr new_FileReaders() { return New(new object()); }
  public static void delete_FileReaders(HandleRef jarg1) { Delete(jarg1); }
  public static void FileReaders_Initialize(HandleRef jarg1, string License, string Path) { }

  public static IntPtr FileReaders_GetExtractor__SWIG_0(HandleRef jarg1, string Filename) {
    return Call(() => New(LoadFile(Filename)));
  }

  public static IntPtr FileReaders_GetExtractor__SWIG_1(HandleRef jarg1, byte[] byteArray, int len) {
    return Call(() => New(Load(new MemoryStream(byteArray, 0, len, false), "", DateTime.Now)));
  }

  /// <summary>Reads the whole stream through the director's Read, 64 KB at a time.</summary>
  public static IntPtr FileReaders_GetExtractor__SWIG_2(HandleRef jarg1, HandleRef Stream) {
    return Call(() => {
      StreamObject so = Get<StreamObject>(Stream);
      DataBuffer buffer = new DataBuffer();
      IntPtr data = New(buffer);
      try {
        if (so.Read != null) {
          if (so.Seek != null) so.Seek(0, 0);
          while (so.Read(65536, data) > 0) { }
        }
      } finally { GCHandle.FromIntPtr(data).Free(); }
      buffer.Bytes.Position = 0;
      return New(Load(buffer.Bytes, "", DateTime.Now));
    });
  }

  public static string FileReaders_GetMemoryStatus(HandleRef jarg1) {
    return string.Format("Memory status: managed heap {0} bytes", GC.GetTotalMemory(false));
  }

  public static void delete_Extractor(HandleRef jarg1) { Delete(jarg1); }

  public static void Extractor_Close(HandleRef jarg1) { Call(() => Close(Get<Document>(jarg1))); }

  public static void Extractor_Open__SWIG_0(HandleRef jarg1, int flags, string options) { Extractor_Open__SWIG_1(jarg1, flags); }

  public static void Extractor_Open__SWIG_1(HandleRef jarg1, int flags) {
    Call(() => {
      Document d = Get<Document>(jarg1);
      if (d.PasswordProtected) throw OpenError(5);
      if (d.TextEncoding == null) throw OpenError(2);
      d.Source.Position = 0;
      d.Reader = new StreamReader(d.Source, d.TextEncoding, true, 65536, true);
    });
  }

  public static int Extractor_getFileType(HandleRef jarg1) { return Call(() => Get<Document>(jarg1).FileType); }
  public static bool Extractor_getSupportsText(HandleRef jarg1) { return Call(() => Get<Document>(jarg1).TextEncoding != null); }
  public static bool Extractor_getSupportsSubFiles(HandleRef jarg1) { return false; }
  public static bool Extractor_getSupportsHTML(HandleRef jarg1) { return false; }

  public static bool Extractor_getEOF(HandleRef jarg1) {
    return Call(() => {
      Document d = Get<Document>(jarg1);
      if (d.Reader == null) throw new ApplicationException("Error processing document: not open, error code 13");
      return d.Reader.EndOfStream;
    });
  }

  public static string Extractor_GetText(HandleRef jarg1, uint maxLength) {
    return Call(() => {
      Document d = Get<Document>(jarg1);
      if (d.Reader == null) throw new ApplicationException("Error processing document: not open, error code 13");
      char[] buf = new char[Math.Min(maxLength, 1u << 20)];
      int n = d.Reader.Read(buf, 0, buf.Length);
      return new string(buf, 0, n);
    });
  }

  public static void Extractor_SaveTo(HandleRef jarg1, string filename) {
    Call(() => {
      Document d = Get<Document>(jarg1);
      long pos = d.Source.Position;
      d.Source.Position = 0;
      using (FileStream fs = File.Create(filename)) d.Source.CopyTo(fs);
      d.Source.Position = pos;
    });
  }

  public static string Extractor_getHashMD5(HandleRef jarg1) { return Call(() => Hash(Get<Document>(jarg1), MD5.Create())); }
  public static string Extractor_getHashSHA1(HandleRef jarg1) { return Call(() => Hash(Get<Document>(jarg1), SHA1.Create())); }
  public static IntPtr Extractor_GetFirstSubFile(HandleRef jarg1) { return IntPtr.Zero; }
  public static IntPtr Extractor_GetNextSubFile(HandleRef jarg1) { return IntPtr.Zero; }
  public static IntPtr Extractor_GetFirstImage(HandleRef jarg1) { return IntPtr.Zero; }
  public static IntPtr Extractor_GetNextImage(HandleRef jarg1) { return IntPtr.Zero; }

  // A sub-file is a Document too; the engine here hands none out, but the calls work on one.
  public static IntPtr SubFile_SWIGUpcast(IntPtr jarg1) { return jarg1; }
  public static void delete_SubFile(HandleRef jarg1) { }
  public static string SubFile_getID(HandleRef jarg1) { return Call(() => Get<Document>(jarg1).Name); }
  public static string SubFile_getName(HandleRef jarg1) { return Call(() => Get<Document>(jarg1).Name); }
  public static IntPtr SubFile_getFileDate(HandleRef jarg1) { return Call(() => New((DateTime?)Get<Document>(jarg1).Time)); }
  public static long SubFile_getFileSize(HandleRef jarg1) { return Call(() => Get<Document>(jarg1).Source.Length); }
  public static void SubFile_CopyTo(HandleRef jarg1, string filename) { Extractor_SaveTo(jarg1, filename); }

  public static IntPtr new_IGRStream() { return New(new StreamObject()); }
  public static void delete_IGRStream(HandleRef jarg1) { Delete(jarg1); }

  public static void IGRStream_director_connect(HandleRef jarg1, IGRStream.SwigDelegateIGRStream_0 delegate0, IGRStream.SwigDelegateIGRStream_1 delegate1) {
    StreamObject so = Get<StreamObject>(jarg1.Handle);
    so.Read = delegate0;
    so.Seek = delegate1;
  }

  // The base class's own Read and Seek: an IGRStream that overrides neither has no data.
  public static uint IGRStream_Read(HandleRef jarg1, uint Size, HandleRef Dest) { return 0; }
  public static uint IGRStream_ReadSwigExplicitIGRStream(HandleRef jarg1, uint Size, HandleRef Dest) { return 0; }
  public static uint IGRStream_Seek(HandleRef jarg1, long Offset, int Origin) { return 0; }
  public static uint IGRStream_SeekSwigExplicitIGRStream(HandleRef jarg1, long Offset, int Origin) { return 0; }

  public static void delete_IGRStream_Data(HandleRef jarg1) { Delete(jarg1); }

  public static void IGRStream_Data_write(HandleRef jarg1, byte[] byteArray, int len) {
    Get<DataBuffer>(jarg1.Handle).Bytes.Write(byteArray, 0, len);
  }
}
}
