/*
 * Implements the registry abstraction over Microsoft.Win32 by wrapping each RegistryKey in a
 * private adapter that forwards calls to it. Each root property builds a new adapter on every
 * access. Subkeys that are opened or created through an adapter are wrapped again, so callers only
 * ever handle IRegistryKey objects. Disposing an adapter disposes the RegistryKey it holds.
 */
using System;
using Microsoft.Win32;

namespace Tallerel.Sys
{
	public class SystemRegistry: ISystemRegistry
	{
		public IRegistryKey ClassesRoot
		{
			get
			{
				return new SystemRegistryKey(Registry.ClassesRoot);
			}
		}

		public IRegistryKey CurrentUser
		{
			get
			{
				return new SystemRegistryKey(Registry.CurrentUser);
			}
		}

		public IRegistryKey LocalMachine
		{
			get
			{
				return new SystemRegistryKey(Registry.LocalMachine);
			}
		}

		public IRegistryKey Users
		{
			get
			{
				return new SystemRegistryKey(Registry.Users);
			}
		}

		public IRegistryKey PerformanceData
		{
			get
			{
				return new SystemRegistryKey(Registry.PerformanceData);
			}
		}

		public IRegistryKey CurrentConfig
		{
			get
			{
				return new SystemRegistryKey(Registry.CurrentConfig);
			}
		}

		public IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView registryView)
		{
			// Lets the caller pick the 32-bit or 64-bit registry view instead of the process
			// default.
			return new SystemRegistryKey(RegistryKey.OpenBaseKey(hKey, registryView));
		}

		private class SystemRegistryKey: IRegistryKey
		{
			private readonly RegistryKey _key;

			public SystemRegistryKey(RegistryKey key)
			{
				// Rejecting null here is why OpenSubKey checks for a missing key before wrapping
				// it.
				if (key == null)
					throw new System.ArgumentNullException("key");
				_key = key;
			}

			public string Name
			{
				get { return _key.Name; }
			}

			public void Dispose()
			{
				_key.Dispose();
			}

			public string[] GetSubKeyNames()
			{
				return _key.GetSubKeyNames();
			}

			public IRegistryKey CreateSubKey(string subkey)
			{
				return new SystemRegistryKey(_key.CreateSubKey(subkey));
			}

			public IRegistryKey OpenSubKey(string name)
			{
				// Opens the subkey read-only.
				return OpenSubKey(name, false);
			}

			public IRegistryKey OpenSubKey(string name, bool writable)
			{
				var subKey = _key.OpenSubKey(name, writable);
				// A missing subkey is returned as null rather than as a wrapper.
				if (subKey == null)
					return null;
				return new SystemRegistryKey(subKey);
			}

			public string[] GetValueNames()
			{
				return _key.GetValueNames();
			}

			public object GetValue(string name)
			{
				return _key.GetValue(name);
			}

			public void SetValue(string name, object value, RegistryValueKind valueKind)
			{
				_key.SetValue(name, value, valueKind);
			}

			public void DeleteValue(string name)
			{
				_key.DeleteValue(name);
			}
		}
	}
}
