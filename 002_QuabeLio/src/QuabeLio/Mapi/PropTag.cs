namespace QuabeLio.Mapi
{
    public static class PropTag
    {
        public static readonly BinaryPropTag PR_STORE_ENTRYID = new BinaryPropTag(0x0FFB0102);
        /// <summary>The access the current user has to an item (MAPI_ACCESS_MODIFY = 1, ...).</summary>
        public static readonly SPropValuePropTag<int> PR_ACCESS = new SPropValuePropTag<int>(0x0FF40003);

        internal static string SchemaOf(uint tag)
        {
            return "http://schemas.microsoft.com/mapi/proptag/0x" + tag.ToString("X8");
        }
    }
}
