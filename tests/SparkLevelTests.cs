/*
 * Drives the loaded game's spark level through its interactive, observational and control
 * conditions, using the mouse, keys and a hand-set Kinect skeleton. The tests check hand and orb
 * charges, scuff level, question order, logged events and sparks. Each test loads the game and
 * reaches section 2 through helpers, then steps frames in order. PixelFor converts a world x into
 * the mouse pixel that puts the hand there, and Ion reads a transform's SL_Ion.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SparkLevelTests : EngineTest
{
    /// <summary>The screen pixel the mouse needs for the hand to stand at this world x in the spark level.</summary>
    static float PixelFor(float worldX)
    {
        // Projects a point 100 units along z from the camera, at the camera's height, and keeps
        // only its screen x. The tests hold the mouse y at 540.
        Vector3 camera = Camera.main.transform.position;
        return Camera.main.WorldToScreenPoint(new Vector3(worldX, camera.y, camera.z + 100)).x;
    }

    static SL_Ion Ion(Transform t) => t.GetComponent<SL_Ion>();

    [Fact]
    public void InteractiveSparkLevelIsWonByScuffingAndSparkingToTheOrb()
    {
        LoadGameA();
        StartGame();
        SparkLevel level = (SparkLevel)Game.instance.levels[2];
        GameObject offElement = new GameObject("NarrativeOnly");
        // The level's off elements are replaced by a fresh object so the test can check that
        // interactive mode hides it.
        level.InteractiveOffElements = new[] { offElement };
        Game.instance.LoadSectionNum(2);
        Engine.Run(0.6f);

        Assert.False(offElement.activeSelf);
        AudioSource ambience = Camera.main.GetComponent<AudioSource>();
        Assert.True(ambience.isPlaying && ambience.loop);
        Assert.Equal("labAmbience", ambience.clip.name);
        Assert.True(level.interactiveHelpCards.transform.GetChild(0).gameObject.activeSelf);
        PageThroughHelp(level.interactiveHelpCards);
        Assert.Equal("1 of 2", level.questionNumber.text);
        // Before play the hand is neutral and the orb carries 20.
        Assert.Equal(new[] { 0, 20 }, new[] { Ion(level.hand).charge, Ion(level.orb).charge });

        // x 470 lies in the scuff zone. Holding S for 2 s gives the hand one negative, and the
        // meter then shows the force equation's E.
        Engine.MouseTo(PixelFor(470), 540);
        Engine.Run(0.1f);
        Assert.Equal(470, level.hand.position.x, 1);
        Assert.True(level.inScuffZone);
        Key(KeyCode.S);
        Engine.Run(2f);
        Assert.Equal(-1, Ion(level.hand).charge);
        Assert.Equal(level.forceEquation.E, level.meter.meterValue);

        // At x 570 the hand is near enough to spark: the question is won, the hand ends positive
        // and a Spark clone exists. After 2.2 s the level is on question 2 and has logged
        // SL_CorrectAnswer.
        Engine.MouseTo(PixelFor(570), 540);
        Engine.Run(0.1f);
        Assert.True(level.questions[0].isWin);
        Assert.True(Ion(level.hand).charge > 0);
        Assert.NotNull(Obj("Spark(Clone)"));
        Engine.Run(2.2f);
        Assert.Equal("2 of 2", level.questionNumber.text);
        Assert.Contains("SL_CorrectAnswer", Events());
    }

    [Fact]
    public void ObservationalWorkedExampleScuffsAndSparksUntilEachQuestionIsWon()
    {
        LoadGameA(ResearchCondition.Observational);
        SparkLevel level = Section<SparkLevel>(2);
        PageThroughHelp(level.interactiveHelpCards);
        Assert.Equal(0, level.currentQuestion);
        // With no input, the worked example wins question 0 within 9 s. The first four matching
        // events must come in the order start, scuff charge, correct answer, end.
        Engine.Run(9f);
        Assert.True(level.questions[0].isWin);
        Assert.Equal(1, level.currentQuestion);
        Assert.Equal(new[] { "SL_WorkedExampleStart", "SL_AddChargeByScuff", "SL_CorrectAnswer", "SL_WorkedExampleEnd" },
            Events().Where(e => e.StartsWith("SL_W") || e == "SL_AddChargeByScuff" || e == "SL_CorrectAnswer").Take(4));
    }

    [Fact]
    public void ControlConditionMovesPastTheSparkLevel()
    {
        LoadGameA(ResearchCondition.Control);
        StartGame();
        Game game = Game.instance;
        // The levels are reordered so the spark level sits at index 1. One NextSection is expected
        // to end on section 2, with the spark level left inactive.
        game.levels = new[] { game.levels[0], game.levels[2], game.levels[1] };
        game.NextSection();
        Engine.Run(1.1f);
        Assert.Equal(2, game.currentSection);
        Assert.True(game.levels[2].gameObject.activeSelf);
        Assert.False(game.levels[1].gameObject.activeSelf);
    }

    [Fact]
    public void ScuffFillsTheBarUntilItPassesOneThenChargesTheHand()
    {
        LoadGameA();
        SparkLevel level = Section<SparkLevel>(2);
        SL_Ion hand = Ion(level.hand);
        // Decay is off so only AddScuff moves the bar. A scuff of 1 fills it without charging;
        // 0.25 more passes 1, so the hand gains one negative and the level resets to 0.
        level.scuffDecayRate = 0f;
        level.AddScuff(1f);
        Assert.Equal(0, hand.charge);
        Assert.Equal(1f, level.FGraph.debugVal);
        level.AddScuff(0.25f);
        Assert.Equal(-1, hand.charge);
        Assert.Equal(0f, level.scuffLevel);
        level.AddScuff(0.5f);
        // After the further 0.5, the graph reads 1.5.
        Assert.Equal(1.5f, level.FGraph.debugVal);
        // A decay rate of 100 empties the bar in one decayScuff call. Each AddScuff logs
        // SL_ScuffedFeet, and the charge event falls between the second and third.
        level.scuffDecayRate = 100f;
        level.decayScuff();
        Assert.Equal(0f, level.scuffLevel);
        Assert.Equal(new[] { "SL_ScuffedFeet", "SL_ScuffedFeet", "SL_AddChargeByScuff", "SL_ScuffedFeet" },
            Events().Where(e => e.StartsWith("SL_Scuffed") || e == "SL_AddChargeByScuff"));
    }

    [Fact]
    public void HipOrFootMovementScuffsOnlyInsideTheScuffZone()
    {
        LoadGameA();
        SparkLevel level = Section<SparkLevel>(2);
        PageThroughHelp(level.interactiveHelpCards);
        WELVEVELInput.Skeleton skeleton = WELVEVELInput.instance.users[0].worldSkeleton;
        // At x 540, outside the scuff zone, moving the right hip adds no scuff.
        Engine.MouseTo(PixelFor(540), 540);
        Engine.Run(0.2f);
        skeleton.RightHip = new Vector3(0, 0, 1);
        Engine.Run(0.2f);
        Assert.False(level.inScuffZone);
        Assert.Equal(0f, level.scuffLevel);

        // Inside the zone at 470, moving the left foot lifts the scuff level past 0.09 within 0.12
        // s and switches the notifier to its on texture.
        Engine.MouseTo(PixelFor(470), 540);
        Engine.Run(0.2f);
        skeleton.LeftFoot = new Vector3(0, 0, 1);
        Engine.Run(0.12f);
        Assert.True(level.scuffLevel > 0.09f);
        Assert.Same(level.scuffNotifier_on, level.scuffNotifier.GetComponent<Renderer>().material.mainTexture);
    }

    [Fact]
    public void KinectHandIsMappedFromTheRoomOntoTheScreenLeftOfTheOrb()
    {
        LoadGameA();
        SparkLevel level = Section<SparkLevel>(2);
        PageThroughHelp(level.interactiveHelpCards);
        WELVEVELInput input = WELVEVELInput.instance;
        // Mouse mode is off so the hand follows the skeleton. A right hand at x 0.2 maps to screen
        // x orbX × (0.2 + 0.75) / 1.9, so room x from −0.75 to 1.15 spans the screen from 0 to the
        // orb. Its y follows the user's worldPosition.
        input.mouseMode = false;
        input.users[0].worldSkeleton = new WELVEVELInput.Skeleton
        {
            Head = new Vector3(0, 1.6f, 2), Hips = new Vector3(0, 1f, 2), RightHand = new Vector3(0.2f, 1.3f, 2)
        };
        input.users[0].position = new Vector3(100, 540, 100);
        Engine.Frame();
        float orbX = Camera.main.WorldToScreenPoint(level.orb.position).x;
        Vector3 expected = Camera.main.ScreenToWorldPoint(new Vector3(orbX * (0.2f + 0.75f) / 1.9f, 0, 100));
        Assert.Equal(expected.x, level.hand.position.x, 2);
        Assert.Equal(input.users[0].worldPosition.y, level.hand.position.y, 3);
        // Room x 1.5 would give 2.25 / 1.9 of orbX, yet the hand stops exactly at the orb, so the
        // mapping is capped there.
        input.users[0].worldSkeleton.RightHand = new Vector3(1.5f, 1.3f, 2);
        Engine.Frame();
        Assert.Equal(level.orb.position.x, level.hand.position.x, 2);
    }

    [Fact]
    public void QuestionsWrapAroundSkippingWonOnesUntilAllAreWon()
    {
        LoadGameA();
        SparkLevel level = Section<SparkLevel>(2);
        // Three questions, with the middle one already won. Ctrl+Right skips it to index 2, where
        // 3 orb negatives give charge 17 instead of 20. Right then wraps to 0, and Left wraps back
        // to 2.
        level.questions = new[] { new SparkLevel.Question(), new SparkLevel.Question { isWin = true }, new SparkLevel.Question { orbStartNegatives = 3 } };
        Engine.Press(KeyCode.LeftControl);
        Key(KeyCode.RightArrow);
        Assert.Equal(2, level.currentQuestion);
        Assert.Equal(17, Ion(level.orb).charge);
        Key(KeyCode.RightArrow);
        Assert.Equal(0, level.currentQuestion);
        Key(KeyCode.LeftArrow);
        Assert.Equal(2, level.currentQuestion);
        Assert.Equal("3 of 3", level.questionNumber.text);
        Engine.Release(KeyCode.LeftControl);

        // Once every question is won, NextQuestion logs SL_LevelComplete, and within 5.5 s the
        // Game object is destroyed.
        foreach (SparkLevel.Question q in level.questions) q.isWin = true;
        level.NextQuestion();
        Engine.Frame();
        Assert.Contains("SL_LevelComplete", Events());
        Game game = Game.instance;
        Engine.Run(5.5f);
        Assert.False(game);
    }

    [Fact]
    public void WorkedExampleLoopsItsStepsUntilTheQuestionIsWon()
    {
        LoadGameA(ResearchCondition.Observational);
        SparkLevel level = Section<SparkLevel>(2);
        // Two one-second moves, to hand x 420 and then 440.
        level.workedExamples[0].movements = new[]
        {
            new SparkLevel.WorkedExampleMovement { target = new Vector3(420, 0, 100), time = 1f },
            new SparkLevel.WorkedExampleMovement { target = new Vector3(440, 0, 100), time = 1f }
        };
        // Running coroutines are stopped first so only this run moves the hand. It repeats the two
        // steps until question 0 is marked won, then logs SL_WorkedExampleEnd.
        level.StopAllCoroutines();
        level.StartCoroutine("WorkedExample");
        Engine.Run(1f);
        Assert.Equal(420, level.hand.position.x, 0);
        Engine.Run(1f);
        Assert.Equal(440, level.hand.position.x, 0);
        Engine.Run(1f);
        Assert.Equal(420, level.hand.position.x, 0);
        level.questions[0].isWin = true;
        Engine.Run(2.1f);
        Assert.Equal("SL_WorkedExampleEnd", Events().Last(e => e.StartsWith("SL_Worked")));
    }

    [Fact]
    public void SparksFireOnlyPastTheCutoffAndLeaveTheChargesBalanced()
    {
        LoadGameA();
        SparkLevel level = Section<SparkLevel>(2);
        SL_DistanceSpark spark = level.hand.parent.GetComponent<SL_DistanceSpark>();
        SL_Ion hand = Ion(level.hand), orb = Ion(level.orb);
        spark.localKMod = -1.5f + 10f;
        hand.numberOfNegatives = 1;
        orb.numberOfPositives = 1;
        level.hand.position = level.orb.position + new Vector3(-1, 0, 5);
        // With hand −1 and orb +1, GetF gives −10, and CheckForSpark fires nothing, leaving the
        // hand at −1.
        Assert.Equal(-10f, spark.GetF(hand, orb), 4);
        spark.CheckForSpark(hand, orb);
        Assert.Equal(-1, hand.charge);

        // With the orb at +3 a spark fires. It splits the total of 2 as 1 each and hides the
        // hand's count text.
        orb.numberOfPositives = 3;
        spark.CheckForSpark(hand, orb);
        Assert.Equal(new[] { 1, 1 }, new[] { hand.charge, orb.charge });
        Assert.False(hand.countText.gameObject.activeSelf);

        // The level-1 LL_SparkMaker balances the same way: +6 and −4 total 2, split 1 and 1. GetF
        // with a null second ion returns 0.
        LL_SparkMaker maker = Game.instance.levels[1].GetComponent<LL_SparkMaker>();
        hand.numberOfPositives = 6;
        hand.numberOfNegatives = orb.numberOfPositives = 0;
        orb.numberOfNegatives = 4;
        maker.BalanceCharges(hand, orb);
        Assert.Equal(new[] { 1, 1 }, new[] { hand.charge, orb.charge });
        Assert.Equal(0f, maker.GetF(hand, null));
    }
}
