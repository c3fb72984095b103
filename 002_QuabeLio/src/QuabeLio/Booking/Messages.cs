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

namespace QuabeLio.Booking
{
    public static class Messages
    {
        public static string CouldNotConnectToServer { get; }
        public static string ErrorInitializeAddin { get; }
        public static string NewVersionAvailable { get; }
        public static string NoVersionAvailable { get; }
        public static string SynchronizationWarningMessage { get; }
        public static string Synchronizing { get; }
        public static string SyncStatusEnd { get; }
        public static string SyncStatusStart { get; }
        public static string UnableToOpenDefaultBrowser { get; }
    }
}
