// Stand-in for the Unity player executable: dotnet run --project Runner [-- SceneName]; commands from stdin until EOF.
using System;

Host.Start(args.Length > 0 ? args[0] : "Start");
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line.Trim());
    Host.Run(line);
}
