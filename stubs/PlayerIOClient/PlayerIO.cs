// Stand-in for the Player.IO client (PlayerIO, Client, Multiplayer, Connection, Message, PlayerIOError); the game's server is not rebuilt, nothing is sent.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// Entry point: connecting answers at once with a client for the user id given. After UnityInit, the answers of
	/// BigDB and the rooms' messages arrive on a later frame (the frame after the request) through that behaviour, as
	/// Player.IO's Unity client delivers them; without it (or once it is destroyed), and for requests made between
	/// frames (the host's own calls), they arrive at once.
	/// </summary>
	public static class PlayerIO
	{
		private static MonoBehaviour s_Dispatcher;
		private static readonly List<KeyValuePair<int, Action>> s_Pending = new List<KeyValuePair<int, Action>>();

		public static void UnityInit(MonoBehaviour behaviour)
		{
			s_Pending.Clear();
			s_Dispatcher = behaviour;
			behaviour.StartCoroutine(Dispatch());
		}

		internal static void Post(Action callback)
		{
			if (s_Dispatcher == null || !Engine.s_InFrame)
			{
				callback();
			}
			else
			{
				s_Pending.Add(new KeyValuePair<int, Action>(Time.s_FrameCount, callback));
			}
		}

		private static IEnumerator Dispatch()
		{
			while (true)
			{
				yield return null;
				while (s_Pending.Count > 0 && s_Pending[0].Key < Time.s_FrameCount)
				{
					Action callback = s_Pending[0].Value;
					s_Pending.RemoveAt(0);
					try
					{
						callback();
					}
					catch (Exception e)
					{
						Engine.LogException(e);
					}
				}
			}
		}

		public static void Connect(string gameId, string connectionId, string userId, object auth, object partnerId, Action<Client> successCallback, Action<PlayerIOError> errorCallback)
		{
			if (string.IsNullOrEmpty(userId))
			{
				if (errorCallback != null)
				{
					errorCallback(new PlayerIOError("No user id given"));
				}
				return;
			}
			successCallback(new Client(userId));
		}
	}

	/// <summary>A connected user: the database and the multiplayer service.</summary>
	public class Client
	{
		private readonly string m_UserId;
		private readonly BigDB m_BigDB = new BigDB();
		private readonly Multiplayer m_Multiplayer = new Multiplayer();

		internal Client(string userId)
		{
			m_UserId = userId;
		}

		public string ConnectUserId
		{
			get { return m_UserId; }
		}

		public BigDB BigDB
		{
			get { return m_BigDB; }
		}

		public Multiplayer Multiplayer
		{
			get { return m_Multiplayer; }
		}
	}

	/// <summary>Multiplayer service: joining a room answers with a connection to it.</summary>
	public class Multiplayer
	{
		public void CreateJoinRoom(string roomId, string roomType, bool visible, object roomData, object joinData, Action<Connection> successCallback, Action<PlayerIOError> errorCallback)
		{
			successCallback(new Connection());
		}
	}

	/// <summary>
	/// A room connection. The room plays the game's server for "MatchMaking"
	/// (user id, ranked skill): it answers "FoundMatch" with the key of another player's stored base (see
	/// BigDB.FindOpponent), else "NoFoundMatch", delivered to the message handlers through PlayerIO.Post.
	/// </summary>
	public class Connection
	{
		private readonly List<Action<object, Message>> m_Handlers = new List<Action<object, Message>>();

		public bool Connected
		{
			get { return true; }
		}

		public void AddOnMessage(Action<object, Message> handler)
		{
			m_Handlers.Add(handler);
		}

		public void Send(string type, string arg0, int arg1)
		{
			if (type == "MatchMaking")
			{
				string key = BigDB.FindOpponent(arg0, arg1);
				Message answer = key != null ? new Message("FoundMatch", key) : new Message("NoFoundMatch");
				PlayerIO.Post(delegate
				{
					foreach (Action<object, Message> handler in m_Handlers.ToArray())
					{
						handler(this, answer);
					}
				});
			}
		}
	}

	/// <summary>A message: its type and its values.</summary>
	public class Message
	{
		private readonly string m_Type;
		private readonly object[] m_Values;

		internal Message(string type, params object[] values)
		{
			m_Type = type;
			m_Values = values;
		}

		public string Type
		{
			get { return m_Type; }
		}

		public string GetString(int index)
		{
			return (string)m_Values[index];
		}
	}

	/// <summary>An error answered to an error callback.</summary>
	public class PlayerIOError : Exception
	{
		public PlayerIOError(string message) : base(message)
		{
		}
	}
}
