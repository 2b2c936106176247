// Stand-in for the application's installer, which the update server hands out and the updater runs:
// it records in setup.log, in its working folder, that it ran and with which switches.
using System;
using System.IO;

static class Setup
{
    static void Main(string[] args)
    {
        File.AppendAllText("setup.log", "setup ran: " + string.Join(" ", args) + Environment.NewLine);
    }
}
