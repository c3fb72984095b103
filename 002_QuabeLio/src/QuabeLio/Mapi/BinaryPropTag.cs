namespace QuabeLio.Mapi
{
    /// <summary>A MAPI property tag of type PT_BINARY.</summary>
    public class BinaryPropTag
    {
        public BinaryPropTag(uint tag)
        {
            Tag = tag;
        }

        public uint Tag { get; private set; }
        public string Schema { get { return PropTag.SchemaOf(Tag); } }
    }
}
