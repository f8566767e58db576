using System;
using UnityEngine.InputSystem;

/// <summary>
/// The start: plugs in a keyboard and a mouse, builds the scene, then runs each typed line as
/// frames and prints the state after it.
/// </summary>
public static class Program
{
    public static Scene Start()
    {
        new Keyboard().MakeCurrent();
        new Mouse().MakeCurrent();
        return new Scene();
    }

    static void Main()
    {
        Scene scene = Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(scene.Run(line));
        }
    }
}
