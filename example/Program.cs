using System;
using System.IO;
using UnityEngine;

// The start: saves go to the folder given as the first argument, or in GAME_SAVES, or ./saves.
Application.persistentDataPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SAVES") ?? Path.Combine(Environment.CurrentDirectory, "saves");

var player = new Player(Scene.Build());
player.Wait(1f);
Console.Write(player.Show());

string line;
while ((line = Console.ReadLine()) != null && player.Execute(line))
{
}
