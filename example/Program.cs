using System;
using System.IO;
using System.Linq;

// dotnet run --project example -- LEVEL.txt...: starts at the main menu, reads one command a line
// from standard input and prints the screen at the start and after each command.
Game game = new Game(args.Select(path => (Path.GetFileNameWithoutExtension(path), File.ReadAllText(path))));
Console.WriteLine(game.Screen());
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine(game.Command(line) ? "\n" + game.Screen() : "not a command: " + line);
}
