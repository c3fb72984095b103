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

namespace QuabeLio.Net
{
    public class AddInMenu
    {
        public OutlookMenuItem AboutMenuItem { get; }
        public OutlookMenuItem ConnectItem { get; }
        public OutlookMenuItem CreateAccountMenuItem { get; }
        public OutlookMenuItem ImportantMessageMenuItem { get; }
        public OutlookMenuItem LoginMenuItem { get; }
        public OutlookMenuItem SettingsMenuItem { get; }
        public OutlookMenuItem SynchronizeMenuItem { get; }
        public OutlookMenuItem WebMenuItem { get; }
    }
}
