using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a new game in a fresh save folder, or in the given one as a second start of the program.
public abstract class Play : IDisposable
{
	/// <summary>
	/// A new folder per test instance keeps one test's saves out of another's.
	/// </summary>
	protected readonly string Saves = Path.Combine(Path.GetTempPath(), "cat-slingshot-tests", Guid.NewGuid().ToString("N"));

	protected Play() { Start(Saves); }

	protected void Start(string saves)
	{
		// A new process would have a new billing listener; the old one was terminated with the old Store.
		typeof(Market.Store).Assembly.GetType("Market.IAPListener").GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Scenes.Start(saves);
	}

	// Runs commands as typed into the start; returns what `show` printed.
	protected string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		// Every command must be accepted; the failing command is the assertion message.
		foreach (string c in commands) Assert.True(Player.Run(c, output), c);
		return output.ToString();
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	public void Dispose()
	{
		Engine.Reset();
		// A save folder that cannot be deleted must not fail the test.
		try { Directory.Delete(Saves, true); } catch (IOException) { }
	}
}
