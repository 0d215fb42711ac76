// L'hôte : charge la scène "Main" puis fait tourner les frames ; le clavier est tapé sur l'entrée standard.
using System;
using System.Globalization;
using UnityEngine;

const string usage = "commands: axis Horizontal|Vertical VALUE, press Jump|Dash, release Jump|Dash, run FRAMES";
Console.WriteLine(usage);
MainScene.Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0) continue;
    if (w.Length == 3 && w[0] == "axis" && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        Input.SetAxis(w[1], value);
    else if (w.Length == 2 && w[0] == "press") Input.Press(w[1]);
    else if (w.Length == 2 && w[0] == "release") Input.Release(w[1]);
    else if (w.Length == 2 && w[0] == "run" && int.TryParse(w[1], out var frames))
    {
        Engine.RunFrames(frames);
        var p = PlayerMovement.instance;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "t={0:0.00} position {1} velocity {2} state {3} facing {4} grounded {5}{6}",
            Time.time, (Vector2)p.transform.position, p.Rb.velocity, p.currentPlayerStateGlobal,
            p.IsFacingRight ? "right" : "left", p.IsGrounded, p.gameObject.activeSelf ? "" : " (switched off)"));
    }
    else Console.WriteLine(usage);
}
