/*
 * Parses the command line into a device folder, a connection mode, a device name and a requests
 * file. It reads the requests, then runs a WPF application with a single `HostWindow` and returns
 * the application's exit code. Any argument it does not accept prints the usage text and ends with
 * exit code 1 before any window is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;

namespace DeviceVideoHost
{
    /// <summary>
    /// Starts the example host: DeviceVideoHost [device folder] [--mode=ConnectionMode]
    /// [--name=device name] [--requests=requests file].
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "DeviceVideoHost [device folder] [--mode=ON_MTP|ON_DISK|WIFI_PC_SYNC|...] [--name=Phone] [--requests=file]\n" +
            "A requests file holds one test request a line: ACTION|folder|file|file...";

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            string folder = null;
            string name = "Phone";
            string requestsFile = null;
            ConnectionMode mode = ConnectionMode.ON_MTP;
            foreach (string arg in args)
            {
                // The mode name is matched case-insensitively, so "--mode=on_disk" gives
                // `ON_DISK`. A value that fails to parse falls through to the last branch, since
                // it starts with "--", and prints the usage text.
                if (arg.StartsWith("--mode=") && Enum.TryParse(arg.Substring(7), true, out mode))
                    continue;
                // A repeated --name or --requests option overrides the earlier one.
                if (arg.StartsWith("--name="))
                    name = arg.Substring(7);
                else if (arg.StartsWith("--requests="))
                    requestsFile = arg.Substring(11);
                else if (!arg.StartsWith("--") && folder == null)
                    folder = arg;
                else
                {
                    Console.WriteLine(Usage);
                    return 1;
                }
            }

            // With no requests file, the list is empty, so `Host_Listed` returns without starting
            // a task.
            List<ActionRequest> requests = requestsFile == null ? new List<ActionRequest>() : ReadRequests(requestsFile);
            Application application = new Application();
            // `Run` blocks until the application shuts down and then returns its exit code.
            return application.Run(new HostWindow(folder, mode, name, requests));
        }

        /// <summary>
        /// One request a line: the action, then its folder and its files, split by '|'; empty lines
        /// and lines starting with '#' are skipped. A request's ID is its line number.
        /// </summary>
        private static List<ActionRequest> ReadRequests(string path)
        {
            List<ActionRequest> requests = new List<ActionRequest>();
            string[] lines = File.ReadAllLines(path);
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                // For example, "ACTION | Videos | a.mp4 | | b.mp4" gives the fields ACTION,
                // Videos, a.mp4, an empty field and b.mp4. The action is parsed
                // case-insensitively, and an unknown name makes `Enum.Parse` throw, which is not
                // caught here.
                string[] fields = line.Split('|').Select(field => field.Trim()).ToArray();
                ActionRequest request = new ActionRequest
                {
                    ActionID = index + 1,
                    Action = (BATAction)Enum.Parse(typeof(BATAction), fields[0], true),
                    Parameter = new ActionParameter { Folder = fields.Length > 1 ? fields[1] : null }
                };
                // Empty file fields are dropped, so the example line yields just a.mp4 and b.mp4.
                request.Parameter.FileList.AddRange(fields.Skip(2).Where(field => field.Length > 0));
                requests.Add(request);
            }
            return requests;
        }
    }
}
