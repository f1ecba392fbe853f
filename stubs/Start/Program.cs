// Stand-in for the game's start: `Start <gameDir>` boots the game on that folder and runs ~60 frames a second until killed.
using System;
using System.Diagnostics;
using System.Threading;

StandIn.Game.Boot(args.Length > 0 ? args[0] : "game");
var clock = Stopwatch.StartNew();
double last = 0;
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    StandIn.Game.Frame((float)(now - last));
    last = now;
    int wait = (int)((now + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
    if (wait > 0) Thread.Sleep(wait);
}
