using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using QuabeLio.Descriptors;
using QuabeLio.Net;
using QuabeLio.Web;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>
    /// Which booking workflow the appointment is in: a new one while the server holds no meeting for it, the edit
    /// workflow once it does; starts that workflow in the browser or, for one resource, directly.
    /// </summary>
    public class AppointmentScenarioStrategy
    {
        const string Workflows = "Booking.NET/Outlook.mvc/";
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
        static readonly Regex CompletionDataInput = new Regex("<input[^>]*\\bid=\"CompletionData\"[^>]*>", RegexOptions.IgnoreCase);
        static readonly Regex ValueAttribute = new Regex("\\bvalue=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        readonly OutlookAppointmentItem _appointmentItem;
        readonly IApplicationService _applicationService;
        readonly ITallerelHttpSession _httpSession;

        public AppointmentScenarioStrategy(OutlookAppointmentItem appointmentItem, IApplicationService applicationService, ITallerelHttpSession httpSession)
        {
            _appointmentItem = appointmentItem;
            _applicationService = applicationService;
            _httpSession = httpSession;
        }

        public bool HasMeeting { get; private set; }

        /// <summary>Asks the server whether it holds a meeting for the appointment (-1: none).</summary>
        public bool Update()
        {
            return HasMeeting = _applicationService.GetMeetingIdByAppointmentId(_appointmentItem.GlobalAppointmentID) != -1;
        }

        string WorkflowPath { get { return Workflows + (HasMeeting ? "EditWorkflow" : "NewWorkflow"); } }

        public BrowserScenario CreateBrowserScenario(AppointmentDescriptor descriptor)
        {
            return new BrowserScenario(_httpSession, WorkflowPath, Form(descriptor, null));
        }

        /// <summary>Books one resource without the browser; null when the workflow did not end in a booking.</summary>
        public MeetingDescription QuickBook(AppointmentDescriptor descriptor, ResourceDescription resource)
        {
            var completionData = FindCompletionData(_httpSession.PostForm(WorkflowPath, Form(descriptor, resource.Id.ToString())));
            return completionData == null ? null : ParseCompletionData(completionData);
        }

        /// <summary>The value of the page's CompletionData field (what BrowserDialog hands over); null when the page has none.</summary>
        public static string FindCompletionData(string page)
        {
            var input = CompletionDataInput.Match(page);
            var value = input.Success ? ValueAttribute.Match(input.Value) : Match.Empty;
            return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
        }

        public static MeetingDescription ParseCompletionData(string completionData)
        {
            return JsonConvert.DeserializeObject<MeetingDescription>(completionData, JsonSettings);
        }

        static IDictionary<string, string> Form(AppointmentDescriptor descriptor, string resourceId)
        {
            var form = new Dictionary<string, string> { { "descriptor", JsonConvert.SerializeObject(descriptor, JsonSettings) } };
            if (resourceId != null) form["resourceId"] = resourceId;
            return form;
        }
    }
}
