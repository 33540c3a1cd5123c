using System;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
  /// <summary>
  /// CLIENT_GUID is created once per process, so it changes with every start.
  /// </summary>
  public class cConstants
  {
    /// <summary>
    /// New client identifier each time the client is started up.
    /// </summary>
    public static readonly Guid CLIENT_GUID = Guid.NewGuid();

    /// <summary>
    /// Sub-Zip-Directory that contains all client-indipendent files (e.g. settings)
    /// </summary>
    public const string GLOBAL_SUBDIR = "global";

    /// <summary>
    /// Supported zip entry versions
    /// </summary>
    public const string VERSION_1_0 = "1_0";
    /// <summary>
    /// Versions appear in entry names after "_v" and are compared as text; LAST_VERSION has to
    /// follow any added version.
    /// </summary>
    public const string VERSION_1_5 = "1_5";
    public const string VERSION_1_6 = "1_6";
    public const string VERSION_1_7 = "1_7";
    public const string LAST_VERSION = VERSION_1_7;

    /// <summary>
    /// Prefixes start the entry names and the lookup patterns, so renaming one leaves existing
    /// entries unfound.
    /// </summary>
    public class cZipEntryPrefix
    {
      /// <summary>
      /// Event
      /// </summary>
      public const string EVENT = "EVT";
      /// <summary>
      /// Patient
      /// </summary>
      public const string PATIENT = "patient";
      /// <summary>
      /// Device mapping
      /// </summary>
      public const string DEVICE_MAPPINGS = "devices";
      /// <summary>
      /// Event types
      /// </summary>
      public const string EVENT_TYPES = "eventtypes";
      /// <summary>
      /// cBoluscalc settings
      /// </summary>
      public const string BOLUSCALC_SETTINGS = "boluscalc_settings";
      /// <summary>
      /// Device reaout
      /// </summary>
      public const string DEVICE_READOUT = "devicereadout";
      /// <summary>
      /// System settings
      /// </summary>
      public const string GLOBAL_SETTINGS = "globalsettings";
      /// <summary>
      /// User settings
      /// </summary>
      public const string SETTINGS = "settings";
      /// <summary>
      /// Distributors
      /// </summary>
      public const string DISTRIBUTORS = "distributors";
      /// <summary>
      /// device types
      /// </summary>
      public const string DEVICE_TYPES = "device_types";
      /// <summary>
      /// Activities
      /// </summary>
      public const string ACTIVITIES = "activities";
    }
  }
}
