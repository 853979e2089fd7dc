/*
 * Wraps a native destination buffer that Read implementations fill by calling write with managed
 * bytes. Wrappers created for callbacks do not own the buffer, so Dispose only clears the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace WELROBEX.DocumentFilters {

public class IGRStream_Data: System.IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal IGRStream_Data(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(IGRStream_Data obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~IGRStream_Data() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          welrobex_docfiltersPINVOKE.delete_IGRStream_Data(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Hands byteArray and the count len to the native write. A Read override can therefore send just
  /// the bytes it filled in a larger reusable array.
  /// </summary>
  public void write(byte[] byteArray, int len) {
    welrobex_docfiltersPINVOKE.IGRStream_Data_write(swigCPtr, byteArray, len);
  }
}
}
