// Stand-in for the host program's device common library: the base view model's scripted tests.
// They run on the host's test thread, do their work on the device, check it against the device
// folder and the page's table, and report what they saw through EndTest.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Multimedia;

namespace Evvinor.Plugin.DeviceCommonLib
{
    public abstract partial class DeviceCommBaseVM
    {
        public StringBuilder BATStringBuilder { get; set; }

        public void EndTest(BATErrorCode code, string report)
        {
            if (Plugin.PluginHost != null)
                Plugin.PluginHost.EndTest(Plugin.BatActionID, code, report);
        }

        private bool CheckConnection()
        {
            if (!Plugin.IsDispose && Plugin.DeviceHelper != null)
                return true;
            BATStringBuilder.Append("Not connect devices.\n");
            EndTest(BATErrorCode.DEVICE_CONNECTION_ERROR, BATStringBuilder.ToString());
            return false;
        }

        private void AppendFile(string path, string state)
        {
            BATStringBuilder.AppendFormat("File - {0} {1}.\n", path, state);
        }

        private List<string> ListedPaths()
        {
            return _dispatcher.Invoke(() => _itemsTable.Rows.Cast<DataRow>().Select(row => row["FilePath"].ToString()).ToList());
        }

        /// <summary>
        /// The table's rows of the media type whose path or name is one of names (every row when
        /// names is null); missing gets the names that match no row.
        /// </summary>
        private List<DataRow> FindRows(ICollection<string> names, EMediaType type, out List<string> missing)
        {
            List<string> unmatched = new List<string>();
            List<DataRow> rows = _dispatcher.Invoke(() =>
            {
                List<DataRow> found = _itemsTable.Rows.Cast<DataRow>().Where(row =>
                    (names == null || names.Contains(row["FilePath"].ToString()) || names.Contains(row["FileName"].ToString())) &&
                    (Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(row["FilePath"].ToString()) & type) == type).ToList();
                if (names != null)
                    unmatched.AddRange(names.Where(name => !found.Any(row => name == row["FilePath"].ToString() || name == row["FileName"].ToString())));
                return found;
            });
            missing = unmatched;
            foreach (string name in missing)
                AppendFile(name, "is not in the list");
            return rows;
        }

        /// <summary>
        /// Copies PC files into the device, lists it again and checks that each copy is listed.
        /// </summary>
        public void BATImportTest(string[] files, string playlist)
        {
            BATStringBuilder = new StringBuilder("\nVideo Import\n");
            if (!CheckConnection())
                return;

            List<string> videos = new List<string>();
            foreach (string file in files)
            {
                if (!File.Exists(file))
                    AppendFile(file, "does not exist");
                else if (!IsContentsFile(file))
                    AppendFile(file, "is not a video");
                else
                    videos.Add(file);
            }
            if (!string.IsNullOrEmpty(playlist))
                BATStringBuilder.AppendFormat("Playlist - {0} is not used: videos are not kept in playlists.\n", playlist);

            IDeviceConnectionInfo area = ImportTarget();
            if (videos.Count == 0 || area == null)
            {
                EndTest(area == null ? BATErrorCode.DEVICE_CONNECTION_ERROR : BATErrorCode.FILE_NOT_FOUND, BATStringBuilder.ToString());
                return;
            }

            bool failed = false;
            string[] copies = Plugin.DeviceHelper.TransferToDevice(area, videos.ToArray(), info =>
            {
                failed |= info.Error != CallError.NO_ERROR;
                return false;
            });
            ListAndWait();

            List<string> listed = ListedPaths();
            foreach (string copy in copies)
                AppendFile(copy, listed.Contains(copy) ? "is copied and listed" : "is copied but not listed");
            failed |= copies.Length < videos.Count || copies.Any(copy => !listed.Contains(copy));

            BATErrorCode code = failed ? BATErrorCode.FILE_TRANSFER_ERROR
                : videos.Count < files.Length ? BATErrorCode.FILE_NOT_FOUND : BATErrorCode.NONE;
            EndTest(code, BATStringBuilder.ToString());
        }

        public void BATDeleteTest(List<string> files, EMediaType type)
        {
            BATStringBuilder = new StringBuilder("\nVideo Delete\n");
            if (CheckConnection())
                DeleteAndCheck(files, type);
        }

        public void BATDeleteAllTest(EMediaType type)
        {
            BATStringBuilder = new StringBuilder("\nVideo Delete All\n");
            if (CheckConnection())
                DeleteAndCheck(null, type);
        }

        private void DeleteAndCheck(List<string> files, EMediaType type)
        {
            List<string> missing;
            List<DataRow> rows = FindRows(files, type, out missing);
            if (rows.Count == 0)
            {
                EndTest(missing.Count > 0 ? BATErrorCode.FILE_NOT_FOUND : BATErrorCode.NO_CONTENTS, BATStringBuilder.ToString());
                return;
            }

            List<string> paths = _dispatcher.Invoke(() => rows.Select(row => row["FilePath"].ToString()).ToList());
            _dispatcher.Invoke(() => DeleteRows(rows));

            List<string> listed = ListedPaths();
            int left = 0;
            foreach (string path in paths)
            {
                bool deleted = !File.Exists(path) && !listed.Contains(path);
                AppendFile(path, deleted ? "is deleted" : "is still on the device or in the list");
                if (!deleted)
                    left++;
            }
            EndTest(left > 0 ? BATErrorCode.DELETE_ERROR : missing.Count > 0 ? BATErrorCode.FILE_NOT_FOUND : BATErrorCode.NONE, BATStringBuilder.ToString());
        }

        /// <summary>
        /// Checks that the list holds exactly the videos of the device, or of one of its folders (a
        /// full path, or a path under the device folder).
        /// </summary>
        public void BATListTest(EContentsType type, string folder = null)
        {
            BATStringBuilder = new StringBuilder("\nVideo List\n");
            if (!CheckConnection())
                return;
            if (type != ContentsType)
            {
                BATStringBuilder.AppendFormat("This page lists {0}, not {1}.\n", ContentsType, type);
                EndTest(BATErrorCode.NO_CONTENTS, BATStringBuilder.ToString());
                return;
            }

            IDeviceHelper device = Plugin.DeviceHelper;
            string root = folder == null ? null : Path.GetFullPath(Path.Combine(device.RootPath, folder)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (root != null && !Directory.Exists(root))
            {
                BATStringBuilder.AppendFormat("Folder - {0} does not exist.\n", folder);
                EndTest(BATErrorCode.FILE_NOT_FOUND, BATStringBuilder.ToString());
                return;
            }

            Func<string, bool> inFolder = path => root == null || path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            List<string> onDevice = Positions.Select(device.GetDeviceInfo).Where(area => area != null)
                .SelectMany(device.GetFiles).Where(path => inFolder(path) && IsContentsFile(path)).ToList();
            List<string> listed = ListedPaths().Where(inFolder).ToList();

            BATStringBuilder.AppendFormat("{0} videos on the device, {1} in the list.\n", onDevice.Count, listed.Count);
            foreach (string path in onDevice.Except(listed))
                AppendFile(path, "is on the device but not in the list");
            foreach (string path in listed.Except(onDevice))
                AppendFile(path, "is in the list but not on the device");

            BATErrorCode code = onDevice.Count != listed.Count || onDevice.Except(listed).Any() ? BATErrorCode.LIST_MISMATCH
                : onDevice.Count == 0 ? BATErrorCode.NO_CONTENTS : BATErrorCode.NONE;
            EndTest(code, BATStringBuilder.ToString());
        }

        /// <summary>
        /// Saves listed videos (all of them when files is null) to a PC folder and checks each copy
        /// there.
        /// </summary>
        public void BATExportTest(string[] files, string folder, EMediaType type)
        {
            BATStringBuilder = new StringBuilder("\nVideo Export\n");
            if (!CheckConnection())
                return;

            List<string> missing;
            List<DataRow> rows = FindRows(files, type, out missing);
            if (rows.Count == 0)
            {
                EndTest(missing.Count > 0 ? BATErrorCode.FILE_NOT_FOUND : BATErrorCode.NO_CONTENTS, BATStringBuilder.ToString());
                return;
            }

            List<DeviceFile> exported = _dispatcher.Invoke(() => rows.Select(row => new DeviceFile(row)).ToList());
            Directory.CreateDirectory(folder);
            List<DeviceFile> failed = ExportFiles(exported, folder, info => false);
            foreach (DeviceFile file in exported)
                AppendFile(file.Path, failed.Contains(file) ? "is not saved" : "is saved to " + folder);

            EndTest(failed.Count > 0 ? BATErrorCode.FILE_TRANSFER_ERROR : missing.Count > 0 ? BATErrorCode.FILE_NOT_FOUND : BATErrorCode.NONE, BATStringBuilder.ToString());
        }
    }
}
