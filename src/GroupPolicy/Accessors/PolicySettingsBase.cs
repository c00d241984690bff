namespace Obrotro.GroupPolicy.Accessors
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using Microsoft.Win32;

/// <summary>
/// Whether an accessor reads every setting once, at <c>Init()</c>, or the registry at each read.
/// </summary>
public enum CacheSetting { NoCache, PreLoad }

/// <summary>
/// Whether an accessor holds a lock on itself while it reads a setting.
/// </summary>
public enum LockSetting { NoLock, Lock }

/// <summary>
/// Base class of the typed policy accessors. A setting of a session is the registry value named by the
/// <see cref="PolicySettingAttribute"/> of its property, under <c>HKEY_LOCAL_MACHINE\PolicyKey\&lt;session&gt;\Path</c>,
/// else the attribute's default.
/// </summary>
public abstract class PolicySettingsBase
{
  /// <summary>
  /// The key under <c>HKEY_LOCAL_MACHINE</c> that holds the policies of every session.
  /// </summary>
  public const String PolicyKey = @"SOFTWARE\Policies\Obrotro\ICA";

  /// <summary>
  /// Null unless Init ran with PreLoad. Once set, FindSetting never reads the registry again.
  /// </summary>
  private Dictionary<String, Object> preloaded;

  /// <summary>
  /// The phase a policy applies in.
  /// </summary>
  public enum Phase { Secure }

  /// <summary>
  /// Names the registry value of a policy setting and its default.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class PolicySettingAttribute : Attribute
  {
    public Phase Phase { get; set; }
    public String Path { get; set; }
    public String Value { get; set; }
    public Object Default { get; set; }
    public Object SecureDefault { get; set; }
  }

  /// <summary>
  /// The session id to read policies for; else the current process's session.
  /// </summary>
  protected Int32? ExplicitSession { get; set; }

  /// <summary>
  /// The session key to read policies for; it comes before <see cref="ExplicitSession"/>.
  /// </summary>
  protected Guid? ExplicitSessionKey { get; set; }

  /// <summary>
  /// Whether reads hold a lock on this accessor.
  /// </summary>
  protected LockSetting Locking { get; set; }

  /// <summary>
  /// Whether <see cref="Init"/> reads every setting once.
  /// </summary>
  protected CacheSetting Caching { get; set; }

  /// <summary>
  /// Starts access: with <see cref="CacheSetting.PreLoad"/>, reads every setting of the class now.
  /// </summary>
  protected void Init()
  {
    // Caching and the session must be set before Init, because the preload reads with them. Later
    // policy writes are not seen.
    if (Caching == CacheSetting.PreLoad)
      preloaded = GetType().GetProperties().Where(p => p.IsDefined(typeof(PolicySettingAttribute), false))
        .ToDictionary(p => p.Name, p => Read(p.Name));
  }

  /// <summary>
  /// The setting of the property <paramref name="name"/>: the preloaded or policy value, else its default, as <typeparamref name="T"/>.
  /// </summary>
  protected T FindSetting<T>(String name)
  {
    // With NoLock, the lock is on a fresh object, so it excludes nobody. Only Lock makes reads
    // wait on code locking this accessor.
    lock (Locking == LockSetting.Lock ? this : new Object())
      return (T)Convert.ChangeType(preloaded != null ? preloaded[name] : Read(name), typeof(T));
  }

  private Object Read(String name)
  {
    // The name must be a property of this class carrying the attribute.
    var setting = (PolicySettingAttribute)Attribute.GetCustomAttribute(GetType().GetProperty(name), typeof(PolicySettingAttribute));
    // A session key wins over an id. With neither, the current process's session is used.
    String session = ExplicitSessionKey.HasValue ? ExplicitSessionKey.Value.ToString("B")
      : (ExplicitSession ?? Process.GetCurrentProcess().SessionId).ToString();
    // A missing key gives null, and a missing value also falls back to the default.
    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PolicyKey + @"\" + session + @"\" + setting.Path))
      return key?.GetValue(setting.Value) ?? setting.Default;
  }
}
}
