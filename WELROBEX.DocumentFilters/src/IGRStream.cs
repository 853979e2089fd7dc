/*
 * Lets managed subclasses supply Read and Seek for a native stream through callback delegates. The
 * public constructor creates the native object, then uses reflection to find which of the two
 * methods a subclass overrides. It registers delegates only for those and passes null for the
 * rest. Native callbacks arrive through SwigDirectorRead and SwigDirectorSeek, which wrap the raw
 * destination pointer in a non-owning IGRStream_Data before calling the overridable method.
 */
using System.Runtime.InteropServices;
using System;
namespace WELROBEX.DocumentFilters {

public class IGRStream: System.IDisposable{
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// The delegates are held in fields so the garbage collector cannot reclaim them while native
  /// code still holds their function pointers.
  /// </summary>
  private SwigDelegateIGRStream_0 swigDelegate0;
  private SwigDelegateIGRStream_1 swigDelegate1;

  internal IGRStream(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(IGRStream obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~IGRStream() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          welrobex_docfiltersPINVOKE.delete_IGRStream(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

/// <summary>
/// Chooses the explicit native entry when the runtime type overrides Read, and the plain entry
/// otherwise.
/// </summary>
public virtual uint Read(uint Size, IGRStream_Data Dest) {
  return SwigDerivedClassHasMethod("Read", swigMethodTypes0)
    ? welrobex_docfiltersPINVOKE.IGRStream_ReadSwigExplicitIGRStream(swigCPtr, Size, IGRStream_Data.getCPtr(Dest))
    : welrobex_docfiltersPINVOKE.IGRStream_Read(swigCPtr, Size, IGRStream_Data.getCPtr(Dest));
}

public virtual uint Seek(long Offset, int Origin) {
  return SwigDerivedClassHasMethod("Seek", swigMethodTypes1)
    ? welrobex_docfiltersPINVOKE.IGRStream_SeekSwigExplicitIGRStream(swigCPtr, Offset, Origin)
    : welrobex_docfiltersPINVOKE.IGRStream_Seek(swigCPtr, Offset, Origin);
}

  public IGRStream() : this(welrobex_docfiltersPINVOKE.new_IGRStream(), true) {
    SwigDirectorConnect();
  }

  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Read", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateIGRStream_0(SwigDirectorRead);
    if (SwigDerivedClassHasMethod("Seek", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateIGRStream_1(SwigDirectorSeek);
    // Unset fields stay null, so the native side receives null for any method the subclass did not
    // override.
    welrobex_docfiltersPINVOKE.IGRStream_director_connect(swigCPtr, swigDelegate0, swigDelegate1);
  }

  /// <summary>
  /// Looks up the method by exact parameter types on the runtime type. The declaring type is
  /// IGRStream itself unless a subclass overrides it. Example: a subclass overriding only Seek
  /// yields false for Read and true for Seek.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(IGRStream));
    return hasDerivedMethod;
  }

  private uint SwigDirectorRead(uint Size, IntPtr Dest) {
    // Dest is wrapped with ownership false, so disposing or finalising this wrapper never deletes
    // the native buffer. A zero pointer becomes null.
    return Read(Size, (Dest == IntPtr.Zero) ? null : new IGRStream_Data(Dest, false));
  }

  private uint SwigDirectorSeek(long Offset, int Origin) {
    return Seek(Offset, Origin);
  }

  public delegate uint SwigDelegateIGRStream_0(uint Size, IntPtr Dest);
  public delegate uint SwigDelegateIGRStream_1(long Offset, int Origin);

  /// <summary>
  /// These type lists must match the Read and Seek signatures exactly for the reflection lookup to
  /// find the override.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] { typeof(uint), typeof(IGRStream_Data) };
  private static Type[] swigMethodTypes1 = new Type[] { typeof(long), typeof(int) };
}
}
