// The start: one action a line from standard input (the verbs are in the README); after each line,
// what the screen shows. Preferences are kept in playerprefs.txt in the current folder.
using System;

var host = new Host("playerprefs.txt");
Console.Write(host.Screen());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    Console.WriteLine("> " + line);
    try
    {
        Console.Write(host.Do(line));
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException || e is InvalidOperationException)
    {
        Console.WriteLine("can't do that: " + e.Message);
    }
}
