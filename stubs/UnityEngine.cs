// Stand-in for the Unity engine, which does not run here: only what the game calls, over a scene held in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.scene.Where(o => o.active).SelectMany(o => o.components).OfType<T>().ToArray();
		}

		public static void Destroy(Object gameObject)
		{
			// Removes the object from the scene at once and accepts only a GameObject, since a
			// component fails the cast; Unity destroys after the current frame and also takes
			// components.
			GameObject.scene.Remove((GameObject)gameObject);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.components.OfType<T>().FirstOrDefault();
		}

		// as Unity does, an exception is logged and the loop goes on
		internal void send(string message)
		{
			try
			{
				GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 eulerAngles;
		public Transform parent;
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public Transform transform;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			component.send("Awake");
			return component;
		}

		public void SetActive(bool value)
		{
			active = value;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public class Material : Object
	{
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		float startTime;

		/// <summary>
		/// Before Play, startTime is 0, so a source counts as playing while Time.time is under the
		/// clip length; in Unity, a source that was never played is not playing.
		/// </summary>
		public bool isPlaying { get { return Time.time < startTime + clip.length; } }

		public void Play()
		{
			startTime = Time.time;
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Join(AppContext.BaseDirectory, "Resources", path + ".wav");
			if (!File.Exists(file))
				return null;

			// a plain PCM .wav header: the byte rate at 28, the data's size at 40
			byte[] bytes = File.ReadAllBytes(file);
			return new AudioClip { length = BitConverter.ToInt32(bytes, 40) / (float)BitConverter.ToInt32(bytes, 28) } as T;
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Log,
		Exception,
	}

	public static class Application
	{
		public static bool isEditor;
		public static int targetFrameRate;
		public static Action<string, string, LogType> logMessageReceivedThreaded;
		internal static CancellationTokenSource exitSource = new CancellationTokenSource();
		public static CancellationToken exitCancellationToken { get { return exitSource.Token; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			log(message.ToString(), "", LogType.Log);
		}

		public static void LogException(Exception exception)
		{
			log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
		}

		static void log(string message, string stackTrace, LogType logType)
		{
			Console.WriteLine(message);
			Application.logMessageReceivedThreaded?.Invoke(message, stackTrace, logType);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/60 s here, whereas Unity defaults to 0.02 s and lets it be set; time is a
		/// writable field here but read-only in Unity.
		/// </summary>
		public const float fixedDeltaTime = 1f / 60;
		public static float time;
	}

	public enum KeyCode
	{
		H,
		J,
		K,
		L,
		U,
		Y,
	}

	public static class Input
	{
		internal static KeyCode? pressedKey;

		public static bool GetKeyDown(KeyCode key)
		{
			return pressedKey == key;
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public static class PlayerLoop
	{
		// each line of standard input presses the key it names for one fixed update; the end of input quits
		public static void run()
		{
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				for (string line; (line = Console.ReadLine()) != null;)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			Stopwatch clock = Stopwatch.StartNew();
			for (long tick = 1; !lines.IsCompleted; tick++)
			{
				Input.pressedKey = lines.TryTake(out string line) && Enum.TryParse(line.Trim(), true, out KeyCode key) ? key : null;

				foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
					behaviour.send("FixedUpdate");

				Time.time += Time.fixedDeltaTime;
				Thread.Sleep(Math.Max(0, (int)(tick * Time.fixedDeltaTime * 1000 - clock.ElapsedMilliseconds)));
			}

			Application.exitSource.Cancel();
		}
	}
}
