namespace Tallerel.Interchange
{
    /// <summary>How the booking server identifies the add-in's user (the Connect answer's number).</summary>
    public enum AuthenticationMode
    {
        Password = 1,
        AutomaticIdentification = 2,
    }
}
