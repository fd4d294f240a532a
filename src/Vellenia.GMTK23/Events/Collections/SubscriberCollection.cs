/*
 * Holds the callbacks for one message type and runs them in subscription order. The object-typed
 * public members cast to Action<TMessage> or TMessage before delegating to the private typed ones,
 * so an argument of the wrong type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace Vellenia.GMTK23.Events.Collections
{
    public class SubscriberCollection<TMessage> : ISubscriberCollection
        where TMessage : IEventMessage
    {
        private readonly List<Action<TMessage>> _subscribers = new();

        public int Count => _subscribers.Count;

        private void Add(Action<TMessage> subscriber)
        {
            _subscribers.Add(subscriber);
        }

        private void Remove(Action<TMessage> subscriber)
        {
            // List.Remove drops only the first equal delegate, so a callback added twice must be
            // removed twice.
            _subscribers.Remove(subscriber);
        }

        private void Notify(TMessage message)
        {
            foreach (var subscriber in _subscribers)
            {
                subscriber.Invoke(message);
            }
        }

        public void Add(object subscriber)
        {
            Add((Action<TMessage>)subscriber);
        }

        public void Remove(object subscriber)
        {
            Remove((Action<TMessage>)subscriber);
        }

        public void Notify(object message)
        {
            Notify((TMessage)message);
        }
    }
}
