// Stands in for the VSTO runtime (Microsoft.Office.Tools.Outlook): the add-in base class and the factory the host hands it.
using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem, string primaryCookie, string identifier, object containerComponent);
        RibbonFactory GetRibbonFactory();
    }

    public sealed class HostFactory : Factory
    {
        private readonly RibbonFactory ribbonFactory = new HostRibbonFactory();

        /// <summary>
        /// Every argument is ignored here and a new collection with no panes comes back, whereas
        /// the VSTO runtime's factory builds the task pane collection for the given host item.
        /// </summary>
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem, string primaryCookie, string identifier, object containerComponent)
        {
            return new HostCustomTaskPaneCollection();
        }

        public RibbonFactory GetRibbonFactory() { return ribbonFactory; }
    }

    public abstract class FormRegionCollectionBase
    {
        private readonly IList<IFormRegion> list;

        protected FormRegionCollectionBase(IList<IFormRegion> list) { this.list = list ?? new List<IFormRegion>(); }
    }

    public interface ICachedDataHost
    {
        void FillCachedData(object component);
        bool IsCached(object component, string memberName);
        bool IsCacheInitialized { get; }
        bool NeedsFill(object component, string memberName);
        void StartCaching(object component, string memberName);
        void StopCaching(object component, string memberName);
    }

    public interface IFormRegion
    {
    }

    /// <summary>Host items come from the service provider the host passes in (the Outlook Application for "Application").</summary>
    public abstract class OutlookAddInBase : IEntryPoint
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        protected ICachedDataHost DataHost { get { return null; } }

        protected void BeginInit() { }
        protected void EndInit() { }

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            var item = serviceProvider == null ? null : serviceProvider.GetService(type);
            if (item == null)
                throw new InvalidOperationException("The host provides no " + type.Name + " (" + primaryCookie + ")");
            return (T)item;
        }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { OnStartup(); }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Shutdown;
        public event EventHandler Startup;

        void IEntryPoint.Initialize() { Initialize(); }
        void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
        void IEntryPoint.FinishInitialization() { FinishInitialization(); }
        void IEntryPoint.OnShutdown() { OnShutdown(); }
    }
}
