// Stand-in for the host program's device interfaces: connection modes, memory areas and transfers.
using System;

namespace Evvinor.Interface.Device
{
    public enum ConnectionMode
    {
        ON_MTP,
        ON_DISK,
        MassStorage,
        PCLink,
        IPTV,
        USB_SERIAL,
        USB_SERIAL_COM,
        USB_ACCESORY,
        BLUETOOTH,
        WIFI,
        WIFI_PC_SYNC,
        WIFI_PC_SYNC_MODE_PAIRING,
        WIFI_SCREEN_MIRRORING_SYNC,
        WIFI_XSYNC_PC_SYNC,
        WIFI_XSYNC_SCREEN_MIRRORING_SYNC
    }

    public enum DeviceConnectMode
    {
        USB_MODE,
        WIFI_MODE,
        PBA_WIFIMODE
    }

    public enum CallStatus
    {
        START,
        PROGRESSING,
        UPLOAD_PROGRESSING,
        UPLOAD_END,
        CANCELED,
        DOWNLOAD_USE_STORAGE_STREAMMING,
        GetMetaData
    }

    public enum CallError
    {
        NO_ERROR,
        TRANSFER_FAILED,
        CANCELED
    }

    public class CallbackInfo
    {
        public CallStatus Status { get; set; }
        public CallError Error { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Percent done while a transfer is in progress.
        /// </summary>
        public long Current { get; set; }
        public object MetaDataInfo { get; set; }
    }

    /// <summary>
    /// One memory area of a device.
    /// </summary>
    public interface IDeviceConnectionInfo
    {
        string Position { get; }
        string RootPath { get; }
    }

    public interface IDeviceInfo : IDeviceConnectionInfo
    {
        ConnectionMode ConnectionMode { get; }
        IDeviceHelper Parent { get; }
    }

    public interface IDeviceHelper
    {
        string DeviceName { get; }
        string RootPath { get; }
        ConnectionMode ConnectionMode { get; }
        DeviceConnectMode DeviceConnectionMode { get; }

        /// <summary>
        /// The memory area at a position, or null when the device has no such area.
        /// </summary>
        IDeviceInfo GetDeviceInfo(string position);

        string[] GetFiles(IDeviceConnectionInfo area);

        void TransferToPC(IDeviceConnectionInfo conInfo, string[] files, ulong totalSize, string destFolder,
            Func<CallbackInfo, bool> callback, bool isMove, bool overwrite);

        /// <summary>
        /// Copies PC files into a memory area and returns the device paths written.
        /// </summary>
        string[] TransferToDevice(IDeviceConnectionInfo conInfo, string[] files, Func<CallbackInfo, bool> callback);

        bool DeleteFile(string devicePath);
    }
}
