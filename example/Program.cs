// Starts the game and reads the typed commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

var scene = GameScene.Build();
// Half a second of frames first lets the components start and the first updates run before the
// prompt.
GameScene.Run(0.5f);
Console.WriteLine("Commands: click NAME, tap, back, wait SECONDS, pause, resume, show, quit");

string line;
while ((line = Console.ReadLine()) != null)
{
    // At most two parts, the command and the rest, so "wait 2.5" splits in two and a button name
    // keeps any spaces.
    string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    switch (words.Length == 0 ? "" : words[0])
    {
        case "click":
            if (words.Length < 2 || !scene.Click(words[1]))
                Console.WriteLine("No such button to click.");
            GameScene.Run(0.5f);
            break;
        case "tap":
            // tap runs no frames of its own, unlike click and back.
            Input.Press(KeyCode.Mouse0);
            break;
        case "back":
            Input.Press(KeyCode.Escape);
            GameScene.Run(0.5f);
            break;
        case "wait":
            // Invariant culture reads 2.5 with a dot on any machine; a missing or unparsable
            // number runs nothing.
            if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                GameScene.Run(seconds);
            break;
        case "pause":
        case "resume":
            // Sends OnApplicationPause to components, true for pause and false for resume, which
            // MainGameplayController uses to pause or restore the level.
            Engine.Broadcast("OnApplicationPause", words[0] == "pause");
            GameScene.Run(0.5f);
            break;
        case "show":
            Console.Write(scene.Describe());
            break;
        case "quit":
            return;
        case "":
            break;
        default:
            Console.WriteLine("Commands: click NAME, tap, back, wait SECONDS, pause, resume, show, quit");
            break;
    }
}
