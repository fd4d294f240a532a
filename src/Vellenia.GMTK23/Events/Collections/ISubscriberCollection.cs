/*
 * Non-generic subscriber list so Mediator can store lists for different message types together.
 */
namespace Vellenia.GMTK23.Events.Collections
{
    public interface ISubscriberCollection
    {
        int Count { get; }

        void Add(object subscriber);

        void Remove(object subscriber);

        void Notify(object message);
    }
}
