/*
 * Names UploadUtil's two custom window messages as enum values, taking their numbers directly from
 * its constants.
 */
namespace ActiveXLibrary
{
    /// <summary>
    /// UploadUtil发给控件窗口的自定义消息
    /// </summary>
    public enum FuncHandle
    {
        WM_UPDATEPROGRESS = UploadUtil.Custom_UpdateProgress,
        WM_UPDATEMESSAGE = UploadUtil.Custom_UpdateFinish
    }
}
