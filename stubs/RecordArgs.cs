// Stand-in for the game client exe and for Updater.exe (not the real programs): built with mcs under
// both names beside Launcher176.exe, it appends "<own file name> | <working folder> | <command line>"
// to started.txt beside it, and does nothing else.
using System;
using System.IO;
using System.Reflection;

static class RecordArgs
{
    static void Main(string[] args)
    {
        string exe = Assembly.GetEntryAssembly().Location;
        File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), "started.txt"),
            Path.GetFileName(exe) + " | " + Environment.CurrentDirectory + " | " + string.Join(" ", args) + "\n");
    }
}
