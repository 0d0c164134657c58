/*
 * Defines two CPU modes with the fixed numeric values zero and one.
 */
namespace Dalvonia.CommonTypes
{
	public enum enumCPUMode
	{
		SmartMode = 0,
		TurboMode = 1
	}
}
