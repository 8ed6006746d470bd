// Analytics stand-in for Firebase Messaging (Firebase.Messaging): handlers can be added and topics
// subscribed, but no token or message ever arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// Topics passed to SubscribeAsync, in order.
        /// </summary>
        public static readonly List<string> SubscribedTopics = new List<string>();

        private static EventHandler<TokenReceivedEventArgs> tokenReceived;
        private static EventHandler<MessageReceivedEventArgs> messageReceived;

        /// <summary>
        /// Kept, never raised: no token arrives here.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
            }
            remove
            {
                tokenReceived -= value;
            }
        }

        /// <summary>
        /// Kept, never raised: no message arrives here.
        /// </summary>
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add
            {
                messageReceived += value;
            }
            remove
            {
                messageReceived -= value;
            }
        }

        public static Task SubscribeAsync(string topic)
        {
            SubscribedTopics.Add(topic);
            return Task.CompletedTask;
        }
    }
}
