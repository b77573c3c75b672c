// The start: plays Unity's part for two players in one process, one command a line from standard input.
using System;

var match = new Match();
for (string line; (line = Console.ReadLine()) != null;)
{
    Console.Write(match.Run(line));
}
