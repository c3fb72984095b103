using Microsoft.Win32;

namespace Tallerel.Sys
{
	/// <summary>
	/// Mirrors the Registry roots and RegistryKey.OpenBaseKey; callers must dispose the keys they
	/// get.
	/// </summary>
	public interface ISystemRegistry
	{
		IRegistryKey ClassesRoot { get; }
		IRegistryKey CurrentUser { get; }
		IRegistryKey LocalMachine { get; }
		IRegistryKey Users { get; }
		IRegistryKey PerformanceData { get; }
		IRegistryKey CurrentConfig { get; }
		IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView registryView);
	}
}
