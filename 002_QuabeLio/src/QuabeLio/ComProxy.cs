using System;
using System.Runtime.InteropServices;
using Tallerel;

namespace QuabeLio
{
    public static class ComProxy
    {
        /// <summary>Wraps an object as T (null when it is not a T) and releases it on Dispose when it is a COM object.</summary>
        public static ComProxy<T> For<T>(object comObject) where T : class
        {
            return new ComProxy<T>(comObject);
        }
    }

    public class ComProxy<T> : IDisposable where T : class
    {
        private object _comObject;

        public ComProxy(object comObject)
        {
            _comObject = comObject;
            Proxy = comObject as T;
        }

        public bool IsNull { get { return Proxy == null; } }
        public T Proxy { get; private set; }

        public void Dispose()
        {
            if (_comObject.IsComObject())
                Marshal.ReleaseComObject(_comObject);
            _comObject = Proxy = null;
        }
    }
}
