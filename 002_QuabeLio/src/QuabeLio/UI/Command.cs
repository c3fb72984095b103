/*
 * Which AboutDialog button closed the dialog; CLOSE is the default value.
 */
namespace QuabeLio.UI
{
    public enum Command
    {
        CLOSE,
        DOWNLOAD_UPDATE,
        SEND_LOGFILES_TO_SUPPORT,
    }
}
