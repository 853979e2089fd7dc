/*
 * Wraps a native extractor object so callers can open a document, query its type and capabilities,
 * read its text, save or hash it, and walk its embedded subfiles and images. Each method passes
 * the stored handle to a native entry point, then rethrows any exception the native side left
 * pending. A native failure therefore surfaces as a managed throw once the call returns. Instances
 * come from FileReaders.GetExtractor, which gives this wrapper ownership of the native object, so
 * Dispose frees it once.
 */
using System;
using System.Runtime.InteropServices;

namespace WELROBEX.DocumentFilters {

public class Extractor: System.IDisposable{
  /// <summary>
  /// Native pointer kept in a HandleRef so this wrapper stays reachable for the length of each
  /// native call. Dispose zeroes it, after which calls pass a null pointer instead of a freed one.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native object. It is cleared before the delete, so a
  /// second Dispose cannot delete the object twice.
  /// </summary>
  protected bool swigCMemOwn;

  internal Extractor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Maps a null wrapper to a zero handle, so native callers receive a null pointer rather than the
  /// method throwing a NullReferenceException.
  /// </summary>
  internal static HandleRef getCPtr(Extractor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Finalizer path: releases the native object when the caller never called Dispose.
  /// </summary>
  ~Extractor() {
    Dispose();
  }

  /// <summary>
  /// Repeated calls are harmless: after the first run the handle is zero and the body is skipped.
  /// The lock serialises concurrent Dispose calls. A non-owning wrapper only drops its pointer and
  /// never deletes the native object.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          welrobex_docfiltersPINVOKE.delete_Extractor(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Stops the finalizer from running Dispose again after an explicit call.
      GC.SuppressFinalize(this);
    }
  }

  public void Close() {
    welrobex_docfiltersPINVOKE.Extractor_Close(swigCPtr);
    // Native errors are recorded rather than thrown across the boundary. This check turns a
    // recorded error into a managed exception, and every method below repeats it.
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Forwards the flags plus an option string. The overload below sends only the flags.
  /// </summary>
  public void Open(int flags, string options) {
    welrobex_docfiltersPINVOKE.Extractor_Open__SWIG_0(swigCPtr, flags, options);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

  public void Open(int flags) {
    welrobex_docfiltersPINVOKE.Extractor_Open__SWIG_1(swigCPtr, flags);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

  public int getFileType() {
    int ret = welrobex_docfiltersPINVOKE.Extractor_getFileType(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool getSupportsText() {
    bool ret = welrobex_docfiltersPINVOKE.Extractor_getSupportsText(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool getSupportsSubFiles() {
    bool ret = welrobex_docfiltersPINVOKE.Extractor_getSupportsSubFiles(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool getSupportsHTML() {
    bool ret = welrobex_docfiltersPINVOKE.Extractor_getSupportsHTML(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool getEOF() {
    bool ret = welrobex_docfiltersPINVOKE.Extractor_getEOF(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// maxLength is forwarded unchanged as the limit for the string returned by this call.
  /// </summary>
  public string GetText(uint maxLength) {
    string ret = welrobex_docfiltersPINVOKE.Extractor_GetText(swigCPtr, maxLength);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SaveTo(string filename) {
    welrobex_docfiltersPINVOKE.Extractor_SaveTo(swigCPtr, filename);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

  public string getHashMD5() {
    string ret = welrobex_docfiltersPINVOKE.Extractor_getHashMD5(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string getHashSHA1() {
    string ret = welrobex_docfiltersPINVOKE.Extractor_getHashSHA1(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns null when the native side returns a zero pointer. Otherwise the SubFile is created
  /// with the ownership flag set, so disposing it deletes that native object.
  /// </summary>
  public SubFile GetFirstSubFile() {
    IntPtr cPtr = welrobex_docfiltersPINVOKE.Extractor_GetFirstSubFile(swigCPtr);
    SubFile ret = (cPtr == IntPtr.Zero) ? null : new SubFile(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes no position argument, so the iteration state lives on the native side between the First
  /// and Next calls. A zero pointer again yields null.
  /// </summary>
  public SubFile GetNextSubFile() {
    IntPtr cPtr = welrobex_docfiltersPINVOKE.Extractor_GetNextSubFile(swigCPtr);
    SubFile ret = (cPtr == IntPtr.Zero) ? null : new SubFile(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Images use the same first/next pattern as subfiles, with the same null-on-zero result and
  /// ownership.
  /// </summary>
  public SubFile GetFirstImage() {
    IntPtr cPtr = welrobex_docfiltersPINVOKE.Extractor_GetFirstImage(swigCPtr);
    SubFile ret = (cPtr == IntPtr.Zero) ? null : new SubFile(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public SubFile GetNextImage() {
    IntPtr cPtr = welrobex_docfiltersPINVOKE.Extractor_GetNextImage(swigCPtr);
    SubFile ret = (cPtr == IntPtr.Zero) ? null : new SubFile(cPtr, true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}
}
