// The start: BepInEx's Chainloader loads the plug-in from its assembly, then the game starts a
// singleplayer level with one local player and runs a frame, so PlayerController.Start runs
// between the plug-in's Harmony patches.
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

Chainloader.LoadPlugins(Assembly.Load("Dream_Team_Mod"));
LevelHost.Start(0);
Simulation.Frame();
