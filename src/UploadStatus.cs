/*
 * Lists the states an upload can be in, from Prepare through Cancel.
 */
using System.ComponentModel;

namespace ActiveXLibrary
{
    [Description("上传状态")]
    public enum UploadStatus
    {
        Prepare,
        Upload,
        Finish,
        Failed,
        Suspend,
        Cancel,
    }
}
