/*
 * Replaces the running executable with a newer signed build, working across two processes.
 * StartUpdateAsync, in the running app, verifies the manifest and downloads the new executable
 * into a fresh work directory. It writes the signed document and this process's path and ID beside
 * the download, starts it, and waits for a file signal. ApplyPendingUpdate runs in the downloaded
 * copy: it re-verifies everything, writes a marker file that lets the old process return, waits
 * for that process to exit, swaps the executable in place keeping a backup, and starts it. The
 * work directory is the only channel between them: a marker file for success, an error file
 * holding an exception message for failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Resources;

namespace App.Selection
{
    internal static class SelfUpdater
    {
        internal static async Task StartUpdateAsync(SignedApiClient client, object input)
        {
            Dictionary<string, object> manifest = ManifestVerifier.ReadManifest(input);
            // Only strictly newer versions are accepted, compared with this build's version
            // string, the same one CreateManifestSeed reports.
            if (new Version(SignedApiClient.GetString(manifest, StringTable.GetString116())) <= new Version(StringTable.CachedString577()))
            {
                throw new Exception(StringTable.CachedString1070());
            }
            // A GUID-named subdirectory per attempt keeps downloads and signal files from
            // different attempts apart.
            string workDirectory = Path.Combine(client.GetStateDirectory(), StringTable.CachedString1071(), Guid.NewGuid().ToString(StringTable.GetString149()));
            Directory.CreateDirectory(workDirectory);
            string downloadPath = Path.Combine(workDirectory, StringTable.CachedString554());
            // The expected size is passed to the download and is checked again afterwards together
            // with the hash.
            await client.DownloadBlobAsync(SignedApiClient.GetString(manifest, StringTable.CachedString696()), downloadPath, SignedApiClient.GetLong(manifest, StringTable.CachedString700()));
            ManifestVerifier.VerifyFileAgainstManifest(downloadPath, manifest);
            // The original signed envelope is saved rather than the parsed manifest, so the new
            // process can check the signature itself.
            File.WriteAllText(Path.Combine(workDirectory, StringTable.CachedString706()), SignedApiClient.Json.Serialize(input), Encoding.UTF8);
            var launchData = new Dictionary<string, object>
            {
                { StringTable.CachedString708(), Assembly.GetExecutingAssembly().Location },
                { StringTable.CachedString709(), Process.GetCurrentProcess().Id },
            };
            File.WriteAllText(Path.Combine(workDirectory, StringTable.CachedString707()), SignedApiClient.Json.Serialize(launchData), Encoding.UTF8);

            // The child resolves its files next to its own executable, which is this work
            // directory.
            var launchInfo = new ProcessStartInfo(downloadPath, StringTable.CachedString600())
            {
                UseShellExecute = false,
                WorkingDirectory = workDirectory,
                CreateNoWindow = true,
            };
            Process.Start(launchInfo);

            // Polls every 150 ms for up to 15 seconds; the marker file means the child has passed
            // its checks and is waiting for this process to exit, while the error file carries the
            // child's exception message.
            DateTime deadline = DateTime.UtcNow.AddSeconds(15);
            while (DateTime.UtcNow < deadline)
            {
                if (File.Exists(Path.Combine(workDirectory, StringTable.CachedString712())))
                {
                    return;
                }
                if (File.Exists(Path.Combine(workDirectory, StringTable.GetString65())))
                {
                    throw new Exception(File.ReadAllText(Path.Combine(workDirectory, StringTable.GetString65())));
                }
                await Task.Delay(150);
            }
            throw new Exception(StringTable.CachedString1072());
        }

        internal static int ApplyPendingUpdate()
        {
            // In the downloaded copy this is the work directory, holding the envelope, the launch
            // data and the signal files.
            string location = Assembly.GetExecutingAssembly().Location;
            string directory = Path.GetDirectoryName(location);
            try
            {
                object document = SignedApiClient.Json.DeserializeObject(File.ReadAllText(Path.Combine(directory, StringTable.CachedString706())));
                Dictionary<string, object> manifest = ManifestVerifier.ReadManifest(document);
                // The running file is checked against the manifest again, since the earlier check
                // ran in the other process.
                ManifestVerifier.VerifyFileAgainstManifest(location, manifest);

                Dictionary<string, object> launchData = SignedApiClient.AsDictionary(SignedApiClient.Json.DeserializeObject(File.ReadAllText(Path.Combine(directory, StringTable.CachedString707()))));
                string targetPath = Path.GetFullPath(SignedApiClient.GetString(launchData, StringTable.CachedString708()));
                int processId = Convert.ToInt32(launchData[StringTable.CachedString709()]);
                // Refuses a non-positive process ID, this process's own ID, or a target that is
                // this very file, which would make the replace step act on itself.
                if (processId <= 0 || processId == Process.GetCurrentProcess().Id || string.Equals(targetPath, location, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception(StringTable.CachedString710());
                }

                using (var process = Process.GetProcessById(processId))
                {
                    // Confirms the process with that ID runs the target executable, so a reused
                    // process ID cannot make this wait on or replace the wrong program.
                    if (!string.Equals(Path.GetFullPath(process.MainModule.FileName), targetPath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception(StringTable.CachedString711());
                    }
                    // Written only after the ownership check; StartUpdateAsync returns once it
                    // sees this file, and the wait below allows the old process 60 seconds to
                    // exit.
                    File.WriteAllText(Path.Combine(directory, StringTable.CachedString712()), StringTable.CachedString712());
                    if (!process.WaitForExit(60000))
                    {
                        throw new Exception(StringTable.CachedString713());
                    }
                }

                // The staged copy sits next to the target so File.Replace can swap them within one
                // directory; the copy is verified against the manifest again.
                string stagedPath = targetPath + StringTable.CachedString714() + Guid.NewGuid().ToString(StringTable.GetString149());
                File.Copy(location, stagedPath);
                ManifestVerifier.VerifyFileAgainstManifest(stagedPath, manifest);
                string backupPath = targetPath + StringTable.CachedString715() + Guid.NewGuid().ToString(StringTable.GetString149());
                // File.Replace puts the staged file in place and keeps the old executable under
                // the backup name.
                File.Replace(stagedPath, targetPath, backupPath);
                var start = new ProcessStartInfo(targetPath) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(targetPath) };
                Process.Start(start);
                return 0;
            }
            catch (Exception exception)
            {
                // Any failure becomes the error file that StartUpdateAsync's polling reads, and
                // the exit code is 1.
                File.WriteAllText(Path.Combine(directory, StringTable.GetString65()), exception.Message);
                return 1;
            }
        }
    }
}
