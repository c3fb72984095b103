using System.Text;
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
    public static class TallerelExtensions
    {
        public static Cookie Copy(this Cookie cookie) { throw new NotImplementedException(); }
        public static bool IsComObject(this object value) { throw new NotImplementedException(); }
        public static string ToAggregatedErrorMessage(this Exception exception) { throw new NotImplementedException(); }
        public static string ToHex(this string value, Encoding encoding) { throw new NotImplementedException(); }
    }
}
