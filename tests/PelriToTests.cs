/*
 * Tests drive the PelriTo installer directly: its install and uninstall hooks are raised through
 * reflection or called directly, and the checks look at NormeroDesktop processes and the current
 * user's registry. The tests check that the before-install and before-uninstall steps close
 * running clients, that commit starts one, and that uninstall deletes the settings key even when
 * it is already gone.
 */
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class PelriToTests
{
    const string HotspotKey = @"Software\Normero\Hotspot";

    /// <summary>
    /// The client executable is expected beside the PelriTo assembly.
    /// </summary>
    static readonly string ClientPath = Path.Combine(
        Path.GetDirectoryName(typeof(PelriTo.PelriTo).Assembly.Location), "NormeroDesktop.exe");

    // Raises an install step on the installer as the install host does.
    static void Raise(Installer installer, string step)
    {
        typeof(Installer).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(installer, new object[] { new Hashtable() });
    }

    [Theory]
    [InlineData("OnBeforeInstall")]
    [InlineData("OnBeforeUninstall")]
    public void RunningClientsAreClosedBeforeTheStep(string step)
    {
        var clients = new[] { Process.Start(ClientPath), Process.Start(ClientPath) };
        try
        {
            Raise(new PelriTo.PelriTo(), step);

            // Each client must exit within five seconds of the step returning.
            Assert.All(clients, client => Assert.True(client.WaitForExit(5000)));
        }
        finally
        {
            // Survivors are killed so a failed run leaves no processes behind.
            foreach (var client in clients.Where(client => !client.HasExited))
                client.Kill();
        }
    }

    [Fact]
    public void ClientStartsOnceTheInstallIsCommitted()
    {
        Raise(new PelriTo.PelriTo(), "OnCommitted");

        // Any process with this name counts, including ones not started by the installer; they are
        // killed before the assertion so a failure still cleans up.
        var clients = Process.GetProcessesByName("NormeroDesktop");
        foreach (var client in clients)
            client.Kill();
        Assert.NotEmpty(clients);
    }

    [Fact]
    public void UninstallRemovesTheSettingsKeyAndToleratesItsAbsence()
    {
        Registry.CurrentUser.CreateSubKey(HotspotKey).SetValue("Setting", "value");

        new PelriTo.PelriTo().Uninstall(new Hashtable());
        Assert.Null(Registry.CurrentUser.OpenSubKey(HotspotKey));

        // A second uninstall with the key already gone must not throw.
        new PelriTo.PelriTo().Uninstall(new Hashtable());
    }
}
