/*
 * Builds two static lookup tables keyed by integer event id: one gives a short text for each event
 * and the other gives the category that event belongs to. Both are filled once, in the static
 * constructor, which the runtime runs before the type is first used. If the resource manager
 * instance is still null after initialization, both tables stay empty.
 */
using System.Collections;
using System.Collections.Generic;

using MiteVex.Common.Resources;

namespace MiteVex.GarlaTro.Messages.Enumerations  {
  /// <summary>
  /// Contains Net App event types
  /// </summary>
  static public class NetAppEventTypes {
    /// <summary>
    /// Set by the static constructor from the shared resource manager instance; a non-null value is
    /// the only condition under which the tables get filled.
    /// </summary>
    static private ResXManager resxMgr = null;

    /// <summary>
    /// Contains a mapping of all NetApp event ids to the corresponding event text
    /// </summary>
    static public Dictionary<int, string> Events = new Dictionary<int, string> ();
    /// <summary>
    /// Uses the same ids as Events, and each value is one of the entries of eventCategoryStrings
    /// picked by index.
    /// </summary>
    static public Dictionary<int, string> EventCategories = new Dictionary<int, string>();
    /// <summary>
    /// Starts empty; the constructor replaces it with four names, which the assignments below reach
    /// by index 0 to 3.
    /// </summary>
    static private string[] eventCategoryStrings = { };

    static public readonly Hashtable EventIds = null;

    #region Static Constructors
    static NetAppEventTypes() {
      if (resxMgr == null) {
          ResXManager.Initialize();
          resxMgr = ResXManager.ResXManagerInstance;
      }

      // When no instance is available neither table is filled, so every lookup by id finds no
      // entry.
      if (resxMgr != null) {
        eventCategoryStrings = new string[] { 
          "Logon/Logoff",
          "File Access",
          "Policy Change",
          "Account Management"
          };

        // Ids are grouped by category; an id added here also needs an entry in EventCategories
        // below to keep the two tables in step.
        Events[529]     = "Unknown user name or bad password";
        Events[530]     = "Account logon time restriction";
        Events[531]     = "Account disabled";
        Events[537]     = "Logon failed for other reasons";
        Events[538]     = "User logoff";
        Events[540]     = "Network (CIFS) logon";
        
        Events[560]     = "File object open";
        Events[563]     = "File object open for delete";
        Events[567]     = "File object access";
        
        Events[612]     = "Audit policy change";
        
        Events[624]     = "User created";
        Events[630]     = "User deleted";
        Events[635]     = "Group created";
        Events[636]     = "Security enabled local group member added";
        Events[637]     = "Security enabled local group member removed";
        Events[638]     = "Group deleted";
        
        // Index 0 is "Logon/Logoff"; for example, id 563 further down maps through index 1 to
        // "File Access".
        EventCategories[529] = eventCategoryStrings[0];
        EventCategories[530] = eventCategoryStrings[0];
        EventCategories[531] = eventCategoryStrings[0];
        EventCategories[537] = eventCategoryStrings[0];
        EventCategories[538] = eventCategoryStrings[0];
        EventCategories[540] = eventCategoryStrings[0];

        EventCategories[560] = eventCategoryStrings[1];
        EventCategories[563] = eventCategoryStrings[1];
        EventCategories[567] = eventCategoryStrings[1];

        EventCategories[612] = eventCategoryStrings[2];

        EventCategories[624] = eventCategoryStrings[3];
        EventCategories[630] = eventCategoryStrings[3];
        EventCategories[635] = eventCategoryStrings[3];
        EventCategories[636] = eventCategoryStrings[3];
        EventCategories[637] = eventCategoryStrings[3];
        EventCategories[638] = eventCategoryStrings[3];

      }
    }
    #endregion Static Constructors
  }

}
