/*
 * Abstracts a registry key so that callers can read, write and enumerate its values and subkeys
 * through an interface, and must dispose it after use.
 */
using System;
using Microsoft.Win32;

namespace Tallerel.Sys
{
	public interface IRegistryKey : IDisposable
	{
		string Name { get; }
		string[] GetSubKeyNames();
		IRegistryKey CreateSubKey(string subkey);
		IRegistryKey OpenSubKey(string name);
		IRegistryKey OpenSubKey(string name, bool writable);
		string[] GetValueNames();
		object GetValue(string name);
		void SetValue(string name, object value, RegistryValueKind valueKind);
		void DeleteValue(string name);
	}
}
