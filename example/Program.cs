// The start: the menu scene on a 1280x720 screen, run for commands typed one a line.
using System;

Host host = new Host(Console.Out);
string line;
while ((line = Console.ReadLine()) != null && host.Run(line))
{
}
