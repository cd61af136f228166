// Starts the game's scene as Unity would, runs the player loop and reads commands from standard
// input: a button's name clicks it, "wait N" runs N seconds of frames. After each line it prints
// every active Text and Image.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

ExampleScene.Build();
Engine.Run(Engine.FrameTime);
Print();
for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    line = line.Trim();
    if (line.StartsWith("wait "))
        Engine.Run(float.Parse(line.Substring(5), CultureInfo.InvariantCulture));
    else if (!ExampleScene.Click(line))
        Console.WriteLine("unknown button: " + line);
    Print();
}

static void Print()
{
    foreach (Component component in Engine.Active<Component>())
    {
        if (component is Text text)
            Console.WriteLine(component.gameObject.name + ": " + text.text);
        else if (component is Image image)
            Console.WriteLine(component.gameObject.name + ": image " + image.sprite?.name);
    }
    Console.WriteLine();
}
