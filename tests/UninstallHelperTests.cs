using System.Diagnostics;
using System.IO;
using Xunit;

public class UninstallHelperTests
{
    static readonly string Exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UninstallHelper.exe");

    // A user profile of its own: HOME holds the Mono registry, XDG_DATA_HOME the per-user install folder.
    static (string home, string root, string key) Install(params string[] extra)
    {
        // A random folder per install keeps each test's profile apart.
        var home = Path.Combine(Path.GetTempPath(), "uninstall-" + Path.GetRandomFileName());
        var root = Path.Combine(home, "data", "Programs", "Misaren", "Extract");
        // Each registry key is a folder holding values.xml, the way the Mono registry keeps it
        // under HOME.
        var key = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "uninstall", "misarenextract");
        Directory.CreateDirectory(root); Directory.CreateDirectory(key);
        File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"DisplayName\" type=\"string\">Misaren Extract</value></values>");
        foreach (var name in new[] { "Misaren-Extract-V1.exe", "installation.json" }) File.WriteAllText(Path.Combine(root, name), "x");
        foreach (var name in extra) File.WriteAllText(Path.Combine(root, name), "x");
        return (home, root, key);
    }

    static int Run(string home, params string[] args)
    {
        var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
        info.EnvironmentVariables["HOME"] = home; info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, "data");
        using (var p = Process.Start(info)) { Assert.True(p.WaitForExit(60000)); return p.ExitCode; }
    }

    /// <summary>
    /// Counts down from a high pid until /proc has no such entry, which gives a process that is
    /// already gone.
    /// </summary>
    static int UnusedPid() { int pid = 4100000; while (Directory.Exists("/proc/" + pid)) pid--; return pid; }

    [Fact]
    public void RefusesBadArgumentsAndForeignTargets()
    {
        var (home, root, key) = Install();
        var exe = Path.Combine(root, "Misaren-Extract-V1.exe");
        // The helper exits with 2 when the pid is missing, not a number, or zero.
        Assert.Equal(2, Run(home));
        Assert.Equal(2, Run(home, "abc", "\"" + exe + "\""));
        Assert.Equal(2, Run(home, "0", "\"" + exe + "\""));
        // The helper exits with 3 when the target is not the program's exe, even if the process is
        // gone.
        Assert.Equal(3, Run(home, UnusedPid().ToString(), "\"" + Path.Combine(root, "installation.json") + "\""));
        using (var other = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
        {
            // A live pid that belongs to another program is also refused with 3.
            try { Assert.Equal(3, Run(home, other.Id.ToString(), "\"" + exe + "\"")); }
            finally { other.Kill(); }
        }
        // No refused call may remove anything.
        Assert.True(File.Exists(exe)); Assert.True(Directory.Exists(key));
    }

    [Fact]
    public void RemovesTheInstallationOnceItsProcessIsGone()
    {
        var (home, root, key) = Install();
        Assert.Equal(0, Run(home, UnusedPid().ToString(), "\"" + Path.Combine(root, "Misaren-Extract-V1.exe") + "\""));
        Assert.False(Directory.Exists(key)); Assert.False(Directory.Exists(root));

        (home, root, key) = Install("notes.txt");
        // A file the installer did not write is kept, so the folder stays. Only the installed
        // files and the registry key go.
        Assert.Equal(0, Run(home, UnusedPid().ToString(), "\"" + Path.Combine(root, "Misaren-Extract-V1.exe") + "\""));
        Assert.False(File.Exists(Path.Combine(root, "Misaren-Extract-V1.exe"))); Assert.False(File.Exists(Path.Combine(root, "installation.json")));
        Assert.False(Directory.Exists(key)); Assert.True(File.Exists(Path.Combine(root, "notes.txt")));
    }
}
