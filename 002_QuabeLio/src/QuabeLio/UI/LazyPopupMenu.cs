using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using QuabeLio.Mapi;
using QuabeLio.Net;
using QuabeLio.UI;
using QuabeLio.Web;
using Tallerel;
using Tallerel.Interchange;
using Tallerel.Processing;

namespace QuabeLio.UI
{
    public class LazyPopupMenu : IOutlookPopupMenu
    {
        public LazyPopupMenu(IOutlookPopupMenu menu, Action<IOutlookPopupMenu> render) { }
        public IOutlookPopupMenuItem AddMenuItem(string id, string caption) { throw new NotImplementedException(); }
        public IOutlookPopupMenu AddSubMenu(string caption) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
        public bool Enabled { get; set; }
        public string Label { get; set; }
        public event EventHandler Loading;
        public string Name { get; set; }
        public bool Visible { get; set; }
    }
}
