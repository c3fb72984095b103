namespace QuabeLio.UI
{
    /// <summary>The add-in's controls in an appointment window: add/edit bookings, the message button and the two quick-booking menus.</summary>
    public class AddInAppointmentUI
    {
        public AddInAppointmentUI(IOutlookButton addBookingsUI, IOutlookButton editBookingsUI, IOutlookButton messageUI, IOutlookPopupMenu quickBookingUI, IOutlookPopupMenu quickBookingOthersUI)
        {
            AddBookings = addBookingsUI;
            EditBookings = editBookingsUI;
            Message = messageUI;
            QuickBooking = quickBookingUI;
            QuickBookingOthers = quickBookingOthersUI;
            AddBookings.Label = "Add bookings";
            EditBookings.Label = "Edit bookings";
            Message.ToolTip = "The bookings on the server differ from this appointment. Click to update the appointment.";
        }

        public IOutlookButton AddBookings { get; private set; }
        public IOutlookButton EditBookings { get; private set; }
        public IOutlookButton Message { get; private set; }
        public IOutlookPopupMenu QuickBooking { get; private set; }
        public IOutlookPopupMenu QuickBookingOthers { get; private set; }

        /// <summary>"Edit bookings" for an appointment with a meeting on the server, else "Add bookings"; enabled when the server can be used.</summary>
        public void ShowBookings(bool hasMeeting, bool enabled)
        {
            AddBookings.Visible = !hasMeeting;
            EditBookings.Visible = hasMeeting;
            AddBookings.Enabled = EditBookings.Enabled = enabled;
        }

        public void ShowQuickBooking(bool visible, bool enabled)
        {
            QuickBooking.Visible = QuickBookingOthers.Visible = visible;
            QuickBooking.Enabled = QuickBookingOthers.Enabled = enabled;
        }
    }
}
