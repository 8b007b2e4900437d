// Stand-in for the host program's main-window interfaces: what a plug-in may ask of the host.
using System.Collections.Generic;
using System.Windows.Input;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.DRM;
using Evvinor.Interface.Multimedia.Metadata;

namespace Evvinor.Interface.MainUI
{
    public interface IPluginTree
    {
        DevicePluginBase CurrentPlugin { get; set; }
    }

    public interface IPluginHost
    {
        IPlayerControl Player { get; }
        IPluginTree PluginTree { get; }
        IFileFormatManager FileFormatManager { get; }
        IMetadataManager MetadataManager { get; }
        IDRMService DRMManager { get; }
        ICRMManager CRMManager { get; }

        void SetStatusBarMessage(string message);

        /// <summary>
        /// Puts the page's commands on the main menu; null takes them off.
        /// </summary>
        void SetMainMenu(IList<KeyValuePair<string, ICommand>> commands);

        void EndTest(int actionId, BATErrorCode code, string report);

        /// <summary>
        /// Told by a page once it has listed the device.
        /// </summary>
        void ListingCompleted(DevicePluginBase plugin);
    }
}
