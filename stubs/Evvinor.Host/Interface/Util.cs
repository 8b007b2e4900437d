// Stand-in for the host program's utility libraries: loggers and a timer delegate.
using System.Diagnostics;

namespace Evvinor.Interface.Util
{
    public delegate void NoParamTimerDelegete();
}

namespace Evvinor.Common.Util
{
    public static class THNRLogger
    {
        public static void OutputDebugString(string message)
        {
            Trace.WriteLine(message);
        }
    }
}

namespace Evvinor.Plugin.DeviceCommonLib.ViewModel
{
    public static class EvvinorLogger
    {
        public static void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
