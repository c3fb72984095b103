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

namespace Tallerel
{
    public static class Log
    {
        public static void Error(Enum eventType, string message) { throw new NotImplementedException(); }
        public static void Error(Enum eventType, string message, Exception exception) { throw new NotImplementedException(); }
        public static void Error(Enum eventType, string message, object data) { throw new NotImplementedException(); }
        public static void Error(Enum eventType, string message, object data, Exception exception) { throw new NotImplementedException(); }
        public static void Info(Enum eventType, string message) { throw new NotImplementedException(); }
        public static void Info(Enum eventType, string message, object data) { throw new NotImplementedException(); }
    }
}
