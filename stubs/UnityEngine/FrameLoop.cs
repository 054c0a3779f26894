// Stand-in for the Unity engine: the frame loop the host drives, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class FrameLoop
	{
		private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		private static readonly object[] noArgs = new object[0];

		/// <summary>Runs one frame: time, input edges, Awake/Start, Update, coroutines.</summary>
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();

			List<MonoBehaviour> snapshot = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.registry)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb && mb.enabled)
						snapshot.Add(mb);
			}

			foreach (MonoBehaviour mb in snapshot)
			{
				// Awake runs at the first Step after creation and only for enabled components;
				// Unity calls it when the component is created, even if it is disabled.
				if (!mb.awakened)
				{
					mb.awakened = true;
					Call(mb, "Awake", Type.EmptyTypes, noArgs);
				}
			}
			foreach (MonoBehaviour mb in snapshot)
			{
				if (!mb.started && IsRunning(mb))
				{
					mb.started = true;
					object result = Call(mb, "Start", Type.EmptyTypes, noArgs);
					if (result is IEnumerator routine)
						mb.StartCoroutine(routine);
				}
			}
			foreach (MonoBehaviour mb in snapshot)
				if (mb.started && IsRunning(mb))
					Call(mb, "Update", Type.EmptyTypes, noArgs);
			foreach (MonoBehaviour mb in snapshot)
			{
				if (mb.gameObject == null || !mb.gameObject.activeInHierarchy)
					continue;
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (co.done || co.startFrame == Time.frameCount || Time.time + 1e-5f < co.wakeAt)
						continue;
					if (!StepCoroutine(co))
						mb.coroutines.Remove(co);
				}
			}
		}

		/// <summary>Calls OnApplicationPause(bool) on every MonoBehaviour that is active in the hierarchy.</summary>
		public static void Pause(bool paused)
		{
			object[] args = new object[] { paused };
			foreach (GameObject go in new List<GameObject>(GameObject.registry))
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb)
						Call(mb, "OnApplicationPause", new Type[] { typeof(bool) }, args);
			}
		}

		/// <summary>Forgets every GameObject and coroutine and resets Time, Input and Application.quitRequested.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.registry)
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour mb)
					{
						mb.awakened = false;
						mb.started = false;
						mb.coroutines.Clear();
					}
				}
			}
			GameObject.registry.Clear();
			Time.Reset();
			Input.Reset();
			Application.quitRequested = false;
			UI.InputField.ClearFocus();
		}

		private static bool IsRunning(MonoBehaviour mb)
		{
			return mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;
		}

		/// <summary>Advances a coroutine by one step; false when it has finished (or threw).</summary>
		internal static bool StepCoroutine(Coroutine co)
		{
			try
			{
				while (co.stack.Count > 0)
				{
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext())
					{
						co.stack.Pop();
						continue;
					}
					object current = top.Current;
					if (current is WaitForSeconds wait)
					{
						co.wakeAt = Time.time + wait.seconds;
						return true;
					}
					if (current is IEnumerator nested)
					{
						co.stack.Push(nested);
						continue;
					}
					// Any other yielded value, a Coroutine included, waits one frame; Unity waits
					// for a yielded Coroutine to finish.
					return true;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			co.done = true;
			return false;
		}

		private static object Call(MonoBehaviour mb, string name, Type[] parameters, object[] args)
		{
			MethodInfo method = FindMethod(mb.GetType(), name, parameters);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		private static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			(Type, string) key = (type, name);
			if (methodCache.TryGetValue(key, out MethodInfo cached))
				return cached;
			MethodInfo found = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, flags, null, parameters, null);
			methodCache[key] = found;
			return found;
		}
	}

	public static class Time
	{
		public const float FRAME = 1f / 30f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			// Each Step adds exactly 1/30 s to time, whatever the wall clock says; Unity measures
			// real frame time.
			time = (float)(frameCount * (double)FRAME);
			deltaTime = FRAME;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("[Exception] " + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
		}
	}
}
