/*
 * Equals, the hash and both operators all compare the GlobalAppointmentId string ordinally, so two
 * ids whose strings are both null are equal.
 */
namespace QuabeLio.Descriptors
{
    /// <summary>Identifies an appointment by its GlobalAppointmentID; two ids are equal when those are.</summary>
    public class AppointmentId
    {
        public string GlobalAppointmentId { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as AppointmentId;
            return other != null && other.GlobalAppointmentId == GlobalAppointmentId;
        }

        public override int GetHashCode()
        {
            // A null string hashes to 0, which stays consistent with Equals treating two
            // null-string ids as equal.
            return GlobalAppointmentId == null ? 0 : GlobalAppointmentId.GetHashCode();
        }

        public static bool operator ==(AppointmentId a, AppointmentId b)
        {
            // Checks a for null first, so null == null is true and null == id is false without
            // ever calling Equals on null.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(AppointmentId a, AppointmentId b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return GlobalAppointmentId;
        }
    }
}
