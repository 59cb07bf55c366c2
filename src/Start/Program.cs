using System;
using UnityEngine;

/// <summary>
/// The start: stands in for the Unity host loading the game's scene, then hands the engine's loop
/// the commands read from standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Reset();
        Host.RunLoadMethods(typeof(Game).Assembly);
        Scene.Load();
        Host.Run(Console.In, Console.Out);
    }
}
