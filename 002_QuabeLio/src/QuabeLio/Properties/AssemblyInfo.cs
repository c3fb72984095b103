using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Tallerel Booking Outlook add-in")]
[assembly: AssemblyProduct("Tallerel Booking")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("2.3.0.0")]
[assembly: AssemblyFileVersion("2.3.0.0")]
