using System.Windows.Forms;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>
    /// The skinned open-file dialog (written for the build: 019's FileViewHelper opens an
    /// OpenFileDialogEx, from this namespace, with a title, a filter and a file name). Windows
    /// Forms' OpenFileDialog is sealed, so it is held and shown as it is.
    /// </summary>
    public class OpenFileDialogEx
    {
        private readonly OpenFileDialog dialog = new OpenFileDialog();

        public string Title { get { return dialog.Title; } set { dialog.Title = value; } }

        public string Filter { get { return dialog.Filter; } set { dialog.Filter = value; } }

        public string FileName { get { return dialog.FileName; } set { dialog.FileName = value; } }

        public DialogResult ShowDialog()
        {
            return dialog.ShowDialog();
        }
    }
}
