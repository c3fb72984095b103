// Stands in for the VSTO runtime (Microsoft.Office.Tools.Ribbon): ribbons, their controls and events, with Perform* methods the host raises them through.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public interface RibbonControlEventArgs
    {
    }

    public interface RibbonUIEventArgs
    {
    }

    public enum RibbonControlIdType
    {
        Office,
    }

    public interface RibbonControlId
    {
        RibbonControlIdType ControlIdType { get; set; }
        string OfficeId { get; set; }
    }

    public interface RibbonComponent
    {
        event EventHandler Disposed;
        string Name { get; set; }
    }

    public interface RibbonControl : RibbonComponent
    {
        bool Enabled { get; set; }
        string Label { get; set; }
        bool Visible { get; set; }
    }

    public interface RibbonButton : RibbonControl
    {
        event RibbonControlEventHandler Click;
        RibbonControlSize ControlSize { get; set; }
        Image Image { get; set; }
        bool ShowImage { get; set; }
        string SuperTip { get; set; }
    }

    public interface RibbonMenu : RibbonControl
    {
        bool Dynamic { get; set; }
        Image Image { get; set; }
        IList<RibbonControl> Items { get; }
        event RibbonControlEventHandler ItemsLoading;
        bool ShowImage { get; set; }
    }

    public interface RibbonGroup : RibbonComponent
    {
        IList<RibbonControl> Items { get; }
        string Label { get; set; }
        void PerformLayout();
        void ResumeLayout(bool performLayout);
        void SuspendLayout();
        bool Visible { get; set; }
    }

    public interface RibbonTab : RibbonComponent
    {
        RibbonControlId ControlId { get; }
        IList<RibbonGroup> Groups { get; }
        string Label { get; set; }
        void PerformLayout();
        void ResumeLayout(bool performLayout);
        void SuspendLayout();
    }

    public interface RibbonFactory
    {
        RibbonButton CreateRibbonButton();
        RibbonGroup CreateRibbonGroup();
        RibbonMenu CreateRibbonMenu();
        RibbonTab CreateRibbonTab();
    }

    public sealed class HostRibbonFactory : RibbonFactory
    {
        public RibbonButton CreateRibbonButton() { return new HostRibbonButton(); }
        public RibbonGroup CreateRibbonGroup() { return new HostRibbonGroup(); }
        public RibbonMenu CreateRibbonMenu() { return new HostRibbonMenu(); }
        public RibbonTab CreateRibbonTab() { return new HostRibbonTab(); }
    }

    public abstract class HostRibbonComponent : RibbonComponent, IDisposable
    {
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }
        public event EventHandler Disposed;

        protected virtual IEnumerable<HostRibbonComponent> Children { get { return Enumerable.Empty<HostRibbonComponent>(); } }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            foreach (var child in Children.ToList()) child.Dispose();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Layout calls do nothing in this stub; in VSTO they suspend, resume and apply the layout
        /// of the component's controls.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class HostRibbonControl : HostRibbonComponent, RibbonControl
    {
        public bool Enabled { get; set; } = true;
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
    }

    public sealed class HostRibbonButton : HostRibbonControl, RibbonButton, RibbonControlEventArgs
    {
        public event RibbonControlEventHandler Click;
        public RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public string SuperTip { get; set; }

        /// <summary>
        /// The button passes itself as the event arguments, which in this stub expose no members,
        /// whereas VSTO hands a RibbonControlEventArgs whose Control property gives the clicked
        /// control.
        /// </summary>
        public void PerformClick() { Click?.Invoke(this, this); }
    }

    public sealed class HostRibbonMenu : HostRibbonControl, RibbonMenu, RibbonControlEventArgs
    {
        public bool Dynamic { get; set; }
        public Image Image { get; set; }
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public event RibbonControlEventHandler ItemsLoading;
        public bool ShowImage { get; set; }
        protected override IEnumerable<HostRibbonComponent> Children { get { return Items.OfType<HostRibbonComponent>(); } }

        public void PerformItemsLoading() { ItemsLoading?.Invoke(this, this); }
    }

    public sealed class HostRibbonGroup : HostRibbonComponent, RibbonGroup
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        protected override IEnumerable<HostRibbonComponent> Children { get { return Items.OfType<HostRibbonComponent>(); } }
    }

    public sealed class HostRibbonTab : HostRibbonComponent, RibbonTab
    {
        private sealed class Id : RibbonControlId
        {
            public RibbonControlIdType ControlIdType { get; set; }
            public string OfficeId { get; set; }
        }

        public RibbonControlId ControlId { get; } = new Id();
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public string Label { get; set; }
        protected override IEnumerable<HostRibbonComponent> Children { get { return Groups.OfType<HostRibbonComponent>(); } }
    }

    /// <summary>A ribbon lives from its window's Load to its Close; the live ones are what ribbon collections return.</summary>
    public abstract class RibbonBase : IDisposable, RibbonUIEventArgs
    {
        private static readonly List<RibbonBase> live = new List<RibbonBase>();

        protected RibbonBase(RibbonFactory factory)
        {
            Tabs = new List<RibbonTab>();
        }

        public object Context { get; private set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; }
        public event RibbonUIEventHandler Load;
        public event EventHandler Close;

        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }

        internal static IEnumerable<RibbonBase> Live { get { lock (live) return live.ToList(); } }

        public void PerformLoad(object context)
        {
            Context = context;
            lock (live) live.Add(this);
            Load?.Invoke(this, this);
        }

        public void PerformClose()
        {
            lock (live) live.Remove(this);
            Close?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            lock (live) live.Remove(this);
            foreach (var tab in Tabs.OfType<HostRibbonComponent>()) tab.Dispose();
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        private object context;

        protected RibbonCollectionBase(RibbonFactory factory) { this.factory = factory; }

        protected T GetRibbon<T>()
        {
            return RibbonBase.Live.OfType<T>().FirstOrDefault(r => context == null || ReferenceEquals(((RibbonBase)(object)r).Context, context));
        }

        protected T GetRibbonContextCollection<T>(object windowContext)
        {
            var collection = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { factory }, null);
            ((RibbonCollectionBase)(object)collection).context = windowContext;
            return collection;
        }
    }
}
