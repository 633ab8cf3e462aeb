/*
 * Runs the launcher's provisioning sequence: connect, derive a per-ID directory under the local
 * application data folder, reuse it when its stored archive and every extracted file hash-match,
 * and otherwise download, hash-check the archive against the part of the ID after '-', and extract
 * it. Installation runs under a named system mutex so concurrent launchers do not overwrite each
 * other. Cancellation is one ManualResetEvent that CancelAsync sets, SafeToCancel polls at fixed
 * points, and the mutex wait also watches. Status text goes through the optional StatusCallback on
 * the thread running ProvideClient.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Threading;
using Rebex;
using Rebex.IO.Compression;
using RalviRio.Core;
using Rebex.IO;

namespace RalviRio.ClientLauncher
{
    /// <summary>
    /// Gets a runnable client. It reuses a verified local copy or downloads, verifies and installs
    /// the build the server names, and returns the path of RalviRioClient.exe.
    /// </summary>
    public class ClientLauncherLogic
    {
        /// <summary>
        /// Passed unchanged to ClientLauncherClient.Connect for checking the server certificate.
        /// </summary>
        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Optional. Invoked synchronously from ProvideClient and from the download progress
        /// callback, so slow handlers slow the download.
        /// </summary>
        public Action<string> StatusCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Stays signaled from CancelAsync until the next ProvideClient call resets it. It is
        /// shared by the polling checks and the mutex wait.
        /// </summary>
        ManualResetEvent _cancellationRequested = new ManualResetEvent(false);

        public void CancelAsync()
        {
            _cancellationRequested.Set();
        }

        /// <summary>
        /// The zero timeout makes this a non-blocking poll.
        /// </summary>
        void SafeToCancel()
        {
            if (_cancellationRequested.WaitOne(0))
                throw new OperationCanceledException();
        }

        void SetStatus(string statusText)
        {
            if (StatusCallback != null)
                StatusCallback(statusText);
        }

        public bool CancellationRequested => _cancellationRequested.WaitOne(0);

        public string ProvideClient(string serverName)
        {
            if (serverName == null)
                throw new ArgumentNullException(nameof(serverName));

            // Clears any cancel left over from a previous run. A CancelAsync issued before this
            // line is therefore lost.
            _cancellationRequested.Reset();

            var baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalviRio Client Launcher");
            Directory.CreateDirectory(baseDir);
            Log.Info("Base directory: $", baseDir);

            // Holds the downloaded archive. The outer finally disposes it on every exit path,
            // including the early return of an already valid client.
            Stream result = null;
            try
            {
                SetStatus(SR.LogicConnecting);

                Log.Info("Connecting to server $...", serverName);
                string clientUniqueID;
                // The client is disposed in the inner finally once the download ends, so no
                // connection is held during validation and installation.
                var client = ClientLauncherClient.Connect(serverName, RemoteCertificateValidationCallback);
                string targetDirectory;
                string targetFile;
                try
                {
                    clientUniqueID = client.Connect();
                    Log.Info("Client unique ID: $", clientUniqueID);

                    targetDirectory = Path.Combine(baseDir, clientUniqueID);
                    // The server-supplied ID becomes a path segment. IDs such as "..\x" or an
                    // empty string, which resolve to the base directory itself, are rejected.
                    if (!IsInsideDirectory(baseDir, targetDirectory))
                        throw new Exception("The server returned an invalid client unique ID.");
                    targetFile = Path.Combine(targetDirectory, "RalviRioClient.exe");

                    // A valid existing install returns here without a download. The finally still
                    // reports Disconnecting.
                    if (ValidateClient(targetDirectory, clientUniqueID))
                    {
                        Log.Info("Existing client in " + targetDirectory + " is valid. Using this version.");
                        return targetFile;
                    }

                    SafeToCancel();
                    SetStatus(SR.LogicDownloading);

                    Log.Info("Downloading client...");

                    // Progress is throttled to roughly once per second. The timestamp advances
                    // only when the formatted text changes, so unchanged text is logged on every
                    // later callback.
                    DateTime lastStatusUpdate = DateTime.UtcNow;
                    string lastStatusText = null;
                    result = client.Download(clientUniqueID, (completed, total) =>
                    {
                        if (DateTime.UtcNow >= lastStatusUpdate.AddSeconds(1))
                        {
                            // For example, 5,242,880 bytes gives 5.0 MB.
                            float completedMB = completed / 1024f / 1024f;
                            float totalMB = total / 1024f / 1024f;
                            Log.Info($"{completedMB:N1} MB of {totalMB:N1} MB completed.");

                            string statusText = SR.LogicDownloadingProgress(completedMB, totalMB);
                            if (statusText != lastStatusText)
                            {
                                SetStatus(statusText);

                                lastStatusUpdate = DateTime.UtcNow;
                                lastStatusText = statusText;
                            }
                        }

                        // Throwing here aborts Download from inside its progress callback, and the
                        // HTTP client disposes any partial result.
                        SafeToCancel();
                    });
                    // Null means the server answered 404 for this ID.
                    if (result == null)
                    {
                        Log.Error("The requested client is not available.");
                        throw new Exception("The requested client version is not available.");
                    }

                    Log.Info("Download complete.");
                }
                finally
                {
                    SetStatus(SR.LogicDisconnecting);

                    Log.Info($"Disconnecting from server...");
                    DisposeHelper.DisposeAndNull(ref client);
                }
                // Rewinds so the hash covers the whole archive, wherever the download left the
                // position.
                result.Seek(0, SeekOrigin.Begin);

                // The check runs before the mutex is taken, so a corrupt download never deletes
                // existing installs.
                if (!ValidateArchive(result, clientUniqueID))
                    throw new Exception("The downloaded client is not valid.");

                SafeToCancel();
                SetStatus(SR.LogicInstalling);

                // Perform the actual installation using a mutex to avoid concurrent installations.
                Log.Info("Installing the downloaded client...");
                // The name makes this mutex shared by launcher processes, serializing the cleanup
                // and extraction below.
                using (var mutex = new Mutex(false, "RalviRioClientLauncher.ClientInstallation"))
                {
                    // Some other launcher instance may do the installation for us already, wait...
                    Log.Info("Waiting for other launcher instances to finish installation...");
                    // Returns 0 when the mutex is acquired, 1 when cancellation is signaled, and
                    // WaitHandle.WaitTimeout after 15 seconds, which falls into the default
                    // branch.
                    int index = WaitHandle.WaitAny(new WaitHandle[] { mutex, _cancellationRequested }, 15000);
                    try
                    {
                        switch (index)
                        {
                            case 0:
                                SafeToCancel();

                                // Removes every subdirectory of the base directory, including
                                // older client versions and the target itself. Failures are logged
                                // and skipped.
                                foreach (string directory in Directory.GetDirectories(baseDir, "*", SearchOption.TopDirectoryOnly))
                                {
                                    try
                                    {
                                        InternalDeleteClientDirectory(directory);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Exception($"{nameof(ClientLauncherLogic)}.{nameof(ProvideClient)}:{nameof(InternalDeleteClientDirectory)}", ex);
                                        // ignore exceptions here because DirectoryInfo.Delete may fail because
                                        // other instances of the client might be running.
                                    }
                                }
                                SafeToCancel();

                                // The target is deleted again, this time letting failures
                                // propagate, because extraction requires a clean directory.
                                InternalDeleteClientDirectory(targetDirectory);

                                // install into target directory
                                try
                                {
                                    Directory.CreateDirectory(targetDirectory);

                                    var localFile = Path.Combine(targetDirectory, "RalviRioClientFiles.dat");
                                    // Hashing the archive consumed the stream, so it is rewound
                                    // before being saved.
                                    result.Seek(0, SeekOrigin.Begin);
                                    // The archive is kept as RalviRioClientFiles.dat so ValidateClient
                                    // can recheck the install on the next launch. CreateNew fails if
                                    // the file already exists.
                                    using (var localStream = new FileStream(localFile, FileMode.CreateNew, FileAccess.Write))
                                    {
                                        result.CopyTo(localStream);
                                        localStream.Flush();
                                    }

                                    // Extraction reads the saved file, so the installed files come
                                    // from the same bytes ValidateClient will later hash.
                                    using (var zip = new ZipArchive(localFile))
                                    {
                                        Log.Info("Extracting files...");
                                        // ThrowException makes extraction fail on any name collision,
                                        // e.g. an entry that clashes with RalviRioClientFiles.dat.
                                        zip.ExtractAll(targetDirectory, TransferMethod.Copy, ActionOnExistingFiles.ThrowException);
                                    }
                                }
                                catch
                                {
                                    Log.Info("Rolling back...");
                                    // Removing the partial directory makes the next launch fail
                                    // validation and download again instead of running an
                                    // incomplete client.
                                    InternalDeleteClientDirectory(targetDirectory);

                                    throw;
                                }

                                break;
                            case 1:
                                throw new OperationCanceledException();
                            default:
                                // Reached on timeout, when another process has held the mutex for
                                // the full 15 seconds.
                                throw new Exception("Another launcher instance is currently installing the client.");
                        }
                    }
                    finally
                    {
                        // Released on every path, so that the next install in this or another process does
                        // not find the mutex abandoned.
                        if (index == 0)
                            mutex.ReleaseMutex();
                    }
                }
                // Cancellation after a finished install still throws. The next run finds the
                // install valid and reuses it.
                SafeToCancel();

                return targetFile;
            }
            finally
            {
                DisposeHelper.DisposeAndNull(ref result);
            }
        }

        #region Helper routines

        /// <summary>
        /// A separator is appended before the prefix test, so with base "C:\b" the path "C:\b2"
        /// fails, "C:\b\x" passes, and "C:\b" itself fails. The comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            var basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts only IDs with exactly one '-'. "abc-123" yields "123", while "abc" and "a-b-c"
        /// fail.
        /// </summary>
        private static bool TryParseClientUniqueID(string clientUniqueID, out string hash)
        {
            hash = null;

            var hashSplits = clientUniqueID.Split('-');
            if (hashSplits.Length == 2)
            {
                hash = hashSplits[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// The hash is compared as an exact, case-sensitive string. The stream's position decides
        /// which bytes are hashed, so callers pass a rewound or freshly opened stream.
        /// </summary>
        private static bool ValidateArchive(Stream downloadedStream, string clientUniqueID)
        {
            string hashString;
            if (!TryParseClientUniqueID(clientUniqueID, out hashString))
                return false;

            return hashString == StreamUtilities.ComputeHash(downloadedStream);
        }

        /// <summary>
        /// Any exception, whether an unreadable archive, a locked file or a zip error, counts as
        /// invalid and forces a new download rather than failing the launch.
        /// </summary>
        private static bool ValidateClient(string targetDirectory, string clientUniqueID)
        {
            try
            {
                // We check all files from the downloaded ZIP file. There may be additional files in
                // this directory (from previous versions) but we don't care about them.

                var localArchiveFile = Path.Combine(targetDirectory, "RalviRioClientFiles.dat");
                if (!File.Exists(localArchiveFile))
                {
                    Log.Warn("Archive file does not exist. Download forced.");
                    return false;
                }

                using (var localStream = FileOpener.Open(localArchiveFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (!ValidateArchive(localStream, clientUniqueID))
                    {
                        Log.Warn("Hash mismatch of archive file. Download forced.");
                        return false;
                    }
                }

                Log.Info("Validating content of archive file " + localArchiveFile + " ...");

                using (var zip = new ZipArchive(localArchiveFile))
                {
                    foreach (var item in zip.GetItems())
                    {
                        if (item.IsFile)
                        {
                            Log.Info("Validating " + item.Path + " ...");
                            // Stripping a leading separator keeps Path.Combine from treating the
                            // entry path as rooted and ignoring targetDirectory.
                            var localFile = Path.Combine(targetDirectory, item.Path.TrimStart(Path.DirectorySeparatorChar));

                            if (!File.Exists(localFile))
                            {
                                Log.Warn("The file " + item.Path + " is missing. Download forced.");
                                return false;
                            }

                            using (var zipStream = new MemoryStream())
                            {
                                // Each entry is decompressed fully into memory, so memory use
                                // grows with the largest file in the archive.
                                zip.ExtractFile(item.Path, zipStream);
                                zipStream.Seek(0, SeekOrigin.Begin);

                                using (var localStream = FileOpener.OpenRead(localFile))
                                {
                                    if (StreamUtilities.ComputeHash(zipStream) != StreamUtilities.ComputeHash(localStream))
                                    {
                                        Log.Warn("Validation of file " + localFile + " failed. Download forced.");
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception("Client validation failed. Download forced.", ex);
                return false;
            }
        }

        /// <summary>
        /// Does nothing when the directory is absent. Callers that loop over directories catch its
        /// exceptions themselves.
        /// </summary>
        private void InternalDeleteClientDirectory(string targetDirectory)
        {
            Log.Info("Deleting client in directory $", targetDirectory);

            if (!Directory.Exists(targetDirectory))
                return;

            var targetFile = Path.Combine(targetDirectory, "RalviRioClient.exe");
            if (File.Exists(targetFile))
            {
                // Delete the file first to avoid the DirectoryNotEmpty exception
                // that can be thrown by DirectoryInfo.Delete at times.
                File.Delete(targetFile);
            }

            // The recursive delete removes everything left, including files that are not from the
            // archive.
            Directory.Delete(targetDirectory, true);
        }

        #endregion
    }
}
