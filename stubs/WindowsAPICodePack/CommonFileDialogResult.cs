// Stand-in for CommonFileDialogResult of Microsoft.WindowsAPICodePack.Dialogs.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }
}
