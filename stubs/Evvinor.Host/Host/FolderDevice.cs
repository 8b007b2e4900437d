// Stand-in for the phone: a folder on the PC with one subfolder per memory area, named by its
// Position ("in", "in_2", "in_3" for the phone memory, "out_add1" for the SD card); an area exists
// when its folder does. The connection mode is a setting. Transfers copy on the calling thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Evvinor.Interface.Device;

namespace Evvinor.Host
{
    public class FolderDevice : IDeviceHelper
    {
        private const int ChunkSize = 256 * 1024;

        private class Area : IDeviceInfo
        {
            public Area(FolderDevice device, string position)
            {
                Parent = device;
                Position = position;
                RootPath = Path.Combine(device.RootPath, position);
            }

            public string Position { get; private set; }
            public string RootPath { get; private set; }
            public ConnectionMode ConnectionMode { get { return Parent.ConnectionMode; } }
            public IDeviceHelper Parent { get; private set; }
        }

        public FolderDevice(string rootPath, ConnectionMode connectionMode, string deviceName)
        {
            RootPath = Path.GetFullPath(rootPath);
            ConnectionMode = connectionMode;
            DeviceName = deviceName;
        }

        public string DeviceName { get; private set; }
        public string RootPath { get; private set; }
        public ConnectionMode ConnectionMode { get; private set; }

        public DeviceConnectMode DeviceConnectionMode
        {
            get
            {
                switch (ConnectionMode)
                {
                    case ConnectionMode.WIFI_PC_SYNC_MODE_PAIRING:
                        return DeviceConnectMode.PBA_WIFIMODE;
                    case ConnectionMode.WIFI:
                    case ConnectionMode.WIFI_PC_SYNC:
                    case ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC:
                    case ConnectionMode.WIFI_XSYNC_PC_SYNC:
                    case ConnectionMode.WIFI_XSYNC_SCREEN_MIRRORING_SYNC:
                        return DeviceConnectMode.WIFI_MODE;
                    default:
                        return DeviceConnectMode.USB_MODE;
                }
            }
        }

        public IDeviceInfo GetDeviceInfo(string position)
        {
            return Directory.Exists(Path.Combine(RootPath, position)) ? new Area(this, position) : null;
        }

        public string[] GetFiles(IDeviceConnectionInfo area)
        {
            if (area == null || !Directory.Exists(area.RootPath))
                return new string[0];
            string[] files = Directory.GetFiles(area.RootPath, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            return files;
        }

        private static bool IsIn(string folder, string path)
        {
            return Path.GetFullPath(path).StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies device files of one memory area to a PC folder, calling back START, then
        /// UPLOAD_PROGRESSING with the percent done, then UPLOAD_END. A callback that returns true
        /// stops the copy with CANCELED (error CANCELED); a failure calls back with the error and
        /// PROGRESSING, then ends with UPLOAD_END.
        /// </summary>
        public void TransferToPC(IDeviceConnectionInfo conInfo, string[] files, ulong totalSize, string destFolder,
            Func<CallbackInfo, bool> callback, bool isMove, bool overwrite)
        {
            string error = null;
            if (conInfo == null)
                error = "The memory area is not on the device.";
            else if (files.Any(file => !IsIn(conInfo.RootPath, file)))
                error = "A file is not in the memory area " + conInfo.Position + ".";

            List<KeyValuePair<string, string>> copies = files.Select(file =>
                new KeyValuePair<string, string>(file, Path.Combine(destFolder, Path.GetFileName(file)))).ToList();
            Copy(copies, (long)totalSize, callback, overwrite, isMove, error);
        }

        /// <summary>
        /// Copies PC files into a memory area, a file whose name is taken getting a numbered name,
        /// with the same callbacks as TransferToPC.
        /// </summary>
        public string[] TransferToDevice(IDeviceConnectionInfo conInfo, string[] files, Func<CallbackInfo, bool> callback)
        {
            List<KeyValuePair<string, string>> copies = new List<KeyValuePair<string, string>>();
            if (conInfo == null)
            {
                Copy(copies, 0, callback, false, false, "The memory area is not on the device.");
                return new string[0];
            }
            foreach (string file in files)
            {
                string target = Path.Combine(conInfo.RootPath, Path.GetFileName(file));
                for (int number = 1; File.Exists(target) || copies.Any(copy => copy.Value == target); number++)
                {
                    target = Path.Combine(conInfo.RootPath, string.Format("{0} ({1}){2}",
                        Path.GetFileNameWithoutExtension(file), number, Path.GetExtension(file)));
                }
                copies.Add(new KeyValuePair<string, string>(file, target));
            }
            Copy(copies, 0, callback, false, false, null);
            return copies.Where(copy => File.Exists(copy.Value)).Select(copy => copy.Value).ToArray();
        }

        public bool DeleteFile(string devicePath)
        {
            if (!IsIn(RootPath, devicePath))
                return false;
            try
            {
                File.Delete(devicePath);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return !File.Exists(devicePath);
        }

        private static void Copy(List<KeyValuePair<string, string>> copies, long totalSize, Func<CallbackInfo, bool> callback,
            bool overwrite, bool isMove, string error)
        {
            if (totalSize <= 0)
                totalSize = copies.Sum(copy => File.Exists(copy.Key) ? new FileInfo(copy.Key).Length : 0);
            if (callback(new CallbackInfo { Status = CallStatus.START }))
            {
                Canceled(callback, null);
                return;
            }
            if (error != null)
            {
                Failed(callback, error);
                return;
            }

            byte[] buffer = new byte[ChunkSize];
            long done = 0;
            foreach (KeyValuePair<string, string> copy in copies)
            {
                bool created = false;
                bool canceled = false;
                try
                {
                    if (!overwrite && File.Exists(copy.Value))
                        throw new IOException(copy.Value + " already exists.");
                    using (FileStream source = new FileStream(copy.Key, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (FileStream target = new FileStream(copy.Value, FileMode.Create, FileAccess.Write))
                    {
                        created = true;
                        int read;
                        while (!canceled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, read);
                            done += read;
                            long percent = totalSize > 0 ? Math.Min(100, done * 100 / totalSize) : 100;
                            KeepCallerResponsive();
                            canceled = callback(new CallbackInfo { Status = CallStatus.UPLOAD_PROGRESSING, Current = percent });
                        }
                    }
                    if (canceled)
                    {
                        Canceled(callback, copy.Value);
                        return;
                    }
                    File.SetLastWriteTime(copy.Value, File.GetLastWriteTime(copy.Key));
                    if (isMove)
                        File.Delete(copy.Key);
                }
                catch (Exception e)
                {
                    if (!(e is IOException) && !(e is UnauthorizedAccessException))
                        throw;
                    if (created)
                        File.Delete(copy.Value);
                    Failed(callback, e.Message);
                    return;
                }
            }
            callback(new CallbackInfo { Status = CallStatus.UPLOAD_END });
        }

        private static void Failed(Func<CallbackInfo, bool> callback, string message)
        {
            callback(new CallbackInfo { Status = CallStatus.PROGRESSING, Error = CallError.TRANSFER_FAILED, ErrorMessage = message });
            callback(new CallbackInfo { Status = CallStatus.UPLOAD_END, Error = CallError.TRANSFER_FAILED, ErrorMessage = message });
        }

        private static void Canceled(Func<CallbackInfo, bool> callback, string partialCopy)
        {
            if (partialCopy != null)
                File.Delete(partialCopy);
            callback(new CallbackInfo { Status = CallStatus.CANCELED, Error = CallError.CANCELED });
        }

        /// <summary>
        /// A copy made on a window's thread lets that window draw its progress and take a cancel
        /// click between chunks.
        /// </summary>
        private static void KeepCallerResponsive()
        {
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null)
                dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
