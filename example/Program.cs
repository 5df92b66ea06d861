/*
 * Runs the game as a console program: Main gives the engine the two scene builders, optionally
 * fills the microphone from a WAV file named by the first argument, and reads standard input on a
 * background thread into a queue. The loop then steps the engine 1/30 second per frame, paced by a
 * stopwatch, turns queued lines into key presses and prints Status once per simulated second.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Systems;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: builds the objects that the two scenes would hold, runs the frames in real time,
/// feeds key presses from standard input and the microphone from a WAV file, and prints the screen.
/// </summary>
public static class Program
{
    /// <summary>
    /// The index is the scene's build number: Main and GameManager.ReportGameOver load index 0, so
    /// Title must stay first, and the tests load index 1 to start in the game.
    /// </summary>
    public static readonly Action[] Scenes = { Title, Game };

    public static void Title()
    {
        new GameObject("Title").AddComponent<SceneChange>();
    }

    public static void Game()
    {
        new GameObject("GameManager").AddComponent<GameManager>();

        // Engine.Prefab takes the object out of the scene list, so this template is never awoken,
        // updated or found; Instantiate copies its components with their public fields, so values
        // set here carry over to each copy.
        GameObject grass = Engine.Prefab("Grass patch");
        grass.AddComponent<Grass>();
        grass.AddComponent<SpriteRenderer>();
        GrassManager grassManager = new GameObject("GrassManager").AddComponent<GrassManager>();
        grassManager.grassPrefabs = new List<GameObject> { grass };
        grassManager.growingExpressions = new List<Sprite> { new Sprite("happy"), new Sprite("smiling") };
        grassManager.panicExpressions = new List<Sprite> { new Sprite("scared"), new Sprite("screaming") };

        PredatorSpawnerScript spawner = new GameObject("PredatorSpawner").AddComponent<PredatorSpawnerScript>();
        spawner.transform.position = new Vector3(0, 0, 6);
        spawner.fearSlider = Child<Slider>("Fear slider", new GameObject("Fear panel"));
        spawner.allPredators = new List<GameObject> { Predator("Rabbit", PredatorType.Rabbit), Predator("Goat", PredatorType.Goat) };

        GameObject ui = new GameObject("UI");
        MicInput mic = ui.AddComponent<MicInput>();
        SliderController sliders = ui.AddComponent<SliderController>();
        sliders.volumeSlider = Child<Slider>("Volume slider", ui);
        sliders.fillSprite = Child<Image>("Fill", sliders.volumeSlider.gameObject);
        sliders.handleSprite = Child<Image>("Handle", sliders.volumeSlider.gameObject);
        sliders.micSensitivitySlider = mic.micSensitivitySlider = Child<Slider>("Sensitivity slider", ui);
        // maxValue must be raised before value is set, because the Slider clamps on assignment:
        // with the default maximum of 1, a signalScale of 2 would be stored as 1.
        mic.micSensitivitySlider.maxValue = 3;
        mic.micSensitivitySlider.value = mic.signalScale;
        sliders.screamInstr = Child<Image>("scream", ui);
        sliders.talkInstr = Child<Image>("whisper", ui);
        sliders.shutUpInstr = Child<Image>("shut up", ui);
    }

    static T Child<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    static GameObject Predator(string name, PredatorType type)
    {
        GameObject predator = Engine.Prefab(name);
        predator.AddComponent<AudioSource>();
        GenericPredatorScript script = predator.AddComponent<GenericPredatorScript>();
        script.idleSound = new AudioClip { name = name + " idle" };
        script.predatorType = type;
        return predator;
    }

    public static void Main(string[] args)
    {
        Engine.Scenes = Scenes;
        if (args.Length > 0)
        {
            Engine.MicrophoneSamples = ReadWav(args[0]);
        }
        // CompleteAdding at end of input lets the queue report IsCompleted once it is drained,
        // which the loop condition checks.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // LoadScene only records the index; the title objects are built at the end of the first
        // Frame and get their Start on the second.
        SceneManager.LoadScene(0, LoadSceneMode.Single);
        Stopwatch clock = Stopwatch.StartNew();
        // After input ends, a running game keeps going until it returns to the title; if input
        // ends at the title, the loop stops at once.
        for (int frame = 1; !(lines.IsCompleted && Object.FindObjectOfType<SceneChange>() != null); frame++)
        {
            // TryTake does not wait, so at most one line is taken per frame and the rest wait for
            // later frames.
            if (lines.TryTake(out string line))
            {
                Press(line);
            }
            Engine.Frame(1f / 30);
            if (frame % 30 == 0)
            {
                Console.WriteLine(Status());
            }
            // Sleeps until frame/30 seconds after the start: frame 3 targets 100 ms, so at 70 ms
            // elapsed it sleeps 30; when behind, Math.Max gives 0 and frames run back to back
            // until caught up.
            Thread.Sleep(Math.Max(0, frame * 1000 / 30 - (int)clock.ElapsedMilliseconds));
        }
        Console.WriteLine(Status());
    }

    // A line is a key press; a number also drags the sensitivity slider, as its change event does.
    static void Press(string line)
    {
        // Every line counts, an empty one too; Input.anyKey stays true only through the next
        // frame.
        Engine.PressKey();
        MicInput mic = Object.FindObjectOfType<MicInput>();
        if (mic != null && float.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            mic.micSensitivitySlider.value = value;
            mic.SliderChanges();
        }
    }

    static string Status()
    {
        GameManager manager = Object.FindObjectOfType<GameManager>();
        if (manager == null)
        {
            return $"[{Time.time:F0}s] title: press Enter to play";
        }
        Grass[] grass = Object.FindObjectsOfType<Grass>();
        SliderController sliders = Object.FindObjectOfType<SliderController>();
        Slider fear = Object.FindObjectOfType<PredatorSpawnerScript>().fearSlider;
        GenericPredatorScript predator = Object.FindObjectOfType<GenericPredatorScript>();
        Image instruction = new[] { sliders.talkInstr, sliders.screamInstr, sliders.shutUpInstr }.FirstOrDefault(i => i.gameObject.activeSelf);
        // Counts patches per face, calling those with no sprite yet, before their Start, new: for
        // example "3 happy, 2 new".
        string faces = string.Join(", ", grass.GroupBy(g => g.GetComponent<SpriteRenderer>().sprite?.name ?? "new").Select(g => $"{g.Count()} {g.Key}"));

        string status = $"[{Time.time:F0}s] game: {manager.CurrentGrassState}, {grass.Length} patches ({faces}), " +
            $"volume {sliders.volumeSlider.value:F2} {sliders.currentVolume}, instruction: {(instruction == null ? "none" : instruction.gameObject.name)}";
        if (fear.transform.parent.gameObject.activeSelf)
        {
            status += $", fear {fear.value:F2}";
        }
        if (predator != null)
        {
            status += $", {predator.gameObject.name} at {predator.transform.position} {predator.myState}, idle sound {predator.GetComponent<AudioSource>().volume:F2}";
        }
        return status;
    }

    // 16-bit PCM, mono, 22050 Hz: the samples of its data chunk.
    static float[] ReadWav(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);
        int at = 12;
        while (Encoding.ASCII.GetString(bytes, at, 4) != "data")
        {
            // Each chunk is an 8-byte id and size, then its data padded to an even length: (size +
            // 1) & ~1 rounds 17 up to 18, and a 16-byte fmt chunk moves at by 24.
            at += 8 + (BitConverter.ToInt32(bytes, at + 4) + 1 & ~1);
        }
        // The size from the chunk header, capped by the bytes actually left in the file, at two
        // bytes per sample: 44100 bytes give 22050 samples, one second.
        float[] samples = new float[Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8) / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            // Each signed 16-bit sample is scaled into -1 to just under 1: -32768 gives -1, 16384
            // gives 0.5.
            samples[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
        }
        return samples;
    }
}
