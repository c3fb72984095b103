/*
 * Reads single MAPI properties from an Outlook item below the object model. GetValue takes the
 * object's IUnknown, queries it for IMAPIProp, calls HrGetOneProp and then unpacks the returned
 * SPropValue according to the type bits in the tag's low word. The two public overloads differ
 * only in how they cast that result; the binary one wraps a byte array in BinaryPropertyValue.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QuabeLio.Mapi
{
    /// <summary>
    /// Reads a property through Extended MAPI (IMAPIProp of an Outlook object's MAPIOBJECT, HrGetOneProp),
    /// for when the object model's PropertyAccessor cannot give it.
    /// </summary>
    public class MapiHelper
    {
        private static readonly Guid IID_IMAPIProp = new Guid("00020303-0000-0000-C000-000000000046");

        public BinaryPropertyValue GetProperty(object mapiObject, BinaryPropTag property)
        {
            return new BinaryPropertyValue((byte[])GetValue(mapiObject, property.Tag, typeof(byte[])));
        }

        public TReturn GetProperty<TReturn>(object mapiObject, SPropValuePropTag<TReturn> property)
        {
            // For PR_ACCESS (0x0FF40003) the low word 0x0003 selects the Int32 branch, so TReturn
            // must be int; any mismatched T fails at this cast with an InvalidCastException.
            return (TReturn)GetValue(mapiObject, property.Tag, typeof(TReturn));
        }

        /// <summary>An appointment wrapper is read through its item's MAPIOBJECT; anything else is taken as the MAPI object.</summary>
        private static object GetValue(object mapiObject, uint tag, Type type)
        {
            var appointment = mapiObject as OutlookAppointmentItem;
            if (appointment != null)
                mapiObject = appointment.Item.GetType().InvokeMember("MAPIOBJECT", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, appointment.Item, null);
            // All three pointers start here so the finally block can release whatever was
            // obtained; GetIUnknownForObject adds a reference, which the last Release in finally
            // balances.
            IntPtr unknown = Marshal.GetIUnknownForObject(mapiObject), prop = IntPtr.Zero, value = IntPtr.Zero;
            try
            {
                // QueryInterface takes the IID by ref, so the readonly static is first copied into
                // a local.
                var iid = IID_IMAPIProp;
                Marshal.ThrowExceptionForHR(Marshal.QueryInterface(unknown, ref iid, out prop));
                // A failing HRESULT turns into an exception here, and the finally block still
                // releases the interface pointers.
                Marshal.ThrowExceptionForHR(HrGetOneProp(prop, tag, out value));
                // SPropValue: ulPropTag, padding, then the value union at offset 8.
                switch (tag & 0xFFFF)
                {
                    case 0x0003: return Marshal.ReadInt32(value, 8);
                    // PT_BOOLEAN is a 16-bit value, and any nonzero short counts as true.
                    case 0x000B: return Marshal.ReadInt16(value, 8) != 0;
                    // PT_STRING8 and PT_UNICODE hold a pointer to the text, which is copied into a
                    // managed string before the buffer is freed.
                    case 0x001E: return Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(value, 8));
                    case 0x001F: return Marshal.PtrToStringUni(Marshal.ReadIntPtr(value, 8));
                    // The union here is an SBinary: a 32-bit byte count at offset 8, then the byte
                    // pointer at the next pointer slot, 8 + IntPtr.Size, which is 12 in 32-bit
                    // processes and 16 in 64-bit ones.
                    case 0x0102:
                        var bytes = new byte[Marshal.ReadInt32(value, 8)];
                        Marshal.Copy(Marshal.ReadIntPtr(value, 8 + IntPtr.Size), bytes, 0, bytes.Length);
                        return bytes;
                    // Property types other than these five are not unpacked and throw instead.
                    default: throw new NotSupportedException("MAPI property type of " + type + " (tag 0x" + tag.ToString("X8") + ")");
                }
            }
            finally
            {
                // MAPI allocated the value buffer, so it is handed back with MAPIFreeBuffer, and
                // only after its data has been copied out.
                if (value != IntPtr.Zero) MAPIFreeBuffer(value);
                if (prop != IntPtr.Zero) Marshal.Release(prop);
                Marshal.Release(unknown);
            }
        }

        [DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp@12")]
        private static extern int HrGetOneProp(IntPtr mapiProp, uint propTag, out IntPtr propValue);

        [DllImport("MAPI32.DLL")]
        private static extern int MAPIFreeBuffer(IntPtr buffer);
    }
}
