namespace Tallerel.Interchange
{
    /// <summary>One booking of a meeting, as the booking server describes it.</summary>
    public class BookingInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public string BookingPeriod { get; set; }
        public ResourceDescription Resource { get; set; }
    }
}
