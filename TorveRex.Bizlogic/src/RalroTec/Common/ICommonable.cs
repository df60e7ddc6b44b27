/*
 * Lets callers substitute file-open, file-save and folder dialogs; each method takes a dialog and
 * returns one.
 */
using System.Windows.Forms;

namespace RalroTec.Common
{
    /// <summary>
    /// 对话框接口
    /// </summary>
    public interface ICommonable
    {
        OpenFileDialog OpenFileDialogMock(OpenFileDialog ofd);
        SaveFileDialog SaveFileDialogMock(SaveFileDialog sfd);
        FolderBrowserDialog FolderBrowserDialogMock(FolderBrowserDialog fbd);
    }
}
