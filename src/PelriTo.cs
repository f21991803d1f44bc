/*
 * Closes any running NormeroDesktop processes before install and before uninstall, starts
 * NormeroDesktop.exe from the installer assembly's folder once the install is committed, and
 * deletes a per-user registry subtree on uninstall. The RunInstaller attribute lets install
 * tooling find the class, and the constructor hooks the handlers onto the base Installer's events.
 */
using System;
using System.IO;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.Cryptography;


namespace PelriTo
{
    [System.ComponentModel.RunInstaller(true)]
    public class PelriTo : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Name without the ".exe" extension, as GetProcessesByName expects.
        /// </summary>
        const string procName = "NormeroDesktop";

        private System.ComponentModel.IContainer components;

        public PelriTo()
        {
            // This call is required by the Designer.
            InitializeComponent();

            BeforeInstall += new InstallEventHandler(this.CustomInstaller_BeforeInstall);
            Committed += new InstallEventHandler(this.CustomInstaller_Committed);
            BeforeUninstall += new InstallEventHandler(this.CustomInstaller_BeforeUninstall);
        }

        private void closeNormeroProcesses()
        {
            Process[] processes = Process.GetProcessesByName(procName);

            // Any exception, such as a process that has already exited, ends the loop silently and
            // leaves the remaining processes unchecked.
            try
            {
                foreach (Process process in processes)
                {
                    // CloseMainWindow returns false when there is no main window or the close
                    // message can't be sent, so the process is killed instead.
                    if (!process.CloseMainWindow())
                        process.Kill();

                    // Waits at most 500 ms per process; if it is still running the user is only
                    // warned, and the install is not stopped.
                    if (!process.WaitForExit(500))
                        MessageBox.Show("Please exit any running Normero applications");
                }
            }
            catch (Exception) { }
        }

        private void CustomInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            closeNormeroProcesses();
        }

        private void CustomInstaller_Committed(object sender, InstallEventArgs e)
        {
            // A failed launch is swallowed, so the install is not reported as failed.
            try
            {
                String appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                String exePath = Path.Combine(appPath, "NormeroDesktop.exe");

                Process.Start(exePath);
            }
            catch (Exception) { }
        }

        private void CustomInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            closeNormeroProcesses();
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            // The false argument means a missing key raises no exception.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Normero\Hotspot", false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
