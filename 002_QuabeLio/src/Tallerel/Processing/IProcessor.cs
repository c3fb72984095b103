namespace Tallerel.Processing
{
    /// <summary>Hands a piece of work to whatever carries it out.</summary>
    public interface IProcessor
    {
        void Process();
    }
}
