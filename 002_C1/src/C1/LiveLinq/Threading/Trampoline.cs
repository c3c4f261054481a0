using System;
using System.Collections.Generic;

namespace C1.LiveLinq.Threading
{
	/// <summary>
	/// Runs change handling without deep recursion: while an action runs through the trampoline,
	/// actions posted to it are queued and run, in order, once that action returns. One
	/// trampoline per thread.
	/// </summary>
	internal sealed class Trampoline
	{
		[ThreadStatic]
		private static Trampoline _current;

		private readonly Queue<Action> _queue = new Queue<Action>();
		private bool _running;

		public static Trampoline Current
		{
			get { return _current ?? (_current = new Trampoline()); }
		}

		public bool IsRunning
		{
			get { return _running; }
		}

		/// <summary>
		/// Runs the action now; if the trampoline was not running, the actions posted meanwhile
		/// run after it.
		/// </summary>
		public void EnsureRunning(Action action)
		{
			EnsureRunning(() =>
			{
				action();
				return true;
			});
		}

		public bool EnsureRunning(Func<bool> action)
		{
			if (_running)
				return action();

			_running = true;
			try
			{
				bool result = action();
				Drain();
				return result;
			}
			finally
			{
				_running = false;
				_queue.Clear();
			}
		}

		/// <summary>
		/// Runs the action after the one that is running, or now if none is.
		/// </summary>
		public void Post(Action action)
		{
			if (_running)
				_queue.Enqueue(action);
			else
				EnsureRunning(action);
		}

		/// <summary>
		/// The action as one that goes through this trampoline when it is called.
		/// </summary>
		public Action MakePosted(Action action)
		{
			return () => Post(action);
		}

		private void Drain()
		{
			while (_queue.Count > 0)
				_queue.Dequeue()();
		}
	}
}
