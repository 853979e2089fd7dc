/*
 * Wraps a native sub-file object in a managed class that exposes its ID, name, size and timestamp,
 * and can copy its contents to a path. Each accessor calls the native function, then rethrows any
 * exception the native side left pending. The base class gets the upcast pointer, while this class
 * keeps its own pointer. Dispose frees the native object only if this instance owns it.
 */
namespace WELROBEX.DocumentFilters {

using System;
using System.Runtime.InteropServices;

public class SubFile : Extractor {
  private HandleRef swigCPtr;

    internal SubFile(IntPtr cPtr, bool cMemoryOwn) : base(welrobex_docfiltersPINVOKE.SubFile_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(SubFile obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
    // failing here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~SubFile() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          // Ownership is cleared before deleting so that a repeated Dispose, including the one
          // from the finalizer, cannot delete the object twice.
          swigCMemOwn = false;
          welrobex_docfiltersPINVOKE.delete_SubFile(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public System.DateTime getFileTime(){
    IGRTime it = getFileDate();
    // The native fields count years from 1900 and months from zero, so year 124 with month 0
    // becomes 2024 and 1. Out-of-range fields make the DateTime constructor throw.
    System.DateTime dt = new System.DateTime(it.year+1900, it.month+1, it.day, it.hour, it.min, it.sec);
    
    return dt;
  }
  public string getID() {
    string ret = welrobex_docfiltersPINVOKE.SubFile_getID(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string getName() {
    string ret = welrobex_docfiltersPINVOKE.SubFile_getName(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private IGRTime getFileDate() {
    // Passing true makes the IGRTime wrapper own the returned native time and free it.
    IGRTime ret = new IGRTime(welrobex_docfiltersPINVOKE.SubFile_getFileDate(swigCPtr), true);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public long getFileSize() {
    long ret = welrobex_docfiltersPINVOKE.SubFile_getFileSize(swigCPtr);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void CopyTo(string filename) {
    welrobex_docfiltersPINVOKE.SubFile_CopyTo(swigCPtr, filename);
    if (welrobex_docfiltersPINVOKE.SWIGPendingException.Pending) throw welrobex_docfiltersPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
