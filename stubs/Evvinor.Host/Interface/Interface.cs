// Stand-in for the host program's common interfaces: manager kinds and usage statistics (CRM).
using System;

namespace Evvinor.Interface
{
    public enum ManagerType
    {
        MULTIMEDIA
    }

    public enum CRM_Category
    {
        APP_DETAIL_MEDIA
    }

    public enum DVideoAction
    {
        VIDEO_PLAY
    }

    public interface ICRMManager
    {
        void AddAction(CRM_Category category, Enum action, bool value);
    }
}
