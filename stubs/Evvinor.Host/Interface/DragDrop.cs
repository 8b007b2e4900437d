// Stand-in for the GongSolutions.Wpf.DragDrop library: what a drop carries, and the files in it.
using System.Linq;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public class DropInfo
    {
        public DropInfo(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
        public DragDropEffects Effects { get; set; }
    }
}

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class DropInfoFiles
    {
        /// <summary>
        /// The files of a file drop; empty for any other data.
        /// </summary>
        public static string[] GetFiles(DropInfo dropInfo)
        {
            IDataObject data = dropInfo == null ? null : dropInfo.Data as IDataObject;
            if (data == null || !data.GetDataPresent(DataFormats.FileDrop))
                return new string[0];
            string[] paths = data.GetData(DataFormats.FileDrop) as string[];
            return paths == null ? new string[0] : paths.Where(System.IO.File.Exists).ToArray();
        }
    }
}
