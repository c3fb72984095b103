namespace QuabeLio
{
    /// <summary>The Office release the add-in runs in, in release order.</summary>
    public enum OfficeVersion
    {
        Office_2007 = 12,
        Office_2010 = 14,
        Office_2013 = 15,
        Office_2016 = 16,
    }
}
