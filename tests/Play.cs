using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Drives the game as its player does: the start's scene, frames, and the pointer on the
/// character's grab handle.
/// </summary>
internal static class Play
{
    internal static string NewSave()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
    }

    /// <summary>
    /// Starts the program on the given save and waits until the character hangs on the start
    /// node. setup runs on the save before the scene loads; endless starts the endless mode.
    /// </summary>
    internal static void Boot(string save, Action setup = null, bool endless = false)
    {
        Host.Reset(save);
        if (setup != null)
        {
            setup();
        }
        Scene.Load(endless);
        Host.Advance(3f);
    }

    /// <summary>
    /// Presses the grab handle, drags the pointer to a world point and lets go.
    /// </summary>
    internal static void Pull(Vector2 world)
    {
        Drag(Camera.main.ScreenToWorldPoint(Host.ScreenPointOf("grabHandle")), world);
    }

    /// <summary>
    /// Presses at one world point, drags the pointer to another in ten frames and lets go.
    /// </summary>
    internal static void Drag(Vector2 fromWorld, Vector2 toWorld)
    {
        Vector2 from = Camera.main.WorldToScreenPoint(fromWorld);
        Vector2 to = Camera.main.WorldToScreenPoint(toWorld);
        Host.Press(from);
        Host.Frame();
        for (int i = 1; i <= 10; i++)
        {
            Host.Drag(Vector2.Lerp(from, to, i / 10f));
            Host.Frame();
        }
        Host.Release();
        Host.Frame();
    }

    /// <summary>
    /// What the game and the stand-ins write out while the action runs.
    /// </summary>
    internal static string Logged(Action action)
    {
        TextWriter was = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(was);
        }
        return log.ToString();
    }

    /// <summary>
    /// Flings the player from its node so that it peaks at the target, then waits.
    /// </summary>
    internal static void FlingTo(Vector2 target, float wait = 1.5f)
    {
        Fling(Game.Player, target, wait);
    }

    /// <summary>
    /// Presses a character hanging on a node, pulls so that it peaks at the target, lets go and waits.
    /// </summary>
    internal static void Fling(Character c, Vector2 target, float wait)
    {
        Vector2 d = target - c.Position;
        float g = -Physics2D.gravity.y * 7f;
        float vy = Mathf.Sqrt(2f * g * Mathf.Max(d.y + 0.5f, 1f));
        Vector2 v = new Vector2(d.x / (vy / g), vy);
        // The jump mapping turns a pull of 0.5 to 3.75 into a speed of 20 to 40.
        float pull = Mathf.Clamp(0.5f + (v.magnitude - 20f) / 20f * 3.25f, 0.6f, 3.75f);
        Drag(c.Position, c.Node.Position - v.normalized * pull);
        Host.Advance(wait);
    }

    /// <summary>
    /// The lowest node above the one the character hangs on, or null.
    /// </summary>
    internal static GrabNode NodeAbove()
    {
        GrabNode from = Game.Player.Node;
        GrabNode best = null;
        List<EntityBase>.Enumerator it;
        Game.Entities.GetActiveEntities(EntityDefines.GRAB_NODE, out it);
        while (it.MoveNext())
        {
            GrabNode n = (GrabNode)it.Current;
            if (n != from && n.Position.y > from.Position.y + 1f && (best == null || n.Position.y < best.Position.y))
            {
                best = n;
            }
        }
        return best;
    }

    /// <summary>
    /// Climbs node by node until the character hangs on a node of that template.
    /// </summary>
    internal static void ClimbTo(string template, int maxNodes = 30)
    {
        for (int i = 0; i < maxNodes && Game.Player.Node.Template.Id != template; i++)
        {
            FlingTo(NodeAbove().Position);
        }
    }

    /// <summary>
    /// Climbs node by node until the run's distance passes the given one.
    /// </summary>
    internal static void ClimbPast(int distance)
    {
        for (int i = 0; i < 30 && Game.Session.Score.Distance <= distance; i++)
        {
            FlingTo(NodeAbove().Position);
        }
    }

    /// <summary>
    /// As a player past the first sessions and the first prize wheel, who is offered end-of-run
    /// offers: climbs past a distance of 40, then falls and waits for the results and the offer.
    /// </summary>
    internal static void ClimbPastFortyAndFall()
    {
        FlingTo(NodeAbove().Position);
        Game.Stats.SetStat("sessions", 3, true);
        Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FIRST_PRIZE_WHEEL);
        ClimbPast(40);
        FallOff(6f);
    }

    /// <summary>
    /// Flings the character off the side of the screen, to fall below the camera.
    /// </summary>
    internal static void FallOff(float wait = 3f)
    {
        Pull(Game.Player.Node.Position + new Vector2(-3f, -0.5f));
        Host.Advance(wait);
    }
}
