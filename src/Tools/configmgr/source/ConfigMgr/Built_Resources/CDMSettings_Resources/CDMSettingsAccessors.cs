namespace Obrotro.ICA
{
  using System;
  using Obrotro.GroupPolicy.Accessors;

/// <summary>
/// This class is a typed accessor for the policy settings defined in the CDMSettings.
/// It references a profile section called <c>CDMSETTINGS</c> and IP settings <c>CDMSETTINGS</c> of type policy.
/// </summary>
/// <example>
/// To access the admin() settings,
/// <code>int val = CDMSettingsAccessors.Settings.XXXX</code>
/// </example>
public class CDMSettingsAccessors : PolicySettingsBase
{
  /// <summary>
  /// Access a preloaded copy of this category, using the currently active
  /// session id.  This object will have native language values and defaults
  /// applied.
  /// </summary>
  /// <remarks>
  /// The preloaded copy of this category will be initialized if it has not
  /// already been.
  /// </remarks>
  public static CDMSettingsAccessors Settings { get; private set; }


  /// <summary>
  /// Initialize access for this category. This will start looking for policies
  /// using the session provided using the provided 
  /// Lock and Cache values.
  /// </summary>
  public static void Initialize()
  {
    // Same as Initialize(false): no preload, and the base class caching setting is kept.
    Initialize(false);
  }

  /// <summary>
  /// Initialize access for this category. This will start looking for policies
  /// using the session provided using the provided 
  /// Lock and Cache values.
  /// </summary>
  public static void Initialize(bool preload)
  {
    // Initialize may run only once per process. A second call throws, including a call after an
    // earlier Init failed, because Settings is already assigned by then. Until the first call,
    // Settings is null.
    if (null != Settings)
      throw new System.InvalidOperationException("CDMSettingsAccessors.Initialize called repeatedly");

    // Settings is assigned before any caching choice or Init, so Settings is non-null from this
    // point even if Init later throws.
    Settings = new CDMSettingsAccessors();

    // Caching has to be set before Init runs so that Init sees the preload choice. Without
    // preload, Caching keeps the base class value.
    if (preload)
      Settings.Caching = CacheSetting.PreLoad;
      
    Settings.Init();
  }

  /// <summary>
  /// Initialize or retrieve an instance of this category for the session referenced by
  /// the passed session Id.
  /// </summary>
  public CDMSettingsAccessors(Int32 sessionId)
  {
    // The explicit session must be set before Init, which looks up or creates the instance for
    // that session id.
    this.ExplicitSession = sessionId;
    this.Init(); // Retrieve or initialize instance for session referenced by sessionId
  }

  /// <summary>
  /// Initialize or retrieve an instance of this category for the session referenced by
  /// the passed GUID session key.
  /// </summary>
  public CDMSettingsAccessors(Guid sessionKey)
  {
    // Same ordering as the session id constructor: the key has to be in place before Init.
    this.ExplicitSessionKey = sessionKey;
    this.Init(); // Retrieve or initialize instance for session referenced by sessionKey
  }

  /// <summary>
  /// Initialize a new instance of the category for the current session.
  /// Specify that we want access using the specified locking settings
  /// and caching settings.
  /// </summary>
  public CDMSettingsAccessors(LockSetting locking, CacheSetting caching) // Do NOT cache an instance
  {
    // Locking and Caching must both be set before Init. Setting them after Init would have no
    // effect on that Init call.
    this.Locking = locking;
    this.Caching = caching;
    this.Init();
  }
  
  /// <summary>
  /// This constructor does not call Init. Only Initialize uses it, and Initialize calls Init after
  /// it has set Caching.
  /// </summary>
  private CDMSettingsAccessors() // Do NOT cache an instance
  {
  }
  

  /// <summary>
  /// RequestTimeout : Timeout for CDM requests (in seconds).
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"RequestTimeout",
      Default = 60,
      SecureDefault = 60
  )]
  public Int32 RequestTimeout
  {
    // The string passed to FindSetting must match the attribute's Value name exactly. This holds
    // for every property below.
    get { return FindSetting<Int32>("RequestTimeout"); }
  }

  /// <summary>
  /// MaxNetCmds : Maximum number of network IRPs per session.
  /// </summary>
  /// <remarks>
  /// This setting can be set to a value less than or equal to 16 to restrict the amount of concurrent IO requests 
  /// on the clientDrive mapping. Setting this to 1 ensures ordered writes to the client drive.
  /// An administrator might want ordered writes to maintain data integrity. Another scenario is to prevent data 
  /// loss when the user disconnects from a read-async session. Applications executing write commands might report
  /// success that data was written while the session is still on the server. However, if the data has for some
  /// reason not arrived to the disk at the client computer, there is a chance that data might get lost.
  /// Because of the connection being disconnected it might not be possible to resend the data over the exiting 
  /// connection. By forcing ordered writes this scenario can be avoided due to the fact that before reporting success 
  /// data has already been written on the client disk. However this will reduce the IO performance.
  /// </remarks>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"MaxNetCmds",
      Default = 16,
      SecureDefault = 16
  )]
  public Int32 MaxNetCmds
  {
    // The default of 16 is also the documented upper bound. 1 gives ordered writes.
    get { return FindSetting<Int32>("MaxNetCmds"); }
  }

  /// <summary>
  /// CacheTimeout : Timeout for CDM file cache (in seconds).
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"CacheTimeout",
      Default = 60,
      SecureDefault = 60
  )]
  public Int32 CacheTimeout
  {
    // The file cache timeout is in seconds, with a default of 60.
    get { return FindSetting<Int32>("CacheTimeout"); }
  }

  /// <summary>
  /// DirCacheTimeout : Timeout for CDM directory cache (in seconds).
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"DirCacheTimeout",
      Default = 30,
      SecureDefault = 30
  )]
  public Int32 DirCacheTimeout
  {
    // The directory cache timeout is in seconds. Its default of 30 is half the file cache timeout.
    get { return FindSetting<Int32>("DirCacheTimeout"); }
  }

  /// <summary>
  /// RemovableCacheTimeout : Cache timeout for file on client floppy or CD disk (in seconds).
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"RemovableCacheTimeout",
      Default = 10,
      SecureDefault = 10
  )]
  public Int32 RemovableCacheTimeout
  {
    // The removable media cache timeout is in seconds, with a default of 10.
    get { return FindSetting<Int32>("RemovableCacheTimeout"); }
  }

  /// <summary>
  /// CacheSize : Maximum amount of memory (in Kbytes) used to cache local files. The cache cannot exceed 20 % of available memory. Set to 0 for no caching.
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"CacheSize",
      Default = 1024,
      SecureDefault = 1024
  )]
  public Int32 CacheSize
  {
    // The value is in kilobytes, so the default 1024 is 1 MB. 0 turns caching off.
    get { return FindSetting<Int32>("CacheSize"); }
  }

  /// <summary>
  /// CacheFlags : Client drive cache flags (see Server Deployment Guide for a description).
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"CacheFlags",
      Default = 0,
      SecureDefault = 0
  )]
  public Int32 CacheFlags
  {
    // Returned as a raw bit value with no masking or validation. The default 0 sets no flags.
    get { return FindSetting<Int32>("CacheFlags"); }
  }

  /// <summary>
  /// ExecuteFromMappedDrive : Allows executables to be launched from client mapped drives.
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"ExecuteFromMappedDrive",
      Default = false,
      SecureDefault = false
  )]
  public Boolean ExecuteFromMappedDrive
  {
    // The stored value is read as an integer, and any nonzero value counts as true. For example 1,
    // 2 or -1 all read as true, and only 0 reads as false.
    get { return FindSetting<Int32>("ExecuteFromMappedDrive") != 0; }
  }

  /// <summary>
  /// DisableAsyncRead : Disables async reads.
  /// </summary>
  /// <remarks>
  /// This setting should only be used when connecting to a client that has problems with async file I/O (such as the 32-bit Windows clients).
  /// </remarks>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"DisableAsyncRead",
      Default = false,
      SecureDefault = false
  )]
  public Boolean DisableAsyncRead
  {
    // Nonzero means async reads are disabled. The default of false leaves them enabled.
    get { return FindSetting<Int32>("DisableAsyncRead") != 0; }
  }

  /// <summary>
  /// DisableAsyncWrite : Disables async writes.
  /// </summary>
  /// <remarks>
  /// This setting should only be used when connecting to a client that has problems with async file I/O (such the 32-bit Windows clients).
  /// </remarks>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"DisableAsyncWrite",
      Default = false,
      SecureDefault = false
  )]
  public Boolean DisableAsyncWrite
  {
    // Nonzero means async writes are disabled. The default of false leaves them enabled.
    get { return FindSetting<Int32>("DisableAsyncWrite") != 0; }
  }

  /// <summary>
  /// DisableMaxReadWrite : Forces all read and write requests to 64 byte blocks.
  /// </summary>
  /// <remarks>
  /// This setting overrides the default read and write buffer sizes provided by the client.
  /// To be used if the client has problems with long reads and writes. 
  /// This should not be used unless absolutely necessary, due to significant performance loss.
  /// </remarks>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"DisableMaxReadWrite",
      Default = false,
      SecureDefault = false
  )]
  public Boolean DisableMaxReadWrite
  {
    // Nonzero turns on the forced 64 byte blocks. Any nonzero value does it, not just 1.
    get { return FindSetting<Int32>("DisableMaxReadWrite") != 0; }
  }

  /// <summary>
  /// EnableNewTime : Improves the timestamps that are set at the time of file creation.
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"EnableNewTime",
      Default = 1,
      SecureDefault = 1
  )]
  public Int32 EnableNewTime
  {
    // Unlike the flag settings above, this one returns the raw integer, not a Boolean. The default
    // is 1.
    get { return FindSetting<Int32>("EnableNewTime"); }
  }

  /// <summary>
  /// ClientPrinterDisableMappingAtLogon : Disables automatic client printer mapping at login.
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"ClientPrinterDisableMappingAtLogon",
      Default = false,
      SecureDefault = false
  )]
  public Boolean ClientPrinterDisableMappingAtLogon
  {
    get { return FindSetting<Int32>("ClientPrinterDisableMappingAtLogon") != 0; }
  }

  /// <summary>
  /// PreferClientFloppy : When mapping drives on a client, prefer client drives over floppy drives.
  /// </summary>
  [Obrotro.GroupPolicy.Accessors.PolicySettingsBase.PolicySetting(
      Phase = PolicySettingsBase.Phase.Secure,
      Path = @"CDMSettings",
      Value = @"PreferClientFloppy",
      Default = false,
      SecureDefault = false
  )]
  public Boolean PreferClientFloppy
  {
    get { return FindSetting<Int32>("PreferClientFloppy") != 0; }
  }
}
}
