/*
 * Pairs an interval count with its unit, so a default value means zero hours.
 */
namespace Dalvonia.Versioning
{
	public struct BackupInterval
	{
		public int nInterval;
		public IntervalDescription enumIntervalDesc;
	}

	public enum IntervalDescription
	{
		Hours = 0,
		Minutes = 1
	}
}
