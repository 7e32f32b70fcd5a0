using System;
using UnityEngine;

/// <summary>
/// The host's part: registers the scenes, loads the intro splash, steps frames with scripted input
/// (the menu, then the player walking into a warden's sight in level 1) and prints what the scripts
/// log and what happens.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.RegisterAll();
        Host.LoadScene("StartScene");
        // Each wait has a frame limit, so a scene that never loads ends the wait instead of
        // stepping forever.
        Host.StepUntil(() => Application.loadedLevelName == "3DMenu", 1000);
        Console.WriteLine("loaded " + Application.loadedLevelName + " after " + Time.time.ToString("0.0") + " s");
        // One frame for the menu to start before the first click.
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
        BehaviorRunner warden = UnityEngine.Object.FindObjectOfType<BehaviorRunner>();
        Host.SetAxis("Horizontal", -1f);
        // Stops when the warden starts hunting or the player has walked past x = -4.
        Host.StepUntil(() => warden.state == BehaviorRunner.AIState.hunting || motor.transform.position.x < -4f, 1000);
        // Releases the key so the player stands still while the capture runs.
        Host.SetAxis("Horizontal", 0f);
        Console.WriteLine("the player walks west to " + motor.transform.position + "; the warden at " + warden.transform.position + " sees her through the ward's doorway: " + warden.state);
        CatchThePlayer catcher = motor.GetComponentInChildren<CatchThePlayer>();
        Host.StepUntil(() => catcher.playerCaught, 1000);
        Animation model = warden.GetComponentInChildren<Animation>();
        Host.Step(30);
        Console.WriteLine("caught after " + Time.time.ToString("0.0") + " s; the capture plays: " + model.IsPlaying("CatchPlayerFrontSyringe_finalCopy"));
        // A destroyed Unity object tests false, so this waits until the checkpoint reload has
        // removed the player.
        Host.StepUntil(() => !motor, 1000);
        // One more frame so the reloaded scene has set up before the new player is read.
        Host.Step(1);
        Console.WriteLine("checkpoint reload after " + Time.time.ToString("0.0") + " s: " + Application.loadedLevelName + ", drug level " + PlayerState.Instance.currentDrugLevel
            + ", the player at the spawn point " + GameObject.FindWithTag("Player").transform.position);
    }
}
