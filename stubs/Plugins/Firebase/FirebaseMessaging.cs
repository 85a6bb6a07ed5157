// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): no token or message arrives unless a test sends one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
	public class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token) { Token = token; }
		public string Token { get; private set; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
		public FirebaseMessage Message { get; private set; }
	}

	public static class FirebaseMessaging
	{
		static FirebaseMessaging() { FrameLoop.OnReset += () => { TokenReceived = null; MessageReceived = null; }; }

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>Test hook: the device token arrives.</summary>
		public static void TestSendToken(string token) { TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token)); }
		/// <summary>Test hook: a push message arrives with the given data.</summary>
		public static void TestSendMessage(IDictionary<string, string> data) { MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage { Data = data })); }
	}
}
