/*
 * Code-behind for a popup view that implements IPopupFrame by passing calls on to its host. Close
 * raises the Closed event, and SetTitle raises TitleChange with the given title. Each does nothing
 * when no handler is attached. Once the view is loaded, keyboard focus moves to the confirm
 * button.
 */
using System.Windows.Controls;

using Evvinor.UI.Dialogs;
using Evvinor.Locale.Resources;

namespace Evvinor.Plugin.DeviceVideo.Popup
{
    /// <summary>
    /// InfoBoxMulti.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InfoBoxMulti : UserControl, IPopupFrame
    {
        private event Close _closed = null;
        private event SetTitle _titleChanged = null;

        public InfoBoxMulti()
        {
            InitializeComponent();
            // Focus waits for Loaded, when the button is part of a loaded visual tree.
            Loaded += new System.Windows.RoutedEventHandler(InfoBoxMulti_Loaded);
        }

        void InfoBoxMulti_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ui_btnConfirm.Focus();
        }
        #region IPopupFrame 멤버

        public event Close Closed
        {
            add { this._closed += value; }
            remove { this._closed -= value; }
        }

        public void Close()
        {
            if (this._closed != null)
            {
                this._closed();
            }
        }

        /// <summary>
        /// A plain stored flag that nothing in this control sets.
        /// </summary>
        public bool DialogResult
        {
            get;
            set;
        }

        public event SetTitle TitleChange
        {
            add { this._titleChanged += value; }
            remove { this._titleChanged -= value; }
        }

        public void SetTitle(string title)
        {
            if (this._titleChanged != null)
            {
                this._titleChanged(title);
            }
        }

        #endregion

    }
}
