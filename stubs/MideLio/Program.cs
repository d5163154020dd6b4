// Stand-in for the MideLio desktop client (百哥入库.exe), which is another program and not part of
// this project. It only says that it started and from where, then exits.
using System;
using System.Reflection;

internal static class MideLioStandIn
{
    private static void Main()
    {
        Console.WriteLine("MideLio stand-in client started from " + Assembly.GetExecutingAssembly().Location);
    }
}
