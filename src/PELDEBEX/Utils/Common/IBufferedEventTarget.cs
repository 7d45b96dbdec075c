namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Receives a buffered event (the composition joins the event to <see cref="Run"/>).
    /// </summary>
    public interface IBufferedEventTarget
    {
        void Run();
    }
}
