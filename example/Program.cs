using System;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

// Unity's part at the start: load the first scene, run the frames, and tell each scene as it becomes active.
StartScenes.Register();
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene: " + scene.name);
Host.LoadScene(StartScenes.Logo);
bool reached = Host.RunUntil(() => SceneManager.GetActiveScene().name == StartScenes.MainMenu, 60 * 60);
Console.WriteLine(reached ? "The main menu is active." : "The main menu was not reached.");
return reached ? 0 : 1;
