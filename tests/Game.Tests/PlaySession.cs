using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// Runs the start (examples/Play) as a player would: a process fed typed commands, reading back the
/// printed screen after each.
/// </summary>
public class PlaySession : IDisposable {
	private static List<string> dataDirs = new List<string>();
	private Process process;
	public string DataDir;
	public string Screen;

	public PlaySession(string dataDir = null, string platform = "Android", params string[] options) {
		DataDir = dataDir ?? NewDataDir();
		ProcessStartInfo psi = new ProcessStartInfo("dotnet");
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Play.dll"));
		psi.ArgumentList.Add("--platform");
		psi.ArgumentList.Add(platform);
		psi.ArgumentList.Add("--data");
		psi.ArgumentList.Add(DataDir);
		foreach (string option in options) {
			psi.ArgumentList.Add(option);
		}
		psi.RedirectStandardInput = true;
		psi.RedirectStandardOutput = true;
		psi.RedirectStandardError = true;
		psi.WorkingDirectory = AppContext.BaseDirectory;
		process = Process.Start(psi);
		process.ErrorDataReceived += (s, e) => { };
		process.BeginErrorReadLine();
		Screen = ReadScreen();
	}

	/// <summary>
	/// A new start through New Campaign into the camp of the campaign.
	/// </summary>
	public static PlaySession Camp(string campaign = "The Border War", string dataDir = null, string platform = "Android", params string[] options) {
		return new PlaySession(dataDir, platform, options).Taps("New Campaign", campaign);
	}

	/// <summary>
	/// Taps each in turn: a "sprite ..." or a quoted name as it is, else the text starting so.
	/// </summary>
	public PlaySession Taps(params string[] what) {
		foreach (string w in what) {
			Tap(w.StartsWith("sprite") || w.StartsWith("\"") ? w : "text \"" + w);
		}
		return this;
	}

	static PlaySession() {
		AppDomain.CurrentDomain.ProcessExit += (s, e) => RemoveDataDirs();
	}

	public static string NewDataDir() {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		lock (dataDirs) {
			dataDirs.Add(dir);
		}
		return dir;
	}

	/// <summary>
	/// Removes the folders NewDataDir made. They go when the test run ends, not with their session:
	/// tests start again on a folder or read its files after its session has ended, and the
	/// in-process tests use such folders with no session at all.
	/// </summary>
	private static void RemoveDataDirs() {
		lock (dataDirs) {
			foreach (string dir in dataDirs) {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
			}
			dataDirs.Clear();
		}
	}

	private string ReadScreen() {
		StringBuilder sb = new StringBuilder();
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null) {
			if (line == ">") {
				return sb.ToString();
			}
			sb.Append(line).Append('\n');
		}
		return sb.ToString();
	}

	public string Send(string command) {
		process.StandardInput.WriteLine(command);
		process.StandardInput.Flush();
		Screen = ReadScreen();
		return Screen;
	}

	/// <summary>
	/// Taps the centre of the first printed element whose line contains the given text.
	/// </summary>
	public string Tap(string what) {
		foreach (string line in Screen.Split('\n')) {
			if (line.Contains(what)) {
				string[] p = line.Split(' ');
				float y = Value(p[0]), x = Value(p[1]), w = Value(p[2]), h = Value(p[3]);
				return Send(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", x + w / 2, y + h / 2));
			}
		}
		throw new Xunit.Sdk.XunitException("not on the screen: " + what + "\n" + Screen);
	}

	private static float Value(string field) {
		return float.Parse(field.Substring(field.IndexOf('=') + 1), CultureInfo.InvariantCulture);
	}

	public int WaitForExit() {
		process.StandardInput.Close();
		process.WaitForExit(30000);
		return process.ExitCode;
	}

	public void Dispose() {
		if (!process.HasExited) {
			process.Kill();
			process.WaitForExit();
		}
		process.Dispose();
	}
}

/// <summary>
/// The test classes whose in-process tests change static state (the silver, the data folders, the
/// options, the engine stand-in's list of game objects) run one at a time in this collection,
/// beside the classes that only use the start.
/// </summary>
[CollectionDefinition("Shared state")]
public class SharedState {
}
