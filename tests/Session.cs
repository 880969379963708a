using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;

// A fresh game per test, as a new process of the example would start it, in its own save folder.
public sealed class Session : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();
    public readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Session(Action<string> beforeStart = null)
    {
        Directory.CreateDirectory(folder);
        beforeStart?.Invoke(folder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Console.SetOut(log);
        Restart();
    }

    // Starts the program again on the same save folder, past the intro.
    public void Restart()
    {
        Host.Start();
        Host.Wait(1.5f);
    }

    public string Log { get { return log.ToString(); } }

    public string Do(params string[] commands)
    {
        string output = "";
        foreach (string command in commands) output += Host.Run(command);
        return output;
    }

    public void Wait(float seconds) { Host.Wait(seconds); }

    // One part of what `show` prints for an object, e.g. "text" or "active".
    public string Show(string name, string part)
    {
        Match m = Regex.Match(Host.Show(name), " " + part + "=(\"[^\"]*\"|\\([^)]*\\)|\\S+)");
        return m.Success ? m.Groups[1].Value.Trim('"') : null;
    }

    public float X(string name) { return float.Parse(Show(name, "position").Trim('(').Split(',')[0]); }

    public M_DataManager.DBData Data { get { return Read<M_DataManager.DBData>("playerData.dat"); } }
    public M_DataManager.DBUser User { get { return Read<M_DataManager.DBUser>("playerUser.dat"); } }

    private T Read<T>(string file)
    {
        using (FileStream fs = File.OpenRead(Path.Combine(folder, file)))
        {
            return (T)new BinaryFormatter().Deserialize(fs);
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Directory.Delete(folder, true);
    }
}
