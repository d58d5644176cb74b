/*
 * The Monitor's own settings, kept per user in the user.config of System.Configuration: whether
 * the connection has been configured, whether the service is hosted in this process, where the
 * service is reached, and where the main window was left. Save() is inherited.
 */
using System.Configuration;
using System.Drawing;

namespace AldeVia.Monitor;

public sealed class MonitorSettings : ApplicationSettingsBase
{
    public static MonitorSettings Default { get; } = (MonitorSettings)Synchronized(new MonitorSettings());

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool IsConfigured { get => (bool)this[nameof(IsConfigured)]; set => this[nameof(IsConfigured)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool IsFirstRun { get => (bool)this[nameof(IsFirstRun)]; set => this[nameof(IsFirstRun)] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool RunWebServer { get => (bool)this[nameof(RunWebServer)]; set => this[nameof(RunWebServer)] = value; }

    [UserScopedSetting, DefaultSettingValue("localhost")]
    public string ServiceIp { get => (string)this[nameof(ServiceIp)]; set => this[nameof(ServiceIp)] = value; }

    [UserScopedSetting, DefaultSettingValue("5000")]
    public int ServicePort { get => (int)this[nameof(ServicePort)]; set => this[nameof(ServicePort)] = value; }

    /// <summary>Empty (0, 0) until the main window has been closed once.</summary>
    [UserScopedSetting, DefaultSettingValue("0, 0")]
    public Point MainFormLocation { get => (Point)this[nameof(MainFormLocation)]; set => this[nameof(MainFormLocation)] = value; }

    /// <summary>Empty (0, 0) until the main window has been closed once.</summary>
    [UserScopedSetting, DefaultSettingValue("0, 0")]
    public Size MainFormSize { get => (Size)this[nameof(MainFormSize)]; set => this[nameof(MainFormSize)] = value; }
}
