/*
 * Tells a file apart from a folder, and TypeFile is the default zero value.
 */
namespace Dalvonia.Scheduler
{
	public enum ItemType
	{
		TypeFile,
		TypeFolder
	}
}
