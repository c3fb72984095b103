using System;

namespace Tallerel
{
    public static class MarshalExt
    {
        /// <summary>Collects twice around the finalizers so released COM wrappers really let go of their objects.</summary>
        public static void GcCollectAndFinalize()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
