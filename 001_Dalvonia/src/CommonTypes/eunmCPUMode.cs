namespace Dalvonia.CommonTypes
{
	/// <summary>
	/// Values are set explicitly, so renumbering or reordering members changes any stored mode.
	/// </summary>
	public enum eunmCPUMode
	{
		SmartMode = 0,
		TurboMode = 1
	}
}
