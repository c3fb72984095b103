using System;

namespace QuabeLio.Net
{
    /// <summary>Modules are initialized in ascending order; a module without the attribute has order 0.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializationOrderAttribute : Attribute
    {
        public InitializationOrderAttribute(int order) { Order = order; }

        public int Order { get; private set; }
    }
}
