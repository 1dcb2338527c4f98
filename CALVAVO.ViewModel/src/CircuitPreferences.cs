/*
 * Keeps a preferred circuit type for each element type behind an MVVM Light messenger, so callers
 * need only the messenger and not the store itself. The static SetPreference and GetPreference
 * wrap each request in a private message type and send it. A CircuitPreferences instance
 * registered on the same messenger handles these messages against its dictionary. A get works
 * because the handler writes its answer into the message object during Send, and the caller reads
 * it back afterwards. Stored preferences last only as long as that instance, and ResetPreferences
 * wipes them.
 */
using System;
using System.Collections.Generic;
using CALVAVO.Model;
using GalaSoft.MvvmLight.Messaging;

namespace CALVAVO.ViewModel
{
    public class CircuitPreferences
    {
        private class SetPreferenceMessage
        {
            public SetPreferenceMessage(ElementType elementType, CircuitType circuitType)
            {
                ElementType = elementType;
                CircuitType = circuitType;
            }

            public CircuitType CircuitType { get; private set; }
            public ElementType ElementType { get; private set; }
        }


        private class GetPreferenceMessage
        {
            public GetPreferenceMessage(ElementType elementType)
            {
                ElementType = elementType;
                // Starts unanswered, so GetPreference returns null when no registered instance
                // handles the message.
                CircuitType = default(CircuitType?);
            }

            public ElementType ElementType { get; private set; }
            /// <summary>
            /// Settable so the handler can write its answer back into the request that the caller
            /// still holds.
            /// </summary>
            public CircuitType? CircuitType { get; set; }
        }

        public readonly IMessenger _messenger;
        public readonly Dictionary<ElementType, CircuitType> _dic;

        public static void SetPreference(IMessenger messenger, ElementType elementType, CircuitType circuitType)
        {
            SetPreferenceMessage msg = new SetPreferenceMessage(elementType, circuitType);
            messenger.Send(msg);
        }

        public static CircuitType? GetPreference(IMessenger messenger, ElementType elementType)
        {
            GetPreferenceMessage msg = new GetPreferenceMessage(elementType);
            messenger.Send(msg);
            return msg.CircuitType;
        }

        public CircuitPreferences(IMessenger messenger)
        {
            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            _messenger = messenger;

            _dic = new Dictionary<ElementType, CircuitType>();

            // Registration happens here, so static calls made before any instance exists go
            // unanswered and a get returns null.
            _messenger.Register<GetPreferenceMessage>(this, this.HandleGetPreference);
            _messenger.Register<SetPreferenceMessage>(this, this.HandleSetPreference);

        }

        private void HandleGetPreference(GetPreferenceMessage message)
        {
            if (_dic.ContainsKey(message.ElementType))
            {
                message.CircuitType = this._dic[message.ElementType];
            }
            else
            {
                message.CircuitType = default(CircuitType?);
            }
        }

        private void HandleSetPreference(SetPreferenceMessage message)
        {
            // Indexer assignment adds or overwrites, so setting the same element type twice keeps
            // only the later circuit type.
            _dic[message.ElementType] = message.CircuitType;
        }

        public void ResetPreferences()
        {
            _dic.Clear();
        }
    }
}
