using System;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Tallerel.Utils
{
	#region WindowsVersion enumeration
	/// <summary>
	/// Version of operating system platform
	/// </summary>
	public enum WindowsVersion
	{
		/// <summary>
		/// Unable to determine platform (may be current platform is not Windows at all)
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Consumer/infotainment version of XP
		/// </summary>
		WindowsXP,
		/// <summary>
		/// Consumer version of Vista
		/// </summary>
		WindowsVista,
		/// <summary>
		/// Consumer version of Seven
		/// </summary>
		Windows7,
		/// <summary>
		/// Consumer version of Eight
		/// </summary>
		Windows8,
		/// <summary>
		/// Consumer version of Eight.1
		/// </summary>
		Windows8Dot1,
		/// <summary>
		/// Consumer version of Ten
		/// </summary>
		Windows10,
		/// <summary>
		/// Still unknown, future OS version for consumers/desktop deployment
		/// </summary>
		FutureDesktop,
		/// <summary>
		/// Windows Server 2003, aka XP Professional x64 Edition
		/// </summary>
		WindowsServer2003,
		/// <summary>
		/// Windows Server 2008 or Windows Vista Server
		/// </summary>
		WindowsServer2008,
		/// <summary>
		/// Windows Server 2008 R2, not for consumer
		/// </summary>
		WindowsServer2008R2,
		/// <summary>
		/// Windows Server 2012, not for consumer
		/// </summary>
		WindowsServer2012,
		/// <summary>
		/// Windows Server 2012 R2, not for consumer
		/// </summary>
		WindowsServer2012R2,
		/// <summary>
		/// Windows Server 2016, not for consumer
		/// </summary>
		WindowsServer2016,
		/// <summary>
		/// Yet unknown, future OS version for server hardware
		/// </summary>
		FutureServer,
	}
	#endregion // WindowsVersion enumeration

	#region Bitness enumeration
	/// <summary>
	/// 32-bit versus 64-bit enumeration.
	/// </summary>
	public enum Bitness
	{
		/// <summary>
		/// 32-bit
		/// </summary>
		_32bit = 0,
		/// <summary>
		/// 64-bit
		/// </summary>
		_64bit = 1,
	}
	#endregion // Bitness enumeration

	#region SecurityIntegrityLevel enumeration
	/// <summary>
	/// Windows Mandatory Integrity Levels used for UIPI when it goes to Vista.
	/// http://msdn.microsoft.com/en-us/library/bb625963.aspx Mandatory Integrity Control
	/// </summary>
	public enum SecurityIntegrityLevel
	{
		/// <summary>
		/// Untrusted
		/// </summary>
		Untrusted = 0x0000,
		/// <summary>
		/// Low Integrity
		/// </summary>
		Low = 0x1000,
		/// <summary>
		/// Medium Integrity
		/// </summary>
		Medium = 0x2000,
		/// <summary>
		/// High Integrity
		/// </summary>
		High = 0x3000,
	}
	#endregion // SecurityIntegrityLevel enumeration

}
