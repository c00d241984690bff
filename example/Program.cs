namespace Obrotro.ICA.Example
{
  using System;
  using System.Linq;
  using System.Reflection;
  using Microsoft.Win32;
  using Obrotro.GroupPolicy.Accessors;

/// <summary>
/// <c>Example &lt;session id or {key}&gt; [Name=Value ...]</c> writes each Name=Value as a DWORD policy of that session,
/// as Group Policy does on Windows, then prints every CDM setting of that session.
/// With no arguments it prints the shared settings of the current session.
/// </summary>
public static class Program
{
  /// <summary>
  /// Any argument after the first must be Name=Value with an integer value. Otherwise Split or
  /// Int32.Parse throws before any setting is printed.
  /// </summary>
  public static void Main(String[] args)
  {
    CDMSettingsAccessors settings;
    if (args.Length == 0)
    {
      CDMSettingsAccessors.Initialize();
      settings = CDMSettingsAccessors.Settings;
    }
    else
    {
      Guid key;
      Boolean isKey = Guid.TryParse(args[0], out key);
      // A key is written in braces form, as Read names it. A session id is parsed, so a non-number
      // throws here.
      String session = isKey ? key.ToString("B") : Int32.Parse(args[0]).ToString();
      using (RegistryKey policies = Registry.LocalMachine.CreateSubKey(PolicySettingsBase.PolicyKey + @"\" + session + @"\CDMSettings"))
        foreach (String[] pair in args.Skip(1).Select(a => a.Split('=')))
          policies.SetValue(pair[0], Int32.Parse(pair[1]), RegistryValueKind.DWord);
      // Reads happen after the writes above, so the printed values include them.
      settings = isKey ? new CDMSettingsAccessors(key) : new CDMSettingsAccessors(Int32.Parse(session));
    }
    // Every public instance property is printed, whether it carries a policy attribute or not.
    foreach (PropertyInfo property in typeof(CDMSettingsAccessors).GetProperties(BindingFlags.Public | BindingFlags.Instance))
      Console.WriteLine(property.Name + " = " + property.GetValue(settings));
  }
}
}
