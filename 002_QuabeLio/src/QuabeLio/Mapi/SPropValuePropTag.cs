namespace QuabeLio.Mapi
{
    /// <summary>A MAPI property tag whose value is read as a T.</summary>
    public class SPropValuePropTag<T>
    {
        public SPropValuePropTag(uint tag)
        {
            Tag = tag;
        }

        public uint Tag { get; private set; }
        public string Schema { get { return PropTag.SchemaOf(Tag); } }
    }
}
