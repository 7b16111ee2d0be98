// The start: registers the scenes, loads "Init" and hands the screen to the console.
using System;
using EngineHost;
using UnityEngine.SceneManagement;

Scenes.Register();
SceneManager.LoadScene("Init");
Player.Run(Console.In, Console.Out);
