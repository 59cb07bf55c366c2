using System;
using UnityEngine;

/// <summary>
/// The start: stands in for the Unity host loading the game's scene, then hands the engine's loop
/// the commands read from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Reset();
        Host.RunLoadMethods(typeof(Game).Assembly);
        Scene.Load(args.Length > 0 && args[0] == "endless");
        Host.Run(Console.In, Console.Out);
    }
}
