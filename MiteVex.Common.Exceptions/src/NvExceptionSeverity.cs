/*
 * Severity levels returned by NvException.Severity, with kInvalid when its code fits no band.
 */
namespace MiteVex.Common.Exceptions {

   /// <summary>
   /// Mitevex Enums
   /// </summary>
   public enum NvExceptionSeverity {
      kInvalid     =   -1,
      kFatal       =    0,
      kError       =    1,
      kWarning     =    2,
      kInformational = 3,
      kDebug       =    4
   }
}
