/*
 * Contract for a popup menu that can hold items and nested submenus; AddMenuItem and AddSubMenu
 * both return disposable objects.
 */
using System;

namespace QuabeLio
{
    public interface IOutlookPopupMenu : IDisposable
    {
        IOutlookPopupMenuItem AddMenuItem(string id, string caption);
        IOutlookPopupMenu AddSubMenu(string caption);
        void Clear();
        bool Enabled { get; set; }
        string Label { get; set; }
        event EventHandler Loading;
        string Name { get; set; }
        bool Visible { get; set; }
    }
}
