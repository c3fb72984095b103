using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools.Ribbon
{
    public abstract class RibbonBase
    {
        protected RibbonBase(RibbonFactory factory) { }
        public event EventHandler Close;
        public object Context { get; }
        protected virtual void Dispose(bool disposing) { throw new NotImplementedException(); }
        public event RibbonUIEventHandler Load;
        public string Name { get; set; }
        public void ResumeLayout(bool performLayout) { throw new NotImplementedException(); }
        public string RibbonType { get; set; }
        public void SuspendLayout() { throw new NotImplementedException(); }
        public IList<RibbonTab> Tabs { get; }
    }

    public interface RibbonButton : RibbonControl
    {
        event RibbonControlEventHandler Click;
        RibbonControlSize ControlSize { get; set; }
        Image Image { get; set; }
        bool ShowImage { get; set; }
        string SuperTip { get; set; }
    }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
        protected T GetRibbon<T>() { throw new NotImplementedException(); }
        protected T GetRibbonContextCollection<T>(object windowContext) { throw new NotImplementedException(); }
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

    public interface RibbonControlEventArgs
    {
    }

    public interface RibbonControlId
    {
        RibbonControlIdType ControlIdType { get; set; }
        string OfficeId { get; set; }
    }

    public enum RibbonControlIdType
    {
        Office,
    }

    public interface RibbonFactory
    {
        RibbonButton CreateRibbonButton();
        RibbonGroup CreateRibbonGroup();
        RibbonMenu CreateRibbonMenu();
        RibbonTab CreateRibbonTab();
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

    public interface RibbonMenu : RibbonControl
    {
        bool Dynamic { get; set; }
        Image Image { get; set; }
        IList<RibbonControl> Items { get; }
        event RibbonControlEventHandler ItemsLoading;
        bool ShowImage { get; set; }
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

    public interface RibbonUIEventArgs
    {
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
}
