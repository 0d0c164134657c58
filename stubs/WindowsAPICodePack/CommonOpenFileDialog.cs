// Stand-in for CommonOpenFileDialog of Microsoft.WindowsAPICodePack.Dialogs (the Vista COM file dialog):
// the members the project calls, over FolderBrowserDialog and OpenFileDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                }
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.FileName;
                }
            }
            return CommonFileDialogResult.Ok;
        }

        /// <summary>The Windows dialog holds a native object; here each ShowDialog disposes its own.</summary>
        public void Dispose()
        {
        }
    }
}
