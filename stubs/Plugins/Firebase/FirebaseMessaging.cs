// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): a handler that subscribes to TokenReceived gets the
// device's token on the next frame, as the service hands it after a registration (one token a data folder, as one an
// install); no message arrives unless a test sends one.
using System;
using System.Collections.Generic;
using System.IO;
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
		static FirebaseMessaging() { FrameLoop.OnReset += () => { tokenReceived = null; MessageReceived = null; }; }

		static EventHandler<TokenReceivedEventArgs> tokenReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				tokenReceived += value;
				FrameLoop.pumps.Add(() => { value(null, new TokenReceivedEventArgs(DeviceToken())); return true; });
			}
			remove { tokenReceived -= value; }
		}
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>Test hook: the device token arrives.</summary>
		public static void TestSendToken(string token) { tokenReceived?.Invoke(null, new TokenReceivedEventArgs(token)); }
		/// <summary>Test hook: a push message arrives with the given data.</summary>
		public static void TestSendMessage(IDictionary<string, string> data) { MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage { Data = data })); }

		/// <summary>The token of this device, made at its first registration and kept in its data folder.</summary>
		static string DeviceToken()
		{
			string file = Path.Combine(Application.DataDir, "push-token");
			if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
			return File.ReadAllText(file);
		}
	}
}
