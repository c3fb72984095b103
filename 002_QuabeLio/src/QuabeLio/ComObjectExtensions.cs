using System.Runtime.InteropServices;
using Tallerel;

namespace QuabeLio
{
    public static class ComObjectExtensions
    {
        /// <summary>The native reference count of a COM object (0 for a managed object).</summary>
        public static int GetReferenceCount(this object comObject)
        {
            if (!comObject.IsComObject())
                return 0;
            // GetIUnknownForObject adds a reference; Release takes it away and returns the count left.
            return Marshal.Release(Marshal.GetIUnknownForObject(comObject));
        }
    }
}
