/*
 * Creates and owns a native reader factory, initialises it with a license string and a path, and
 * produces Extractor wrappers from a file name, a byte buffer or an IGRStream. Each returned
 * Extractor owns its native object, so disposing it is separate from disposing this factory.
 * Native errors are recorded on the native side and rethrown after each call.
 */
using System;
using System.Runtime.InteropServices;

namespace WELROBEX.DocumentFilters {

public class FileReaders: System.IDisposable{
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal FileReaders(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(FileReaders obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~FileReaders() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          welrobex_docfiltersPINVOKE.delete_FileReaders(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Passes the license and path straight to the native side.
  /// </summary>
  public void Initialize(string License, string Path) {
    welrobex_docfiltersPINVOKE.FileReaders_Initialize(swigCPtr, License, Path);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

  public Extractor GetExtractor(string Filename) {
    // A zero pointer gives null rather than an Extractor wrapping nothing.
    IntPtr cPtr = welrobex_docfiltersPINVOKE.FileReaders_GetExtractor__SWIG_0(swigCPtr, Filename);
    Extractor ret = (cPtr == IntPtr.Zero) ? null : new Extractor(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// len travels separately from the array, so a caller can pass only the first len bytes of a
  /// larger buffer.
  /// </summary>
  public Extractor GetExtractor(byte[] byteArray, int len) {
    IntPtr cPtr = welrobex_docfiltersPINVOKE.FileReaders_GetExtractor__SWIG_1(swigCPtr, byteArray, len);
    Extractor ret = (cPtr == IntPtr.Zero) ? null : new Extractor(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Extractor GetExtractor(IGRStream Stream) {
    // IGRStream.getCPtr turns a null stream into a zero pointer. This wrapper does not change the
    // stream's ownership flag, so the caller still controls the stream's lifetime.
    IntPtr cPtr = welrobex_docfiltersPINVOKE.FileReaders_GetExtractor__SWIG_2(swigCPtr, IGRStream.getCPtr(Stream));
    Extractor ret = (cPtr == IntPtr.Zero) ? null : new Extractor(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string GetMemoryStatus() {
    string ret = welrobex_docfiltersPINVOKE.FileReaders_GetMemoryStatus(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Public constructor: creates a fresh native object and takes ownership of it, so Dispose or the
  /// finalizer deletes it.
  /// </summary>
  public FileReaders() : this(welrobex_docfiltersPINVOKE.new_FileReaders(), true) {
  }
}
}
