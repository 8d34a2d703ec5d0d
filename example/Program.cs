// The start: does the engine's part. Loads the scene and plays it as a player would, printing the
// screen (the text renderer's lines) after each step; the ad SDK's calls print as they happen.
using System;
using HyperCasual;
using UnityEngine;

Scene.Load();
Show("Start");

Scene.PlayMatch(3);
PlayerLoop.Run(4);
Show("Result, normal layout, third place");

Scene.Result.ShowOrderByTime();
PlayerLoop.Run(0.12f);
Show("The order list, shown row by row");
PlayerLoop.Run(0.4f);

Scene.RouletteButton.onClick.Invoke();
PlayerLoop.Run(1);
Show("Roulette");

Scene.SpinButton.onClick.Invoke();
PlayerLoop.Run(9);
Show("The reward");

PlayerLoop.Run(2);
Show("Back to the title");

ClickObject.type = ClickObject.Type.AppNavi;
Scene.PlayMatch(2);
PlayerLoop.Run(4);
Show("Result, the other layout, second place");
Scene.ContinueButton.onClick.Invoke();
Show("Continue");

ClickObject.type = ClickObject.Type.Normal;
ClickObject.ChannelName = ClickObject.AndroidChannelName.Oppo;
AdSdk.NativeReady = true;
SettingManager.Instance.EnableKillCameraResult = true;
Scene.Player.LifeCount = 2;
Scene.PlayMatch(4);
PlayerLoop.Run(4);
Show("Kill-camera result, Oppo channel, fourth place, two lives banked");

Console.WriteLine("Sprite for place 5: " + Scene.Result.NumToOrderSprite(5).name);
Scene.Result.ClickNativeAd();
Scene.ContinueButton.onClick.Invoke();
Show("Native ad clicked, Continue");

static void Show(string step)
{
    Console.WriteLine($"== {step} ==");
    foreach (var line in PlayerLoop.Screen()) Console.WriteLine(line);
    Console.WriteLine($"life {PlayerPrefs.GetInt("Life")}, player's lives {Scene.Player.LifeCount}, exp {ScoreManager.Instance.Exp}");
    Console.WriteLine();
}
