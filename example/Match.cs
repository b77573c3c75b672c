// The host of a run: one Photon server and one Firebase backend stand-in, and two players, each with its own copy
// of the game and of the client stand-ins in a load context of its own. Each tick runs player 1's frame, then 2's.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using Stubs.Server;

public class Match
{
    public const float Step = 0.1f;
    public readonly PhotonServer Photon = new();
    public readonly FirebaseBackend Firebase = new();
    readonly Func<string, string>[] players;
    readonly StringBuilder printed = new();

    public Match(int? seed = null)
    {
        string file = typeof(Match).Assembly.Location;
        players = new[] { 1, 2 }.Select(number => (Func<string, string>)new PlayerContext(Path.GetDirectoryName(file))
            .LoadFromAssemblyPath(file).GetType("Scenes").GetMethod("Boot")
            .Invoke(null, new object[] { number, Photon, Firebase, (Action<string>)(line => printed.AppendLine(line)), Step, seed })).ToArray();
        Tick();
    }

    void Tick()
    {
        Photon.NextTick();
        players[0]("tick");
        players[1]("tick");
    }

    // Runs one command line: "P NAME", "P NAME TEXT", "P show" or "wait SECONDS"; returns what was printed since the last one.
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (int tick = 0; tick < Math.Round(seconds / Step); tick++) Tick();
        }
        else if (words[0] is "1" or "2" && words.Length == 2 && words[1] != "tick")
        {
            string answer = players[words[0][0] - '1'](words[1]);
            if (answer != null) printed.AppendLine(answer);
        }
        else if (line.Trim() != "")
        {
            printed.AppendLine("Commands: P NAME (click), P NAME TEXT (type), P show, wait SECONDS; P is 1 or 2.");
        }
        string result = printed.ToString();
        printed.Clear();
        return result;
    }

    class PlayerContext : AssemblyLoadContext
    {
        readonly string folder;

        public PlayerContext(string folder) => this.folder = folder;

        // The game and the client stand-ins are the player's own; the server stand-ins and .NET are shared.
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(folder, name.Name + ".dll");
            return name.Name != "Stubs.Server" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }
}
