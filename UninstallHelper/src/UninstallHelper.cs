using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Exit codes: 0 done, 1 removal failed after the notice, 2 bad arguments, 3 path or process
/// mismatch, 4 target still running after 60 seconds.
/// </summary>
internal static class UninstallHelper {
    [STAThread]
    private static int Main(string[] args) {
        try {
            if (args.Length != 2) {
                return 2;
            }
            int processId;
            if (!int.TryParse(args[0], out processId) || processId <= 0) {
                return 2;
            }
            var installRoot = Path.GetFullPath(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", "Misaren", "Extract"));
            var executablePath = Path.GetFullPath(args[1]);
            // Only the fixed executable inside the per-user install folder may be deleted,
            // whatever path was passed.
            if (!string.Equals(executablePath,
                               Path.Combine(installRoot, "Misaren-Extract-V1.exe"),
                               StringComparison.OrdinalIgnoreCase)) {
                return 3;
            }
            try {
                using (var process = Process.GetProcessById(processId)) {
                    // A live process with this id must be running the expected executable;
                    // otherwise the id may have been reused by an unrelated program, which must
                    // not be waited on.
                    if (!string.Equals(Path.GetFullPath(process.MainModule.FileName), executablePath, StringComparison.OrdinalIgnoreCase)) {
                        return 3;
                    }
                    if (!process.WaitForExit(60000)) {
                        return 4;
                    }
                }
            } catch (ArgumentException) {
            }
            Exception removalException = null;
            // Up to 40 tries 250 ms apart, about 10 seconds, while the file is still locked just
            // after exit; access denial is not retried.
            for (int i = 0; i < 40; i++) {
                try {
                    if (File.Exists(executablePath)) {
                        File.Delete(executablePath);
                    }
                    removalException = null;
                    break;
                } catch (IOException ex) {
                    removalException = ex;
                    System.Threading.Thread.Sleep(250);
                } catch (UnauthorizedAccessException ex) {
                    removalException = ex;
                    break;
                }
            }
            if (removalException != null) {
                throw removalException;
            }
            var stateFile = Path.Combine(installRoot, "installation.json");
            if (File.Exists(stateFile)) {
                File.Delete(stateFile);
            }
            using (var uninstallKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true)) {
                if (uninstallKey != null) {
                    uninstallKey.DeleteSubKeyTree("MisarenExtract", false);
                }
            }
            // The folder is removed only when empty, so other files left in it are kept.
            if (Directory.Exists(installRoot) && Directory.GetFileSystemEntries(installRoot).Length == 0) {
                Directory.Delete(installRoot, false);
            }
            return 0;
        } catch (Exception) {
            MessageBox.Show(
                "Certains fichiers de MISARENextract n’ont pas pu être retirés. Fermez le logiciel puis relancez sa désinstallation. Vos données utilisateur sont conservées.",
                "MISARENextract", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 1;
        }
    }
}
