using System.Diagnostics;
using System.Reflection;

namespace Program.Tests;

/// <summary>A fresh PHONE_DIR; Start runs the built app on it with launch arguments and commands on standard input.</summary>
sealed class Phone
{
    static readonly string AppDll = typeof(Phone).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppDll").Value!;

    public string Dir { get; } = Directory.CreateTempSubdirectory("phone").FullName;
    public int ExitCode { get; private set; }
    public string Output { get; private set; } = "";

    /// <summary>Runs the app in a network namespace of its own with no network (root's `unshare -n`).</summary>
    public static readonly string[] Offline = ["unshare", "-n"];

    /// <summary>As Offline, but with a link up, so the phone has a network from which no address can be reached.</summary>
    public static readonly string[] Unreachable = [.. Offline, "sh", "-c", "ip link add v0 type veth peer name v1 && ip link set v0 up && ip link set v1 up && exec \"$@\"", "sh"];

    public string PathOf(string name) => Path.Combine(Dir, name);

    /// <summary>What the app printed, split into screens (each from its `==` header to the next).</summary>
    public string[] Start(string commands, string arguments = "", params string[] wrapper)
    {
        var command = wrapper.Concat(["dotnet", AppDll]).Concat(arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
        var start = new ProcessStartInfo(command[0], command.Skip(1)) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["PHONE_DIR"] = Dir;
        using var app = Process.Start(start)!;
        app.StandardInput.Write(commands);
        app.StandardInput.Close();
        var output = app.StandardOutput.ReadToEndAsync();
        if (!app.WaitForExit(60_000))
            app.Kill(true);
        ExitCode = app.ExitCode;
        Output = output.Result;
        return ("\n" + Output).Split("\n== ").Skip(1).Select(screen => "== " + screen).ToArray();
    }
}
