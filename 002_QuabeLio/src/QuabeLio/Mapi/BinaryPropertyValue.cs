using System.Text;

namespace QuabeLio.Mapi
{
    public class BinaryPropertyValue
    {
        public BinaryPropertyValue(byte[] value)
        {
            Value = value;
        }

        public byte[] Value { get; private set; }

        /// <summary>The bytes read as ASCII text (0 bytes kept), e.g. to find the DN inside a store entry id.</summary>
        public string DecodedString { get { return Value == null ? null : Encoding.ASCII.GetString(Value); } }
    }
}
