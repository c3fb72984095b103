/*
 * Calls the booking server's Outlook service through the shared HTTP session and reports whether
 * it can be called. Appointment lookups go out as one-field form posts, and resource lookups go
 * out as JSON posts carrying the period. IsAvailable is read from the connectivity object each
 * time, and every connectivity change is passed on as AvailabilityChanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using QuabeLio.Net;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>IApplicationService over the add-in's session; AddInRunner registers one with IoC.</summary>
    public class ApplicationService : IApplicationService
    {
        const string Service = "Booking.NET/OutlookService.mvc/";
        /// <summary>
        /// Dates are read and written in the Microsoft JSON date form, the same settings
        /// AppointmentScenarioStrategy uses for meeting descriptions.
        /// </summary>
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
        readonly ITallerelHttpSession _session;
        readonly IConnectivity _connectivity;

        public ApplicationService(ITallerelHttpSession session, IConnectivity connectivity)
        {
            _session = session;
            _connectivity = connectivity;
            // Any connectivity change is forwarded, even one that leaves IsAvailable unchanged, so
            // handlers must read IsAvailable again.
            _connectivity.ConnectivityChanged += (sender, e) => AvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler AvailabilityChanged;

        public bool IsAvailable { get { return _connectivity.IsConnected && _connectivity.IsAuthenticated; } }

        public int GetMeetingIdByAppointmentId(string appointmentId)
        {
            // The body is trimmed of whitespace and then of quotes, so a JSON string reply such as
            // "42" parses as 42. Any non-numeric reply throws FormatException.
            return int.Parse(_session.PostForm(Service + "GetMeetingIdByAppointmentId", Form(appointmentId)).Trim().Trim('"'));
        }

        /// <summary>Null when the server holds no meeting for the appointment.</summary>
        public MeetingDescription GetMeetingInfoByAppointmentId(string appointmentId)
        {
            return JsonConvert.DeserializeObject<MeetingDescription>(_session.PostForm(Service + "GetMeetingInfoByAppointmentId", Form(appointmentId)), JsonSettings);
        }

        public IList<ResourceDescription> GetResourceList(DateTime start, DateTime end)
        {
            // A null reply becomes an empty list, so callers can enumerate without a null check.
            return _session.PostJson<List<ResourceDescription>>(Service + "GetResourceList", new { Start = start, End = end }) ?? new List<ResourceDescription>();
        }

        public IList<ResourceDescription> GetOtherResourceList(DateTime start, DateTime end)
        {
            return _session.PostJson<List<ResourceDescription>>(Service + "GetOtherResourceList", new { Start = start, End = end }) ?? new List<ResourceDescription>();
        }

        static IDictionary<string, string> Form(string appointmentId)
        {
            return new Dictionary<string, string> { { "appointmentId", appointmentId } };
        }
    }
}
