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

namespace QuabeLio.Descriptors
{
    public class ParticipantDescriptor
    {
        public ParticipantDescriptor Clone() { throw new NotImplementedException(); }
        public string Company { get; set; }
        public string DisplayName { get; }
        public string ExchangeAddress { get; set; }
        public string Firstname { get; set; }
        public FreeBusyDescriptor FreeBusy { get; set; }
        public bool InvitationHasBeenSent { get; set; }
        public string Lastname { get; set; }
        public OlResponseStatus ResponseType { get; set; }
        public string SmtpAddress { get; set; }
    }
}
