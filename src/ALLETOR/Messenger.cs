using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALLETOR.Messenger
{
	/// <summary>
	/// Persistent singleton that carries messages across scene loads: messages sent to the next scene
	/// are received there (only there), and messages sent on a named channel wait until someone
	/// receives that channel, in this scene or a later one.
	/// </summary>
	public class Messenger : MonoBehaviour
	{
		private static Messenger instance;

		public static Messenger Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("Messenger");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Messenger>();
				}
				return instance;
			}
		}

		private int sceneHandle;
		private List<Hashtable> fromPreviousScene = new List<Hashtable>();
		private List<Hashtable> toNextScene = new List<Hashtable>();
		private Dictionary<string, List<Hashtable>> channels = new Dictionary<string, List<Hashtable>>();

		private void Awake()
		{
			sceneHandle = SceneManager.GetActiveScene().handle;
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			CheckSceneChange();
		}

		/// <summary>
		/// The messages sent in the last scene become this scene's incoming messages the first time
		/// anyone asks after a load (objects of the new scene may ask in their Awake).
		/// </summary>
		private void CheckSceneChange()
		{
			int handle = SceneManager.GetActiveScene().handle;
			if (handle == sceneHandle)
			{
				return;
			}
			sceneHandle = handle;
			fromPreviousScene = toNextScene;
			toNextScene = new List<Hashtable>();
		}

		public void SendMessageToNextScene(Hashtable message)
		{
			CheckSceneChange();
			toNextScene.Add(message);
		}

		public List<Hashtable> ReceiveMessageFromPreviousScene()
		{
			CheckSceneChange();
			return fromPreviousScene;
		}

		public void SendDefaultMessage(string channel, Hashtable message)
		{
			if (!channels.ContainsKey(channel))
			{
				channels.Add(channel, new List<Hashtable>());
			}
			channels[channel].Add(message);
		}

		/// <summary>
		/// Returns and removes the messages waiting on the channel.
		/// </summary>
		public List<Hashtable> ReceiveMessage(string channel)
		{
			List<Hashtable> messages;
			if (!channels.TryGetValue(channel, out messages))
			{
				return new List<Hashtable>();
			}
			channels.Remove(channel);
			return messages;
		}
	}
}
