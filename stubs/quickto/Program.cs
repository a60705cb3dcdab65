// Stand-in for the main program quickto.exe, which the updater ends and starts and which is not part of this repository:
// it writes the line it was started with to quickto.log beside itself, then runs until it is ended.
using System;
using System.IO;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quickto.log"),
            "quickto.exe " + string.Join(" ", args) + Environment.NewLine);
        Thread.Sleep(Timeout.Infinite);
    }
}
