using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the player as a user does: typed commands, frames, and what the player prints.</summary>
public static class Game
{
	public static readonly string Data = Path.Combine(Path.GetTempPath(), "arbook-tests");
	static StringWriter output = new StringWriter();
	// Download and server threads print too: they write through this, and reading takes its lock.
	static TextWriter writer = TextWriter.Synchronized(output);
	public static string Output { get { lock (writer) return output.ToString(); } }

	/// <summary>A first start on an empty phone, as a new process would have it.</summary>
	public static void Fresh()
	{
		// A download thread of the test before may still be writing there.
		for (int i = 0; Directory.Exists(Data); i++)
			try { Directory.Delete(Data, true); }
			catch (IOException) { if (i == 20) throw; System.Threading.Thread.Sleep(100); }
		GlobalBuffer.Checked_Version = GlobalBuffer.SaoQianReturn = GlobalBuffer.TiYanReturn = GlobalBuffer.ArReturn = false;
		GlobalBuffer.HasCheckedTuSeShuVersion = GlobalBuffer.HasChecked3DAnimalVersion = GlobalBuffer.HasChecked3DDinosaurVersion = false;
		GlobalBuffer.Version_Code = 6;
		UserInformation.Reset();
		ARStage.Actors.Clear();
		ARStage.MainActor = null;
		ARStage.islockScreen = false;
		ARStage.state = 0;
		SetLoader.currentDataSets.Clear();
		Global.Buttons.Clear();
		Global.Lockobj.Clear();
		AndroidSide.Installed.Clear();
		Restart();
	}

	/// <summary>A new start of the player on the same data folder.</summary>
	public static void Restart()
	{
		output = new StringWriter();
		writer = TextWriter.Synchronized(output);
		Console.SetOut(writer);
		Console.SetError(writer);
		Player.Start(Data);
	}

	public static void Do(params string[] commands) { foreach (string c in commands) Player.Command(c); }

	public static GameObject Obj(string name) { return Engine.LiveObjects().FirstOrDefault(g => g.name == name); }
	public static T Get<T>(string name) where T : class { return Obj(name).GetComponent<T>(); }
	public static string Label(string name) { return Get<UILabel>(name).text; }

	/// <summary>Runs frames until the condition holds, for at most that many seconds of game time (and
	/// at least 20 s of real time, for downloads on a busy machine).</summary>
	public static void Until(Func<bool> condition, float seconds = 15)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (float t = 0; (t < seconds || clock.Elapsed.TotalSeconds < 20) && !condition(); t += 0.1f) Player.Wait(0.1f);
		Assert.True(condition(), "the game did not get there in " + seconds + " s; it printed:\n" + Output);
		Player.Wait(0.04f);
	}

	/// <summary>An account the server already has, with a complete profile unless asked otherwise.</summary>
	public static string Account(bool complete = true)
	{
		string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
		AppServer.State s = Player.Server.state;
		s.users.Add(new AppServer.User
		{
			user_id = (s.next_id++).ToString(), user_name = name, user_password = "secret1",
			user_nickname = complete ? "Kid" : "", user_year = complete ? "2019" : "", user_month = "5", user_day = "3", user_gender = "male",
		});
		return name;
	}

	/// <summary>Logged in with a complete account, on the home page.</summary>
	public static string Home()
	{
		Fresh();
		string name = Account();
		LogIn(name, "HomePage(Clone)");
		return name;
	}

	/// <summary>Past the guide, that account logged in from the login page, until the screen opens.</summary>
	public static void LogIn(string name, string screen)
	{
		Do("press Third_Guide", "type Input_UserName " + name, "type Input_Password secret1", "click Bn_JaltaVia_Login");
		Until(() => Obj(screen) != null);
	}

	/// <summary>In the AR scene of that book, its cards known to the tracker.</summary>
	public static void Book(string id, string name, string card)
	{
		Home();
		GlobalBuffer.ArBookType = name;
		InitializeResource.LoadingArBook(id, name);
		Until(() => Engine.LiveObjects().Any(g => g.GetComponent<TrackableBehaviour>() != null && g.GetComponent<SAI>() != null && g.name == card), 30);
	}

	public static void Found(string card)
	{
		Do("card " + card + " found");
		Until(() => ARStage.MainActor != null && ARStage.MainActor.MainModel != null);
	}
}
