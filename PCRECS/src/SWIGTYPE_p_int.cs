/*
 * Holds a native int pointer in a HandleRef; getCPtr gives callers that handle, or a zero handle
 * when the wrapper itself is null.
 */
using System;
using System.Runtime.InteropServices;

public class SWIGTYPE_p_int
{
    private HandleRef swigCPtr;

    internal SWIGTYPE_p_int(IntPtr cPtr, bool futureUse)
    {
        swigCPtr = new HandleRef(this, cPtr);
    }

    protected SWIGTYPE_p_int()
    {
        swigCPtr = new HandleRef(null, IntPtr.Zero);
    }

    internal static HandleRef getCPtr(SWIGTYPE_p_int obj)
    {
        if (obj != null)
            return obj.swigCPtr;
        return new HandleRef(null, IntPtr.Zero);
    }
}
