// Stands in for Unity's UnityEngine: the engine's scheduler for coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Headless
{
	internal static class Coroutines
	{
		class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitFor;
			public int yieldFrame;
			public float resumeAt;
			public Coroutine handle = new Coroutine();
		}

		static readonly List<Routine> s_routines = new List<Routine>();

		internal static void Clear()
		{
			s_routines.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine();
			r.owner = owner;
			r.stack.Push(routine);
			s_routines.Add(r);
			Step(r);
			return r.handle;
		}

		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Routine r in s_routines.ToArray())
			{
				if (r.owner == owner)
				{
					Finish(r);
				}
			}
		}

		static void Finish(Routine r)
		{
			s_routines.Remove(r);
			r.handle.m_done = true;
		}

		/// <summary>Resumes what waits: after Update (endOfFrame false) or at the end of the frame.</summary>
		internal static void Resume(bool endOfFrame)
		{
			foreach (Routine r in s_routines.ToArray())
			{
				if (!s_routines.Contains(r) || r.yieldFrame == Time.frameCount && !(r.waitFor is WaitForEndOfFrame))
				{
					continue;
				}
				if (r.owner.m_destroyed)
				{
					Finish(r);
					continue;
				}
				object w = r.waitFor;
				bool ready;
				if (w is WaitForEndOfFrame)
				{
					ready = endOfFrame;
				}
				else if (endOfFrame)
				{
					ready = false;
				}
				else if (w is WaitForSeconds)
				{
					ready = Time.time >= r.resumeAt - 1E-05f;
				}
				else if (w is Coroutine)
				{
					ready = ((Coroutine)w).m_done;
				}
				else if (w is WWW)
				{
					ready = ((WWW)w).isDone;
				}
				else
				{
					ready = true;
				}
				if (ready)
				{
					Step(r);
				}
			}
		}

		static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, r.owner);
					Finish(r);
					return;
				}
				if (!s_routines.Contains(r))
				{
					return;
				}
				if (!moved)
				{
					r.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					r.stack.Push((IEnumerator)current);
					continue;
				}
				r.waitFor = current;
				r.yieldFrame = Time.frameCount;
				if (current is WaitForSeconds)
				{
					r.resumeAt = Time.time + ((WaitForSeconds)current).m_Seconds;
				}
				return;
			}
			Finish(r);
		}
	}

	internal static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string methodName;
			public float at;
			public float repeat;
		}

		static readonly List<Entry> s_entries = new List<Entry>();

		internal static void Clear()
		{
			s_entries.Clear();
		}

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeat)
		{
			Entry e = new Entry();
			e.owner = owner;
			e.methodName = methodName;
			e.at = Time.time + time;
			e.repeat = repeat;
			s_entries.Add(e);
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			s_entries.RemoveAll(e => e.owner == owner && (methodName == null || e.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return s_entries.Exists(e => e.owner == owner && (methodName == null || e.methodName == methodName));
		}

		internal static void Run()
		{
			foreach (Entry e in s_entries.ToArray())
			{
				if (!s_entries.Contains(e) || e.at > Time.time)
				{
					continue;
				}
				if (e.repeat > 0f)
				{
					e.at += e.repeat;
				}
				else
				{
					s_entries.Remove(e);
				}
				Messages.Call(e.owner, e.methodName);
			}
		}
	}
}
