// Stand-in for the GameSparks client SDK (GameSparks.Api.Messages), written for this project from
// its callers in src/. A message is a JSON object that the backend sends on its own ("@class" e.g.
// ".ChallengeWonMessage", "messageId", "challenge", "extCode"); GS.ReceiveMessage hands it to the
// static Listener of its class on the main thread at the start of a frame.
using System;
using System.Reflection;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public abstract class GSMessage : GSTypedResponse
    {
        protected GSMessage(GSData data) : base(data)
        {
        }

        public string MessageId
        {
            get { return BaseData.GetString("messageId"); }
        }

        /// <summary>Raises the Listener of the message's class; a class nobody listens for is dropped.</summary>
        internal static void Deliver(GSData data)
        {
            switch (data.GetString("@class"))
            {
                case ".ChallengeDeclinedMessage":
                    ChallengeDeclinedMessage.Raise(data);
                    break;
                case ".ChallengeDrawnMessage":
                    ChallengeDrawnMessage.Raise(data);
                    break;
                case ".ChallengeExpiredMessage":
                    ChallengeExpiredMessage.Raise(data);
                    break;
                case ".ChallengeIssuedMessage":
                    ChallengeIssuedMessage.Raise(data);
                    break;
                case ".ChallengeLostMessage":
                    ChallengeLostMessage.Raise(data);
                    break;
                case ".ChallengeStartedMessage":
                    ChallengeStartedMessage.Raise(data);
                    break;
                case ".ChallengeTurnTakenMessage":
                    ChallengeTurnTakenMessage.Raise(data);
                    break;
                case ".ChallengeWonMessage":
                    ChallengeWonMessage.Raise(data);
                    break;
                case ".ScriptMessage":
                    ScriptMessage.Raise(data);
                    break;
            }
        }
    }

    /// <summary>A message class with its own static Listener.</summary>
    public abstract class GSMessage<T> : GSMessage where T : GSMessage<T>
    {
        public static event Action<T> Listener;

        protected GSMessage(GSData data) : base(data)
        {
        }

        internal static void Raise(GSData data)
        {
            var message = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { data }, null);
            Listener?.Invoke(message);
        }
    }

    /// <summary>A challenge message; each message class has its own _Challenge type.</summary>
    public abstract class GSChallengeMessage<T> : GSMessage<T> where T : GSChallengeMessage<T>
    {
        protected GSChallengeMessage(GSData data) : base(data)
        {
        }

        public _Challenge Challenge
        {
            get { return Wrap(BaseData.GetGSData("challenge"), data => new _Challenge(data)); }
        }

        public class _Challenge : GSChallenge
        {
            internal _Challenge(GSData data) : base(data)
            {
            }
        }
    }

    public class ChallengeDeclinedMessage : GSChallengeMessage<ChallengeDeclinedMessage>
    {
        private ChallengeDeclinedMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeDrawnMessage : GSChallengeMessage<ChallengeDrawnMessage>
    {
        private ChallengeDrawnMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeExpiredMessage : GSChallengeMessage<ChallengeExpiredMessage>
    {
        private ChallengeExpiredMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeIssuedMessage : GSChallengeMessage<ChallengeIssuedMessage>
    {
        private ChallengeIssuedMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeLostMessage : GSChallengeMessage<ChallengeLostMessage>
    {
        private ChallengeLostMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeStartedMessage : GSChallengeMessage<ChallengeStartedMessage>
    {
        private ChallengeStartedMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeTurnTakenMessage : GSChallengeMessage<ChallengeTurnTakenMessage>
    {
        private ChallengeTurnTakenMessage(GSData data) : base(data)
        {
        }
    }

    public class ChallengeWonMessage : GSChallengeMessage<ChallengeWonMessage>
    {
        private ChallengeWonMessage(GSData data) : base(data)
        {
        }
    }

    /// <summary>A cloud-code message; the game tells them apart by ExtCode (e.g. "friendRequestMessage").</summary>
    public class ScriptMessage : GSMessage<ScriptMessage>
    {
        private ScriptMessage(GSData data) : base(data)
        {
        }

        public string ExtCode
        {
            get { return BaseData.GetString("extCode"); }
        }
    }
}
