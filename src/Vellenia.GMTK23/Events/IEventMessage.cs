namespace Vellenia.GMTK23.Events
{
    /// <summary>
    /// Marks a message the <see cref="Mediator"/> delivers to its subscribers
    /// </summary>
    public interface IEventMessage
    {
    }
}
