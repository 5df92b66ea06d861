/*
 * Plays the scenes that Program.Scenes builds, stepping the engine by hand in fixed 1/30 second
 * frames, and checks the game's rules against simulated time. The heard array is the microphone:
 * Load hands it to the engine, and because the recording clip keeps that same array, Say can
 * rewrite it during a test and the next frames hear the change. RunUntil returns how many
 * simulated seconds a condition took, which several tests bound by growingTime or calmTime.
 */
using System;
using System.Linq;
using Systems;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using State = Systems.GameManager.GrassState;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the scenes as the example builds them, a fixed frame at a time, with a microphone that hears
/// the tones each test writes into its samples.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The same frame length as the example's loop.
    /// </summary>
    const float Frame = 1f / 30;
    const float Whisper = 0.1f, Scream = 0.5f;

    /// <summary>
    /// 120 seconds at 22050 Hz; each test gets a fresh, silent array.
    /// </summary>
    readonly float[] heard = new float[120 * 22050];

    static GameManager Manager => Object.FindObjectOfType<GameManager>();

    /// <summary>
    /// LoadScene only records the index; this one Frame builds the scene and runs Awake and
    /// OnEnable, so after Load the objects exist but have not had Start.
    /// </summary>
    void Load(int scene)
    {
        Engine.Scenes = Program.Scenes;
        Engine.MicrophoneSamples = heard;
        SceneManager.LoadScene(scene, LoadSceneMode.Single);
        Engine.Frame(Frame);
    }

    // From now on the microphone hears a 440 Hz tone of that amplitude.
    void Say(float amplitude)
    {
        // Rewrites only from the current recording position on, so what was already heard stays;
        // sample i is at i/22050 seconds.
        for (int i = Microphone.GetPosition(null); i < heard.Length; i++)
            heard[i] = amplitude * (float)Math.Sin(2 * Math.PI * 440 * i / 22050);
    }

    /// <summary>
    /// Float steps can leave t just under seconds, so the frame count may be one more than seconds
    /// / Frame.
    /// </summary>
    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += Frame)
            Engine.Frame(Frame);
    }

    /// <summary>
    /// Steps until the condition holds or maxSeconds pass, fails the test if it never held, and
    /// returns the simulated seconds waited: a condition met after 450 frames returns about 15.
    /// </summary>
    static float RunUntil(Func<bool> condition, float maxSeconds = 30)
    {
        float waited = 0;
        for (; !condition() && waited < maxSeconds; waited += Frame)
            Engine.Frame(Frame);
        Assert.True(condition());
        return waited;
    }

    [Fact]
    public void KeyOnTheTitleStartsTheGame()
    {
        Load(0);
        Run(1);
        Assert.NotNull(Object.FindObjectOfType<SceneChange>());
        Assert.Null(Manager);

        // The switch is expected within this one frame, since a scene load requested during a
        // frame is carried out at that frame's end.
        Engine.PressKey();
        Engine.Frame(Frame);
        Assert.NotNull(Manager);
        Assert.Null(Object.FindObjectOfType<SceneChange>());
    }

    [Fact]
    public void GameOpensWithTheField()
    {
        Load(1);
        GrassManager field = Object.FindObjectOfType<GrassManager>();
        Grass[] grass = Object.FindObjectsOfType<Grass>();
        Assert.Equal(field.grassPatchNumber, grass.Length);
        foreach (Grass patch in grass)
        {
            Vector3 offset = patch.transform.position - field.transform.position;
            Assert.InRange(offset.x, -field.width / 2, field.width / 2);
            Assert.InRange(offset.z, -field.depth / 2, field.depth / 2);
            Assert.InRange(patch.scale, 0.25f, 0.4f);
            Assert.Equal(patch.scale * Vector3.one, patch.transform.localScale);
        }
    }

    [Fact]
    public void VoiceMovesTheVolumeSlider()
    {
        Load(1);
        SliderController sliders = Object.FindObjectOfType<SliderController>();
        Say(Whisper);
        Run(0.5f);
        Assert.Equal(TalkingVolume.Whisper, sliders.currentVolume);
        Say(Scream);
        Run(0.5f);
        Assert.Equal(TalkingVolume.Scream, sliders.currentVolume);

        // A falling level holds for half a second, then drops.
        Say(0);
        // 0.4 seconds is inside the half-second hold, so the band is still Scream.
        Run(0.4f);
        Assert.Equal(TalkingVolume.Scream, sliders.currentVolume);
        Run(3);
        Assert.Equal(TalkingVolume.Quiet, sliders.currentVolume);

        MicInput mic = Object.FindObjectOfType<MicInput>();
        Say(0.2f);
        Run(0.5f);
        Assert.Equal(TalkingVolume.Whisper, sliders.currentVolume);
        // The Slider raises no change event, so SliderChanges is called by hand, as Program.Press
        // does.
        mic.micSensitivitySlider.value = 3;
        mic.SliderChanges();
        Run(0.5f);
        Assert.Equal(TalkingVolume.Scream, sliders.currentVolume);
    }

    [Fact]
    public void WhisperingGrowsGrass()
    {
        Load(1);
        Run(2);
        Assert.Equal(0f, Manager.growthFactor);
        Grass[] first = Object.FindObjectsOfType<Grass>();
        Assert.Equal(Object.FindObjectOfType<GrassManager>().grassPatchNumber, first.Length);
        float[] sizes = first.Select(g => g.scale).ToArray();

        Say(Whisper);
        Run(1);
        // After one second of whispering growthFactor is about halfway; after three it is full at
        // 1.
        Assert.InRange(Manager.growthFactor, 0.4f, 0.6f);
        Run(2);
        Assert.Equal(1f, Manager.growthFactor);
        Assert.True(Object.FindObjectsOfType<Grass>().Length > first.Length);
        for (int i = 0; i < first.Length; i++)
            Assert.InRange(first[i].scale, sizes[i] + 0.1f, first[i].maxGrassSize);
    }

    [Fact]
    public void PredatorComesAfterGrowingTime()
    {
        Load(1);
        PredatorSpawnerScript spawner = Object.FindObjectOfType<PredatorSpawnerScript>();
        Assert.InRange(RunUntil(() => Manager.CurrentGrassState == State.PrePanic), Manager.growingTime - 0.1f, Manager.growingTime + 0.1f);
        GenericPredatorScript predator = Object.FindObjectOfType<GenericPredatorScript>();
        Assert.Equal(spawner.transform.position, predator.transform.position);
        Assert.True(spawner.fearSlider.transform.parent.gameObject.activeSelf);
        Assert.Equal(0f, spawner.fearSlider.value);
        AudioSource idle = predator.GetComponent<AudioSource>();
        Assert.Equal(0f, idle.volume);
        Run(1);
        Assert.InRange(idle.volume, 0.05f, 0.5f);

        // The nearest patch is found before the predator arrives; the predator is expected to stop
        // over it in x and z.
        Grass nearest = Object.FindObjectsOfType<Grass>().OrderBy(g => Vector3.Distance(spawner.transform.position, g.transform.position)).First();
        RunUntil(() => Manager.CurrentGrassState == State.Panic, 10);
        Assert.Equal(nearest.transform.position.x, predator.transform.position.x);
        Assert.Equal(nearest.transform.position.z, predator.transform.position.z);
        Assert.Equal(1f, idle.volume);
        // One more frame lets each Grass.Update see Panic differ from its shownState and take a
        // face from the panic list.
        Engine.Frame(Frame);
        GrassManager field = Object.FindObjectOfType<GrassManager>();
        Assert.All(Object.FindObjectsOfType<Grass>(), g => Assert.Contains(g.GetComponent<SpriteRenderer>().sprite, field.panicExpressions));
    }

    [Fact]
    public void ScreamingScaresThePredatorOff()
    {
        Load(1);
        PredatorSpawnerScript spawner = Object.FindObjectOfType<PredatorSpawnerScript>();
        SliderController sliders = Object.FindObjectOfType<SliderController>();
        RunUntil(() => Manager.CurrentGrassState == State.Panic);
        GenericPredatorScript predator = Object.FindObjectOfType<GenericPredatorScript>();
        Say(Scream);
        Run(0.3f);
        Assert.InRange(spawner.fearSlider.value, 0.2f, 0.5f);

        RunUntil(() => Manager.CurrentGrassState == State.Calm, 3);
        Say(0);
        Assert.False(spawner.fearSlider.transform.parent.gameObject.activeSelf);
        Assert.Equal(GenericPredatorScript.predatorState.leaving, predator.myState);
        Assert.True(sliders.shutUpInstr.gameObject.activeSelf);
        Assert.InRange(RunUntil(() => Manager.CurrentGrassState == State.Growing), Manager.calmTime - 0.1f, Manager.calmTime + 0.1f);
        Assert.True(sliders.talkInstr.gameObject.activeSelf);
        // predator == null uses the engine's equality, true once the object is destroyed; its
        // transform stays readable, showing it ended back at the spawner's position.
        RunUntil(() => predator == null, 10);
        Assert.Equal(spawner.transform.position, predator.transform.position);
    }

    [Fact]
    public void PredatorEatsEveryPatchThenTheGameIsOver()
    {
        Load(1);
        Vector3 spawn = Object.FindObjectOfType<PredatorSpawnerScript>().transform.position;
        // Sorted nearest to the spawner first, the order in which the patches are expected to be
        // eaten.
        Grass[] nearestFirst = Object.FindObjectsOfType<Grass>().OrderBy(g => Vector3.Distance(spawn, g.transform.position)).ToArray();
        RunUntil(() => Manager.CurrentGrassState == State.PrePanic);
        for (int i = 0; i < nearestFirst.Length; i++)
        {
            Assert.Null(Object.FindObjectOfType<SceneChange>());
            // Each patch must go within 15 seconds, while every farther one must still be there.
            RunUntil(() => nearestFirst[i] == null, 15);
            Assert.All(nearestFirst.Skip(i + 1), g => Assert.True(g != null));
        }
        Assert.NotNull(Object.FindObjectOfType<SceneChange>());
    }

    [Fact]
    public void GameEndsOnceEveryPredatorHasCome()
    {
        Load(1);
        float[] screamed = new float[2];
        for (int i = 0; i < screamed.Length; i++)
        {
            RunUntil(() => Manager.CurrentGrassState == State.Panic);
            Say(Scream);
            screamed[i] = RunUntil(() => Manager.CurrentGrassState == State.Calm, 5);
            Say(0);
            RunUntil(() => Manager.CurrentGrassState == State.Growing, 10);
        }
        // A later predator needs longer screaming: 0.8 seconds of fear for the first, 1.6 for the second.
        Assert.True(screamed[1] > 1.8f * screamed[0]);
        // With both predators of allPredators seen off, the title is expected one growingTime of
        // 15 seconds later.
        Assert.InRange(RunUntil(() => Object.FindObjectOfType<SceneChange>() != null), 14.9f, 15.1f);
    }

    [Fact]
    public void RulesOfTheBandsAndTheFearMeter()
    {
        Load(1);
        // A level exactly on a band's threshold falls in the lower band.
        SliderController sliders = Object.FindObjectOfType<SliderController>();
        // One frame after the slider is set, SliderController has sorted its value into a band.
        sliders.volumeSlider.value = sliders.whisperMax;
        Engine.Frame(Frame);
        Assert.Equal(TalkingVolume.Whisper, sliders.currentVolume);
        sliders.volumeSlider.value = sliders.quietMax;
        Engine.Frame(Frame);
        Assert.Equal(TalkingVolume.Quiet, sliders.currentVolume);

        // The fear meter falls only in Panic.
        PredatorSpawnerScript spawner = Object.FindObjectOfType<PredatorSpawnerScript>();
        RunUntil(() => Manager.CurrentGrassState == State.PrePanic);
        // Fear is added while the predator is still on its way, then must hold through the rest of
        // PrePanic.
        spawner.IncreaseFear(0.4f);
        float fear = spawner.fearSlider.value;
        RunUntil(() => Manager.CurrentGrassState == State.Panic, 10);
        Assert.Equal(fear, spawner.fearSlider.value);
        Run(1);
        // One second of Panic lowers it by about 0.1.
        Assert.InRange(spawner.fearSlider.value, fear - 0.11f, fear - 0.09f);
    }
}
