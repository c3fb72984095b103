/*
 * Declares no members; DefaultLocalizer implements it.
 */
namespace Tallerel.Localization
{
    public interface ILocalizer
    {
    }
}
