// Stands in for the VSTO runtime (Microsoft.VisualStudio.Tools.Applications.Runtime): the startup attribute and the host's entry point.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { Index = index; }
        public int Index { get; }
    }

    /// <summary>What the host calls on the add-in's startup object, in this order, and OnShutdown on exit.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }
}
