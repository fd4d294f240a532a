/*
 * Routes event messages by their compile-time type: Subscribe creates the collection for a type on
 * first use, Notify hands a message to the collection for typeof(TMessage), and Unsubscribe
 * discards a collection once it has no callbacks left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellenia.GMTK23.Events.Collections;

namespace Vellenia.GMTK23.Events
{
    public class Mediator : MonoBehaviour
    {
        private readonly Dictionary<Type, ISubscriberCollection> _subscribers = new();

        public void Subscribe<TMessage>(Action<TMessage> receiver)
            where TMessage : IEventMessage
        {
            var messageType = typeof(TMessage);

            // TryAdd leaves an existing collection in place, so only the first subscriber for a
            // type stores a new one.
            _subscribers.TryAdd(messageType, new SubscriberCollection<TMessage>());
            _subscribers[messageType].Add(receiver);
        }

        public void Unsubscribe<TMessage>(Action<TMessage> receiver)
            where TMessage : IEventMessage
        {
            var messageType = typeof(TMessage);

            if (!_subscribers.TryGetValue(messageType, out var subscriberCollection))
            {
                return;
            }

            subscriberCollection.Remove(receiver);

            if (subscriberCollection.Count == 0)
            {
                _subscribers.Remove(messageType);
            }
        }

        public void Notify<TMessage>(TMessage request)
            where TMessage : IEventMessage
        {
            // With no subscribers the message is dropped; a message passed as a base type reaches
            // only that base type's subscribers.
            if (!_subscribers.TryGetValue(typeof(TMessage), out var subscriberCollection))
                return;

            subscriberCollection.Notify(request);
        }
    }
}
