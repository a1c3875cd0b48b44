/*
 * Exercises the game's research log and section flow through the engine harness: each test loads
 * GameA, drives frames, keys and timers, then reads what the game wrote to the session CSV under
 * the temporary data path. Log lines are checked by field, with the session in field 0, user in 1,
 * timestamp in 2, event name in 3, data in 4 and scene name in 5. Section tests follow
 * Game.currentSection and which level objects are active, and researcher key tests use Ctrl
 * chords. A scene reload replaces Game.instance, so some tests keep the old reference and expect
 * it to compare false once destroyed.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : EngineTest
{
    [Fact]
    public void ResearchLogTakesEventsOnceASessionIsSetAndAppendsThemToTheSessionCsv()
    {
        LoadGameA(session: "S7");
        WELVEVELData data = WELVEVELData.instance;
        // Before the first frame the session has not yet been set, so Log refuses the event and
        // returns false, and it never reaches the CSV.
        Assert.False(data.Log("u1", "TooEarly", string.Empty));
        Engine.Frame();
        Assert.Equal("S7", data.sessionID);
        Assert.True(data.Log("u1", "Picked", "a,b"));
        // A pulse with interval 1 logs Beat about once a second: 2.1 seconds gives two lines, and
        // the two seconds after RemovePulse add none, so the count stays 2.
        data.AddPulse("Beat", 1);
        Engine.Run(2.1f);
        data.RemovePulse("Beat");
        Engine.Run(2f);

        string[][] lines = SavedLog("S7");
        string[] picked = lines.Single(f => f[3] == "Picked");
        // The comma inside "a,b" is replaced by commaEscapeString, so the line still splits into
        // exactly six fields.
        Assert.Equal(new[] { "S7", "u1", "Picked", "a" + WELVEVELData.commaEscapeString + "b", "GameA" },
            new[] { picked[0], picked[1], picked[3], picked[4], picked[5] });
        Assert.Equal(2, lines.Count(f => f[3] == "Beat"));
        Assert.DoesNotContain(lines, f => f[3] == "TooEarly");
        // Only the first three dot-separated parts (year, month, day) are compared, so a line
        // written just before a second or minute boundary still matches.
        Assert.Equal(WELVEVELData.GetTimeStamp(DateTime.UtcNow).Split('.').Take(3), picked[2].Split('.').Take(3));
    }

    [Fact]
    public void CsvLinesAreWrittenOnceAndFieldsKeepTheirCommasEncoded()
    {
        LoadGameA();
        Engine.Frame();
        WELVEVELData.instance.Log("u", "First", string.Empty);
        // Saving between the two logs checks that a later save appends only lines not yet written,
        // so First must appear exactly once.
        WELVEVELData.instance.SaveAllDataToCSV();
        WELVEVELData.instance.Log("u,2", "Second", "x,y");
        string[][] lines = SavedLog();
        Assert.Single(lines, f => f[3] == "First");
        string[] second = lines.Single(f => f[3] == "Second");
        Assert.Equal(6, second.Length);
        Assert.Equal("u,2", WELVEVELData.DecodeCSV(second[1]));
        Assert.Equal("x,y", WELVEVELData.DecodeCSV(second[4]));

        WELVEVELData.instance.Log("u", "Third", string.Empty);
        WELVEVELData.instance.sessionID = "T2";
        WELVEVELData.instance.Log("u", "Fourth", string.Empty);
        // Third was logged under T1 and Fourth under T2, yet both land in T2.csv: the file is
        // named from the session current at save time, while each line keeps the session it was
        // logged with.
        Assert.Equal(new[] { "T1,Third", "T2,Fourth" }, SavedLog("T2").Select(f => f[0] + "," + f[3]));
    }

    [Fact]
    public void TimestampsAndEpochConversionsUseTheirOwnUnits()
    {
        LoadGameA(session: "S9");
        Engine.Frame();
        // The stamp is year, month, day, hour, minute, second and millisecond joined by dots, with
        // no zero padding.
        Assert.Equal("2024.3.5.9.7.2.45", WELVEVELData.GetTimeStamp(new DateTime(2024, 3, 5, 9, 7, 2, 45)));
        Assert.Equal(7, WELVEVELData.instance.GetFileTimeStamp().Split('_').Length);
        Assert.EndsWith("." + SystemInfo.deviceUniqueIdentifier, WELVEVELData.GenerateGUID());
        DateTime later = WELVEVELData.customEpoch.AddSeconds(90);
        Assert.Equal(later, WELVEVELData.ConvertFromEpochTimestamp(90));
        // Both epoch conversions count whole seconds from customEpoch, so 90 seconds round-trips
        // in both directions.
        Assert.Equal(90, WELVEVELData.ConvertToEpochTimestamp(later));

        string directory = Directory.GetCurrentDirectory();
        // CreateFile uses a fixed path, so the working directory is moved to the temporary data
        // path for the call and restored in finally, keeping later tests on the original
        // directory.
        Directory.SetCurrentDirectory(DataPath);
        try
        {
            WELVEVELData.instance.CreateFile();
            Assert.True(File.Exists("C:/WELVEVELData/ElectricFields/S9.csv"));
        }
        finally
        {
            Directory.SetCurrentDirectory(directory);
        }
    }

    [Fact]
    public void GameLoadsItsCurrentSectionOnTheFirstFrameAndHidesTheOthers()
    {
        LoadGameA();
        Game game = Game.instance;
        game.currentSection = 2;
        // The first frame starts loading section 2 and already sets the level label, but the
        // section's object stays hidden until the fader time has passed.
        Engine.Frame();
        Assert.Equal("Mode A - Level 1", Obj("UI/txtCurrentLevel").GetComponent<Text>().text);
        Assert.False(game.levels[2].gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.True(game.levels[2].gameObject.activeSelf);
        // Once shown, the camera sits at the level's position plus cameraOffset.
        Assert.Equal(game.levels[2].transform.position + game.cameraOffset, Camera.main.transform.position);
        Assert.Equal(new[] { "LoadSection", "LevelReset" }, Events().Take(2));

        game.PreviousSection();
        Engine.Run(0.6f);
        // After a move only the current section's object stays active.
        Assert.Equal(new[] { false, true, false }, game.levels.Select(l => l.gameObject.activeSelf));
        Assert.Equal(1, game.currentSection);
    }

    [Fact]
    public void SectionMovesSkipOtherConditionsAndWaitForARunningLoad()
    {
        LoadGameA();
        Game game = Game.instance;
        StartGame();
        game.levels[1].conditions = new[] { ResearchCondition.Gamified };
        // Level 1 is limited to Gamified, so in an Interactive run the first NextSection skips it
        // to section 2; the second call comes while that load is still running and is dropped,
        // which is why the section is 2 and not past the end.
        game.NextSection();
        game.NextSection();
        Assert.Equal(2, game.currentSection);
        Engine.Run(0.6f);

        game.LoadSectionNum(1);
        game.LoadSectionNum(5);
        game.PreviousSection();
        Assert.Equal(0, game.currentSection);
        Engine.Run(0.6f);
        game.PreviousSection();
        Assert.Equal(0, game.currentSection);

        game.levels[1].conditions = null;
        // With conditions set to null, IsCondition answers false for the Interactive condition.
        Assert.False(game.levels[1].IsCondition(ResearchCondition.Interactive));
        Assert.True(game.levels[2].IsCondition(ResearchCondition.Control));
        game.Reset();
        Assert.Equal(0, game.currentSection);
    }

    [Fact]
    public void MovingPastTheLastSectionLoadsSceneZero()
    {
        LoadGameA();
        Game first = Game.instance;
        first.currentSection = 2;
        StartGame();
        first.NextSection();
        Engine.Frame();
        // Moving on from the last section reloads scene zero, which destroys this Game; Unity's
        // object comparison then makes the old reference false.
        Assert.False(first);
        // CsvLines reads the file without a save, so these three lines were written out by the
        // reload itself, and the new Game starts again at section 0.
        Assert.Equal(new[] { "LoadSection", "LevelReset", "SL_HelpStart" }, CsvLines().Select(f => f[3]));
        Assert.Equal(0, Game.instance.currentSection);
    }

    [Fact]
    public void CtrlDownAndUpLogSaveAndMoveASection()
    {
        LoadGameA();
        StartGame();
        Ctrl(KeyCode.DownArrow);
        // Ctrl+Down writes the CSV at once, so the file is read directly here without
        // SaveAllDataToCSV.
        string csv = File.ReadAllText(Path.Combine(DataPath, "logs", "T1.csv"));
        Assert.Contains(",ResearcherNextSection,", csv);
        Assert.Equal(1, Game.instance.currentSection);
        Engine.Run(0.6f);
        Ctrl(KeyCode.UpArrow);
        Assert.Equal(0, Game.instance.currentSection);
        Assert.Contains("ResearcherPreviousSection", Events());

        Engine.Run(0.6f);
        // With no research log instance the Ctrl arrows must still move sections.
        WELVEVELData.instance = null;
        Ctrl(KeyCode.DownArrow);
        Assert.Equal(1, Game.instance.currentSection);
        Engine.Run(0.6f);
        Ctrl(KeyCode.UpArrow);
        Assert.Equal(0, Game.instance.currentSection);
    }

    [Fact]
    public void ResearcherKeysRestartResetReloadAndQuit()
    {
        LoadGameA();
        Game game = Game.instance;
        StartGame();
        Ctrl(KeyCode.T);
        Ctrl(KeyCode.R);
        Ctrl(KeyCode.L);
        // Ctrl+L locks the cursor, while plain Q, with no Ctrl held, asks the engine to quit and
        // leaves ResearcherQuit as the last written line.
        Assert.True(Screen.lockCursor);
        Key(KeyCode.Q);
        Assert.True(Engine.QuitRequested);
        Assert.Equal("ResearcherQuit", CsvLines().Last()[3]);
        // Skip(1) drops the LoadSection from the first frame, leaving only the entries caused by
        // the Ctrl chords and the quit.
        Assert.Equal(new[] { "RestartSection", "LoadSection", "ResearcherQuit" },
            Events().Where(e => e == "RestartSection" || e == "ResearcherQuit" || e == "LoadSection").Skip(1));

        Ctrl(KeyCode.F12);
        Assert.False(game);
        Assert.Equal("NewSession", CsvLines().Last()[3]);
        Game reloaded = Game.instance;
        Ctrl(KeyCode.I);
        Assert.False(reloaded);
        Assert.Equal("LoadSection", CsvLines().Last()[3]);
    }

    [Fact]
    public void KeypadVolumeKeysMoveAllVolumesWithinZeroToOne()
    {
        LoadGameA();
        Engine.Frame();
        Options options = Game.instance.options;
        options.FXVolume = 0.95f;
        // A keypad step is 0.1 and volumes clamp to 0..1: FX goes from 0.95 to 1, then seven minus
        // steps take FX from 1 to 0.3 and ambient from 0.6 down to the 0 floor.
        Key(KeyCode.KeypadPlus);
        Assert.Equal(new[] { 1f, 0.6f, 0.6f }, new[] { options.FXVolume, options.musicVolume, options.ambientVolume });
        // The camera's AudioSource follows the music volume.
        Assert.Equal(0.6f, Camera.main.GetComponent<AudioSource>().volume);
        for (int i = 0; i < 7; i++) Key(KeyCode.KeypadMinus);
        Assert.Equal(0f, options.ambientVolume);
        Assert.Equal(0.3f, options.FXVolume, 4);
    }

    [Fact]
    public void ConditionDigitAndDebugPanelShowWhatGameKnows()
    {
        LoadGameA(ResearchCondition.Gamified);
        Game game = Game.instance;
        game.PrintDebugsInGame = true;
        // The debug panel is only expected after PrintDebugsInGame is set and Game is disabled and
        // enabled again; for Gamified the condition digit reads 4.
        game.enabled = false;
        game.enabled = true;
        Engine.Frame();
        Assert.Equal("4", game.conditionTextDeleteMe.text);
        Debug.Log("latest line");
        // The debug panel puts the newest log line first.
        Assert.StartsWith("latest line", game.DebugPanel.text);
        game.options.condition = ResearchCondition.Control;
        Engine.Frame();
        // Changing options.condition afterwards does not change the digit; it still reads 4 after
        // another frame.
        Assert.Equal("4", game.conditionTextDeleteMe.text);
    }

    [Fact]
    public void FeedbackRefusesInputWhileItsAnimationPlays()
    {
        LoadGameA();
        StartGame();
        Game game = Game.instance;
        game.acceptInputs = true;
        // TryAgainFeedback blocks input at once and plays the failure one-shot at FX volume; input
        // comes back between 0.7 and 0.8 seconds later.
        game.TryAgainFeedback();
        Assert.False(game.acceptInputs);
        AudioSource sound = Obj("One shot audio").GetComponent<AudioSource>();
        Assert.Equal("failure", sound.clip.name);
        Assert.Equal(game.options.FXVolume, sound.volume);
        Engine.Run(0.7f);
        Assert.False(game.acceptInputs);
        Engine.Run(0.1f);
        Assert.True(game.acceptInputs);

        game.acceptInputs = false;
        game.VictoryFeedback();
        Engine.Run(1.1f);
        // VictoryFeedback hides its animation within 1.1 seconds but does not give input back,
        // unlike StageCompleteFeedback below.
        Assert.False(game.acceptInputs);
        Assert.False(game.victoryAnimation.gameObject.activeSelf);

        game.StageCompleteFeedback();
        Assert.True(game.stageCompleteAnimation.isPlaying);
        Engine.Run(1.1f);
        Assert.True(game.acceptInputs);
    }
}
