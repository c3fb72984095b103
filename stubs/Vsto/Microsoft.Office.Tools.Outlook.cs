using Microsoft.Office.Tools;
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem, string primaryCookie, string identifier, object containerComponent);
        RibbonFactory GetRibbonFactory();
    }

    public abstract class FormRegionCollectionBase
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list) { }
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

    public abstract class OutlookAddInBase
    {
        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier) { }
        protected void BeginInit() { throw new NotImplementedException(); }
        protected ICachedDataHost DataHost { get; }
        protected void EndInit() { throw new NotImplementedException(); }
        protected virtual void FinishInitialization() { throw new NotImplementedException(); }
        internal IList<IFormRegion> GetFormRegions() { throw new NotImplementedException(); }
        internal object GetFormRegions(object windowContext, Type type) { throw new NotImplementedException(); }
        protected T GetHostItem<T>(Type type, string primaryCookie) { throw new NotImplementedException(); }
        protected virtual void Initialize() { throw new NotImplementedException(); }
        protected virtual void InitializeDataBindings() { throw new NotImplementedException(); }
        protected virtual void OnShutdown() { throw new NotImplementedException(); }
        protected virtual void OnStartup() { throw new NotImplementedException(); }
        public event EventHandler Shutdown;
        public event EventHandler Startup;
    }
}
