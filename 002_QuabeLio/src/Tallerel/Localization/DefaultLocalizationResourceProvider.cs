/*
 * Holds no members; DefaultLocalizer takes an instance of it.
 */
namespace Tallerel.Localization
{
    public class DefaultLocalizationResourceProvider
    {
    }
}
