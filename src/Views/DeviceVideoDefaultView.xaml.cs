using System.Windows;
using System.Windows.Controls;

namespace Evvinor.Plugin.DeviceVideo.Views
{
    public partial class DeviceVideoDefaultView : UserControl
    {
        /// <summary>
        /// Code-behind for a user control whose constructor only loads its XAML-defined content.
        /// </summary>
        public DeviceVideoDefaultView()
        {
            InitializeComponent();
        }        
    }
}
