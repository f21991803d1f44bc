// Stand-in for InstallUtil's uninstall (Mono's installutil.exe /u calls Install instead):
// uninstalls each [RunInstaller(true)] Installer in the assembly at the given path.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class InstallUtil
{
    static void Main(string[] args)
    {
        foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes())
        {
            var runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (runInstaller == null || !runInstaller.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                continue;
            var installer = (Installer)Activator.CreateInstance(type);
            // Unlike the real InstallUtil, which restores the state saved at install time, each
            // installer here gets an empty state.
            var savedState = new Hashtable();
            Raise(installer, "OnBeforeUninstall", savedState);
            installer.Uninstall(savedState);
            Raise(installer, "OnAfterUninstall", savedState);
        }
    }

    static void Raise(Installer installer, string step, IDictionary savedState)
    {
        typeof(Installer).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, new object[] { savedState });
    }
}
