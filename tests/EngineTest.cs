using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The engine stand-in is global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine and a temporary data path.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "charges-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        LightningLevel.bPush = false;
        Directory.CreateDirectory(DataPath);
        Engine.DataPath = DataPath;
    }

    /// <summary>A script that threw from an engine call fails the test.</summary>
    public void Dispose()
    {
        string[] errors = Engine.Errors.ToArray();
        Engine.Reset();
        Directory.Delete(DataPath, true);
        Assert.Empty(errors);
    }

    /// <summary>Loads the example's GameA scene with the session set, as a run would.</summary>
    protected static void LoadGameA(ResearchCondition condition = ResearchCondition.Interactive, string session = "T1")
    {
        PlayerPrefs.SetString("SessionID", session);
        Engine.AddScene("GameA", () => GameAScene.Build(condition));
        Engine.LoadScene(0);
    }

    /// <summary>Runs the first frame and waits out section 0's load.</summary>
    protected static void StartGame()
    {
        Engine.Run(0.6f);
    }

    /// <summary>Loads a section straight away and waits out its fader time.</summary>
    protected static T Section<T>(int section) where T : Level
    {
        StartGame();
        Game.instance.LoadSectionNum(section);
        Engine.Run(0.6f);
        return (T)Game.instance.levels[section];
    }

    protected static void Key(KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
        Engine.Release(key);
        Engine.Frame();
    }

    protected static void Ctrl(KeyCode key)
    {
        Engine.Press(KeyCode.LeftControl);
        Key(key);
        Engine.Release(KeyCode.LeftControl);
        Engine.Frame();
    }

    /// <summary>Waits out each help card's minimum time and pages on until the cards are gone.</summary>
    protected static void PageThroughHelp(GameObject cards)
    {
        for (int i = 0; i < 10 && cards.activeSelf; i++)
        {
            Engine.Run(2.1f);
            Key(KeyCode.PageDown);
        }
        Assert.False(cards.activeSelf);
        Engine.Run(0.1f);
    }

    protected static GameObject Obj(string path) => GameObject.Find(path);

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected.ToString("F3") + " but was " + actual.ToString("F3"));

    /// <summary>The CSV's lines as the game has written them so far, split into fields.</summary>
    protected string[][] CsvLines(string session = "T1") =>
        File.ReadAllLines(Path.Combine(DataPath, "logs", session + ".csv")).Select(l => l.Split(',')).ToArray();

    /// <summary>Saves the research log and gives the CSV's lines, split into fields.</summary>
    protected string[][] SavedLog(string session = "T1")
    {
        WELVEVELData.instance.SaveAllDataToCSV();
        return CsvLines(session);
    }

    protected string[] Events(string session = "T1") => SavedLog(session).Select(f => f[3]).ToArray();
}
