/*
 * Tests CDMSettingsAccessors against DWORD policies written under PolicySettingsBase.PolicyKey,
 * where the base class reads them. SetPolicy writes each value and records its session, and
 * Dispose, run after each test, deletes those sessions' subtrees. The tests cover preloading,
 * per-session defaults, GUID keys and locking reads.
 */
namespace Obrotro.ICA.Tests
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Threading;
  using Microsoft.Win32;
  using Obrotro.GroupPolicy.Accessors;
  using Xunit;

/// <summary>
/// Writes CDM policies where Group Policy would, reads them through CDMSettingsAccessors, and removes them after.
/// </summary>
public class CDMSettingsAccessorsTests : IDisposable
{
  private static readonly String CurrentSession = Process.GetCurrentProcess().SessionId.ToString();

  private readonly List<String> sessions = new List<String>();

  private void SetPolicy(String session, String name, Int32 value)
  {
    sessions.Add(session);
    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PolicySettingsBase.PolicyKey + @"\" + session + @"\CDMSettings"))
      key.SetValue(name, value, RegistryValueKind.DWord);
  }

  public void Dispose()
  {
    // A session recorded twice is harmless, because the false flag makes deleting a missing
    // subtree a no-op.
    foreach (String session in sessions)
      Registry.LocalMachine.DeleteSubKeyTree(PolicySettingsBase.PolicyKey + @"\" + session, false);
  }

  [Fact]
  public void InitializePreloadsTheCurrentSessionOnce()
  {
    SetPolicy(CurrentSession, "MaxNetCmds", 4);
    CDMSettingsAccessors.Initialize(true);
    // The test expects Initialize(true) to have cached 4, so this later 8 is never seen.
    SetPolicy(CurrentSession, "MaxNetCmds", 8);

    Assert.Equal(4, CDMSettingsAccessors.Settings.MaxNetCmds);
    Assert.Throws<InvalidOperationException>(() => CDMSettingsAccessors.Initialize());
  }

  [Fact]
  public void SessionIdReadsItsOwnPoliciesElseDefaults()
  {
    SetPolicy("7001", "MaxNetCmds", 1);
    SetPolicy("7001", "DisableAsyncRead", 1);

    var settings = new CDMSettingsAccessors(7001);
    Assert.Equal(1, settings.MaxNetCmds);
    Assert.True(settings.DisableAsyncRead);
    Assert.Equal(60, settings.RequestTimeout);
    Assert.False(settings.DisableAsyncWrite);

    // Session 7002 has no policies, so its reads fall back to attribute defaults.
    var other = new CDMSettingsAccessors(7002);
    Assert.Equal(16, other.MaxNetCmds);
    Assert.False(other.DisableAsyncRead);
  }

  [Fact]
  public void SessionKeyReadsItsOwnPolicies()
  {
    Guid key = Guid.NewGuid();
    SetPolicy(key.ToString("B"), "CacheSize", 0);

    Assert.Equal(0, new CDMSettingsAccessors(key).CacheSize);
  }

  [Fact]
  public void LockingAccessorSeesLaterPoliciesAndTakesTurns()
  {
    // NoCache reads the registry on every access, so a policy written after construction is still
    // seen.
    var settings = new CDMSettingsAccessors(LockSetting.Lock, CacheSetting.NoCache);
    SetPolicy(CurrentSession, "CacheTimeout", 5);
    Assert.Equal(5, settings.CacheTimeout);

    Int32 seen = 0;
    var reader = new Thread(() => seen = settings.CacheTimeout);
    // A Lock accessor locks on itself, so this lock blocks the reader, and Join(200) returning
    // false shows it waited.
    lock (settings)
    {
      reader.Start();
      Assert.False(reader.Join(200));
    }
    reader.Join();
    Assert.Equal(5, seen);
  }
}
}
