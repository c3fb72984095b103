namespace QuabeLio.Run
{
    /// <summary>The add-in as AddInRunner takes it.</summary>
    public class BookingAddInWrapper<TAddIn>
    {
        public BookingAddInWrapper(TAddIn addIn)
        {
            AddIn = addIn;
        }

        public TAddIn AddIn { get; private set; }
    }
}
