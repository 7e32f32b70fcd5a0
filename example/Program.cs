using System;
using UnityEngine;

/// <summary>
/// The host's part: registers the scenes, loads the intro splash, steps frames with scripted input
/// and prints what the scripts log and where the menu camera is.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.RegisterAll();
        Host.LoadScene("StartScene");
        Host.StepUntil(() => Application.loadedLevelName == "3DMenu", 1000);
        Console.WriteLine("loaded " + Application.loadedLevelName + " after " + Time.time.ToString("0.0") + " s");
        Host.Step(1);
        Scenes.Click("/EnglishMenu/Controls");
        Scenes.Click("/Controls/Back");
        Scenes.Click("/EnglishMenu/Credits");
        Scenes.Click("/Credits/Back");
        Scenes.Click("/EnglishMenu/Settings");
        Scenes.Click("/Settings/High");
        Scenes.Click("/Settings/Dansk");
        Scenes.Click("/Indstillinger/Tilbage");
        Scenes.Click("/DanishMenu/Spil");
        Host.StepUntil(() => Application.loadedLevelName == "First_Cutscene", 500);
        Console.WriteLine("loaded " + Application.loadedLevelName);
        Host.StepUntil(() => Application.loadedLevelName == "level1_zone1", 1000);
        Console.WriteLine("loaded " + Application.loadedLevelName + " after " + Time.time.ToString("0.0") + " s");
        CharacterMotor motor = GameObject.FindWithTag("Player").GetComponent<CharacterMotor>();
        Host.Step(1);
        Console.WriteLine("the girl stands up; the player can move: " + motor.enabled);
        Host.StepUntil(() => motor.enabled, 500);
        Console.WriteLine("the player can move after " + Time.time.ToString("0.0") + " s, at " + motor.transform.position);
    }
}
