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
    public enum UncategorizedLogEvents
    {
        Uncategorized_312,
        Uncategorized_460,
        Uncategorized_461,
        Uncategorized_464,
        Uncategorized_465,
        Uncategorized_466,
        Uncategorized_467,
        Uncategorized_469,
        Uncategorized_472,
        Uncategorized_473,
        Uncategorized_474,
        Uncategorized_475,
        Uncategorized_476,
        Uncategorized_478,
        Uncategorized_479,
        Uncategorized_480,
        Uncategorized_481,
        Uncategorized_482,
        Uncategorized_483,
        Uncategorized_484,
        Uncategorized_485,
        Uncategorized_486,
        Uncategorized_487,
        Uncategorized_614,
        Uncategorized_615,
        Uncategorized_616,
        Uncategorized_617,
        Uncategorized_726,
        Uncategorized_727,
        Uncategorized_728,
        Uncategorized_729,
        Uncategorized_730,
        Uncategorized_731,
        Uncategorized_732,
        Uncategorized_733,
        Uncategorized_734,
        Uncategorized_736,
        Uncategorized_737,
        Uncategorized_738,
        Uncategorized_739,
        Uncategorized_740,
        Uncategorized_741,
        Uncategorized_742,
        Uncategorized_743,
        Uncategorized_744,
        Uncategorized_745,
        Uncategorized_746,
        Uncategorized_747,
        Uncategorized_748,
        Uncategorized_749,
        Uncategorized_750,
        Uncategorized_751,
        Uncategorized_752,
        Uncategorized_811,
        Uncategorized_812,
        Uncategorized_813,
        Uncategorized_814,
        Uncategorized_892,
    }
}
