// The start: does the Unity engine's part for the level, played from typed commands, one a line;
// a status line follows each (see the README).
using System;

Level.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(Level.Command(line));
}
