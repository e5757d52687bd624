// Working replacement of the UnityThreadHelper plugin: Dispatcher.Dispatch runs the action at once (every caller is on the game's thread).
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game")]

public static class UnityThreadHelper
{
	public static readonly UnityThreading.Dispatcher Dispatcher = new UnityThreading.Dispatcher();
}

namespace UnityThreading
{
	public class Dispatcher
	{
		public void Dispatch(Action action) { action(); }
	}
}

// The plugin's Task, named by MainMenu. Internal (seen by Game only) so that it cannot hide
// System.Threading.Tasks.Task from the start or the tests, which also reference this assembly.
internal class Task { }
