namespace AldeVia.Monitor.Models;

/// <summary>
/// What InstallerForm installs: the API service on Port1, the Auth service on Port2, both under
/// FolderPath; AccountUsername gets the right to log on as a service.
/// </summary>
public class ServiceInstallConfiguration
{
    public int Port1 { get; set; }
    public int Port2 { get; set; }
    public string FolderPath { get; set; }
    public string AccountUsername { get; set; }
}
