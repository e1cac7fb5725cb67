// The start: plays BepInEx and Valheim for Offliner. It starts the world, loads the plugin of Offliner.dll,
// spawns the player and runs frames in real time, handing each line of standard input to the game console
// (one line a frame, before that frame's updates) until the input ends.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BepInEx.Bootstrap;
using UnityEngine;

World.Start();
Chainloader.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "Offliner.dll"));
World.SpawnPlayer();

var input = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = System.Console.ReadLine()) != null;)
    {
        input.Add(line);
    }
    input.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
var last = TimeSpan.Zero;
while (!input.IsCompleted)
{
    if (input.TryTake(out var line))
    {
        Console.instance.TryRunCommand(line);
    }
    var now = clock.Elapsed;
    FrameRunner.Run((float)(now - last).TotalSeconds);
    last = now;
    Thread.Sleep(20);
}
