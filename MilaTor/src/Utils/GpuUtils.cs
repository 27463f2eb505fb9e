using MilaTor.Properties;

namespace MilaTor.Utils
{
	/// <summary>
	/// The choice to start the browser without the GPU; it is kept in the settings and read at
	/// start, so a change applies after a restart.
	/// </summary>
	public static class GpuUtils
	{
		public static bool DisableGpu => Settings.Default.DisableGpu;

		public static void SetDisableGpu(bool disableGpu)
		{
			Settings.Default.DisableGpu = disableGpu;
			Settings.Default.Save();
		}
	}
}
