/*
 * Plays the lightning level and the calibration level through real frames: the mouse or a fed hand
 * position moves the cloud or dragon, the cloud's negative charge builds, and sparks hit the
 * dragon, trees or birds, which changes the score and writes LL_ events to the research log.
 * RunningLevel gets past the help cards and the roughly four-second countdown so the timer is
 * running. Level settings come from PlayerPrefs set before LoadGameA. Later tests cover the timer,
 * pause and tree-line keys, end screens and the push calibration, which stores
 * LightningLevel.vPush and bPush for the lightning level.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class LightningLevelTests : EngineTest
{
    /// <summary>The mouse pixel over this world x on the level's plane.</summary>
    static float PixelFor(float worldX)
    {
        // Projects a point 100 units ahead of the camera, where the level's plane is, so moving
        // the mouse to this pixel puts the pointer over that world x.
        Vector3 camera = Camera.main.transform.position;
        return Camera.main.WorldToScreenPoint(new Vector3(worldX, camera.y, camera.z + 100)).x;
    }

    /// <summary>Loads the lightning level with mouse input and waits out its help and countdown.</summary>
    static LightningLevel RunningLevel()
    {
        LightningLevel level = Section<LightningLevel>(1);
        Ctrl(KeyCode.M);
        PageThroughHelp(level.interactiveHelpCards);
        // The countdown takes about four seconds before isRunning turns true.
        Engine.Run(4.1f);
        Assert.True(level.isRunning);
        return level;
    }

    /// <summary>A collider on the default layer between z = 0 and the zone, then one frame.</summary>
    static void CoverInFrontOf(Transform zone)
    {
        GameObject cover = new GameObject("Cover");
        // The cover sits 50 units nearer the camera than the zone and is wide enough to span it.
        cover.transform.position = zone.position - new Vector3(0, 0, 50);
        cover.transform.localScale = new Vector3(100, 100, 1);
        cover.AddComponent<Collider>();
        Engine.Frame();
    }

    [Fact]
    public void InteractiveLightningLevelChargesTheCloudAndStrikesTheDragon()
    {
        // With bPush false the dragon gets MoveDragon rather than MoveDragonPush.
        LightningLevel.bPush = false;
        PlayerPrefs.SetFloat("movingSpeedMul", 0.5f);
        PlayerPrefs.SetInt("treeline0", 1);
        LoadGameA();
        LightningLevel level = Section<LightningLevel>(1);
        LL_Dragon dragon = level.dragon;
        Assert.Equal("Dragon(Clone)", dragon.name);
        Assert.NotNull(dragon.GetComponent<MoveDragon>());
        Assert.Null(dragon.GetComponent<MoveDragonPush>());
        Assert.Contains(dragon.sparkTarget, level.universe.particles.Cast<SL_Ion>());
        LL_ShockableObjectHolder holder = level.background.GetComponentsInChildren<LL_ShockableObjectHolder>()[0];
        // treeline0 set to 1 gives holder 0 level 0, and its tree takes one of the level's before
        // textures.
        Assert.Equal(0, holder.iCurrentLevel);
        Assert.Contains(holder.GetComponentInChildren<LL_DynamicShockableObject>().beforeTexture, level.arrTexBefore);
        // scrollRate is a base of 10 times movingSpeedMul: 0.5 gives 5 here, and 20 gives 200 in
        // the scrolling test.
        Assert.Equal(5f, level.background.GetComponent<LL_MovingObject>().scrollRate);
        Assert.Equal("0", level.score.GetComponent<Text>().text);
        // The timer starts at two minutes, shown as minutes:seconds:hundredths.
        Assert.Equal("02:00:00", level.countDown.text);
        Assert.True(level.interactiveHelpCards.activeSelf);

        Ctrl(KeyCode.M);
        PageThroughHelp(level.interactiveHelpCards);
        Assert.True(level.tCountDown.gameObject.activeSelf);
        Engine.Run(4.1f);
        Assert.False(level.tCountDown.gameObject.activeSelf);
        Engine.MouseTo(PixelFor(-20), 900);
        Engine.Run(2.5f);
        // After 2.5 s of mouse input the cloud has reached y 70 and built up two negatives.
        Assert.Equal(new Vector3(-35, 70, 100), level.cloud.position);
        Assert.Equal(-2, level.cloudChargePoint.charge);
        // The charge readout shows only a decimal point and two digits.
        Assert.Matches(@"^\.\d\d$", level.cloud.Find("Charge/Charge_float").GetComponent<TextMesh>().text);
        Assert.True(level.cloudAnimation.GetBool("isCharging"));
        Assert.True(level.cloudAnimation.GetCurrentAnimatorStateInfo(0).IsName("Charge Separation"));
        Assert.InRange(level.cloudAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.35f, 0.5f);
        Assert.StartsWith("01:5", level.countDown.text);

        // Removing the first graphics child beforehand lets the test see it come back active after
        // the shock.
        dragon.graphics.transform.GetChild(0).SendMessage("RemoveMe");
        Engine.MouseTo(PixelFor(-70), 900);
        // Frames run until the spark lands; the loop is capped at 500 so a missed strike fails on
        // the asserts instead of hanging.
        for (int i = 0; i < 500 && level.score.iCurrentScore == 0; i++) Engine.Frame();
        Assert.Contains("LL_DragonShock", Events());
        Assert.Equal("1", level.score.GetComponent<Text>().text);
        // The strike moves every negative off the dragon's spark target, scores 1 and plays the
        // explode clips.
        Assert.Equal(0, dragon.sparkTarget.numberOfNegatives);
        Assert.True(dragon.graphics.transform.GetChild(0).gameObject.activeSelf);
        Animation graphics = dragon.graphics.GetComponent<Animation>();
        Assert.True(graphics["ExplodeWing"].time + graphics["ExplodeTail"].time > 0);
        VignetteAndChromaticAberration vignette = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        Assert.True(vignette.enabled);
        Engine.Run(1.3f);
        // The strike turns the vignette on, and it is off again within 1.3 s.
        Assert.False(vignette.enabled);
    }

    [Fact]
    public void TreeHitShowsTheShockedTextureAndCostsAPoint()
    {
        PlayerPrefs.SetInt("treeline0", 1);
        LoadGameA();
        LightningLevel level = RunningLevel();
        LL_DynamicShockableObject tree = level.background.GetComponentsInChildren<LL_DynamicShockableObject>()[1];
        // The dragon's target is emptied and the cloud given 15 negatives so the spark goes to the
        // tree under the pointer.
        level.dragon.sparkTarget.numberOfPositives = 0;
        level.cloudChargePoint.numberOfNegatives = 15;
        Engine.MouseTo(PixelFor(tree.transform.position.x), 900);
        Engine.Run(0.1f);
        Assert.Same(tree.shockedTexture, tree.tObject.GetComponent<Renderer>().material.mainTexture);
        Assert.False(tree.tObject.GetChild(0).gameObject.activeSelf);
        // A tree hit costs a point, empties the cloud's charge and hides the tree's first child;
        // the before texture returns within 4.1 s.
        Assert.Equal(-1, level.score.iCurrentScore);
        Assert.Equal(0, level.cloudChargePoint.charge);
        Assert.Contains("LL_TreeShock", Events());
        Engine.Run(4.1f);
        Assert.Same(tree.beforeTexture, tree.tObject.GetComponent<Renderer>().material.mainTexture);
    }

    [Fact]
    public void TimerRunsOutIntoStageCompleteAndTheEndScreenWithTheScore()
    {
        LoadGameA();
        Section<LightningLevel>(1);
        LightningLevel level = (LightningLevel)Game.instance.levels[1];
        // A 2.5 s limit, applied by Reset, keeps the run short.
        level.maxSecondsRemaining = 2.5f;
        level.Reset();
        PageThroughHelp(level.interactiveHelpCards);
        Engine.Run(4.1f);
        Engine.Run(1.2f);
        // 1.2 s into the 2.5 s run about 1.3 s remain, so the timer reads 00:01 and hundredths.
        Assert.Matches(@"^00:01:\d\d$", level.countDown.text);
        level.DragonHit();
        // The remaining time runs out within 1.4 s, which ends the run and logs the totals.
        Engine.Run(1.4f);
        Assert.False(level.isRunning);
        string csv = System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "logs", "T1.csv"));
        Assert.Contains(",LL_TotalDragonHits,1,", csv);
        Assert.Contains(",LL_DragonHitRate,Infinity,", csv);
        Assert.True(Game.instance.stageCompleteAnimation.isPlaying);
        // The end screen opens about four seconds after stage complete and shows the single hit as
        // its score.
        Engine.Run(4.1f);
        Assert.True(level.tEndScreen.gameObject.activeSelf);
        Assert.Equal("1", level.tEndScreen.GetComponent<QuestionScreen>().txtScore.text);

        level.tEndScreen.gameObject.SetActive(false);
        WELVEVELData.instance = null;
        // Restarting StageComplete with no research log instance must still reach the end screen.
        level.StartCoroutine("StageComplete");
        Engine.Run(5.5f);
        Assert.True(level.tEndScreen.gameObject.activeSelf);
    }

    [Fact]
    public void ObservationalSimulationMovesTheCloudToTheDragonAndDropsItOnTime()
    {
        // In the Observational condition the level runs a worked example on its own, moving the
        // cloud toward the dragon without input.
        LoadGameA(ResearchCondition.Observational);
        LightningLevel level = Section<LightningLevel>(1);
        PageThroughHelp(level.interactiveHelpCards);
        Engine.Run(4.1f);
        Assert.Contains("LL_WorkedExampleStart", Events());
        Engine.Run(1.9f);
        // At 1.9 s the cloud's y is between 50 and 51.5 and it is just left of the dragon; by 3.8
        // s it has dropped to within 1.5 above the dragon.
        Assert.InRange(level.cloud.position.y, 50f, 51.5f);
        Assert.InRange(level.cloud.position.x, level.dragon.transform.position.x - 1.5f, level.dragon.transform.position.x);
        Engine.Run(1.9f);
        Assert.InRange(level.cloud.position.y, level.dragon.transform.position.y, level.dragon.transform.position.y + 1.5f);
        // Setting the remaining time near zero ends the example within the next frames and logs
        // LL_WorkedExampleEnd.
        level.secondsRemaining = 0.01f;
        Engine.Run(0.1f);
        Assert.Contains("LL_WorkedExampleEnd", Events());

        level.Reset();
        PageThroughHelp(level.interactiveHelpCards);
        // After Reset the help, countdown and flight play again, so 7.9 s later the cloud is back
        // just above the dragon.
        Engine.Run(7.9f);
        Assert.InRange(level.cloud.position.y, level.dragon.transform.position.y, level.dragon.transform.position.y + 1.5f);
    }

    [Fact]
    public void SpacePausesAndPlaysAndFunctionKeysToggleTreeLines()
    {
        LoadGameA();
        LightningLevel level = RunningLevel();
        Text label = level._PauseButton.transform.GetChild(0).GetComponent<Text>();
        Key(KeyCode.Space);
        // Space pauses by setting timeScale to 0, relabels the button and shows the pause
        // background; the countdown text stays the same while paused.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("P L A Y", label.text);
        Assert.True(level._PauseBackground.activeSelf);
        string timer = level.countDown.text;
        Engine.Run(1f);
        Assert.Equal(timer, level.countDown.text);
        Key(KeyCode.Space);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("P A U S E", label.text);
        Assert.False(level._PauseBackground.activeSelf);

        Key(KeyCode.F5);
        Key(KeyCode.F8);
        Key(KeyCode.F6);
        Key(KeyCode.F6);
        Assert.Equal(new[] { true, false, false, true }, level.arrTreeLevels);

        level.ToggleHelp();
        Assert.True(level.interactiveHelpCards.activeSelf);
        // Showing help blocks game input, and hiding it again restores input.
        Assert.False(Game.instance.acceptInputs);
        level.ToggleHelp();
        Assert.False(level.interactiveHelpCards.activeSelf);
        Assert.True(Game.instance.acceptInputs);
    }

    [Fact]
    public void WinningOrLosingTheLevelMovesOnAfterItsFeedback()
    {
        LoadGameA();
        LightningLevel level = Section<LightningLevel>(1);
        // DoWinGame hides the pause button and plays stage complete, then moves to section 2
        // within 3.6 s after logging LL_Attempts, LL_HitRate and LL_LevelComplete in that order;
        // help events are left out of the check.
        Obj("Game/LightningScene").SendMessage("DoWinGame");
        Assert.False(level._PauseButton.activeSelf);
        Assert.True(Game.instance.stageCompleteAnimation.isPlaying);
        Engine.Run(3.6f);
        Assert.Equal(2, Game.instance.currentSection);
        Assert.Equal(new[] { "LL_Attempts", "LL_HitRate", "LL_LevelComplete" }, Events().Where(e => e.StartsWith("LL_") && !e.StartsWith("LL_Help")));

        Game.instance.LoadSectionNum(1);
        Engine.Run(0.6f);
        Obj("Game/LightningScene").SendMessage("LoseGame");
        Assert.Equal("failure", Obj("One shot audio").GetComponent<AudioSource>().clip.name);
        // LoseGame plays the failure sound and moves on only between 2.7 and 2.9 s later, so at
        // 2.7 s the section is still 1.
        Engine.Run(2.7f);
        Assert.Equal(1, Game.instance.currentSection);
        Engine.Run(0.2f);
        Assert.Equal(2, Game.instance.currentSection);
    }

    [Fact]
    public void BirdsFlyInFromTheLeftAndASparkOnOneCountsABirdHit()
    {
        PlayerPrefs.SetInt("usebirds", 1);
        // usebirds turns the spawner on and birdSpeed is in world units per second, so after 1 s a
        // bird has moved 25 to the right.
        PlayerPrefs.SetFloat("birdSpeed", 25);
        PlayerPrefs.SetFloat("timeBetweenBirds", 2);
        LoadGameA();
        LightningLevel level = RunningLevel();
        BirdScript bird = level.GetComponentsInChildren<BirdScript>().Single();
        Assert.Equal(25f, bird.fSpeed);
        // A bird starts just inside x -200 at a height between -20 and 61.
        Assert.InRange(bird.transform.position.x, -200f, -195f);
        Assert.InRange(bird.transform.position.y, -20f, 61f);
        float x = bird.transform.position.x;
        Engine.Run(1f);
        Assert.Equal(x + 25, bird.transform.position.x, 1);
        // Each bird carries an SL_Ion that joins the universe, so the cloud's charge can strike
        // it.
        Assert.Contains(bird.GetComponentInChildren<SL_Ion>(), level.universe.particles.Cast<SL_Ion>());

        level.dragon.sparkTarget.numberOfPositives = 0;
        level.cloudChargePoint.numberOfNegatives = 100;
        Engine.MouseTo(0, 900);
        // With the dragon's target empty and 100 negatives in the cloud, the pointer at screen x 0
        // draws a strike onto the bird, which is destroyed and costs a point; the loop stops once
        // Unity's comparison reports the bird gone.
        for (int i = 0; i < 100 && bird; i++) Engine.Frame();
        Assert.False(bird);
        Assert.Equal(-1, level.score.iCurrentScore);
        Engine.Run(1.1f);
        // Another bird spawns within 1.1 s, and ClearBirds removes every bird by the next frame.
        Assert.NotEmpty(level.GetComponentsInChildren<BirdScript>());
        level.GetComponent<BirdSpawner>().ClearBirds();
        Engine.Frame();
        Assert.Empty(level.GetComponentsInChildren<BirdScript>());
    }

    [Fact]
    public void BackgroundSectionsScrollAndWrapWithFreshTrees()
    {
        PlayerPrefs.SetFloat("movingSpeedMul", 20);
        PlayerPrefs.SetInt("treeline0", 1);
        LoadGameA();
        LightningLevel level = RunningLevel();
        LL_MovingObject moving = level.background.GetComponent<LL_MovingObject>();
        Assert.Equal(200f, moving.scrollRate);
        Transform first = moving.sections[0].section, second = moving.sections[1].section;
        Transform tree = second.Find("Holder1").GetChild(0);
        float x = first.position.x;
        Engine.Run(0.2f);
        // At scrollRate 200 each section moves 40 in 0.2 s.
        Assert.Equal(x + 40, first.position.x, 1);
        // Sections move toward +x; the loop runs until the second section wraps behind the first,
        // where it lands 200 behind, with a new tree in place of the old one, which is destroyed.
        for (int i = 0; i < 100 && second.position.x > first.position.x; i++) Engine.Frame();
        Assert.Equal(first.position.x - 200, second.position.x, 1);
        Assert.NotSame(tree, second.Find("Holder1").GetChild(0));
        Assert.False(tree);
        // The third section sits at x 100.
        Assert.Equal(100f, moving.sections[2].section.position.x);
    }

    [Fact]
    public void DragonFollowsTheRightHandOnlyInsideTheCongruencyZone()
    {
        LoadGameA();
        LightningLevel level = RunningLevel();
        InteractionManager hands = InteractionManager.Instance;
        hands.interactionInited = true;
        // The right hand is driven through InteractionManager directly: open, at the normalized
        // screen point (0.25, 0.75).
        hands.rightHandState = KinectInterop.HandState.Open;
        hands.rightHandScreenPos = new Vector3(0.25f, 0.75f, 0);
        LL_ControllableDragon dragon = (LL_ControllableDragon)level.dragon;
        MoveDragon move = dragon.GetComponent<MoveDragon>();
        Engine.Run(0.5f);
        // Outside the congruency zone the dragon stays at its start, the zone is drawn and the
        // hand marker shown.
        Assert.False(move.bIsCongruent);
        Assert.True(move.tCongruency.GetComponent<Renderer>().enabled);
        Assert.True(move.tHand.gameObject.activeSelf);
        Assert.Equal(level.dragonStartPosition, dragon.transform.position);

        hands.rightHandScreenPos = new Vector3(0.75f, 0.75f, 0);
        Engine.Run(1f);
        // Inside the zone for a second the dragon follows the hand to (-70, 45, 100) and the hand
        // marker hides.
        Assert.True(move.bIsCongruent);
        Assert.False(move.tHand.gameObject.activeSelf);
        AssertNear(new Vector3(-70, 45, 100), dragon.transform.position);

        CoverInFrontOf(move.tCongruency);
        // A collider between the camera and the zone does not break congruency.
        Assert.True(move.bIsCongruent);
    }

    [Fact]
    public void WindPushesTheDragonAboveTheTreelineAndEasesBelowIt()
    {
        PlayerPrefs.SetInt("usewind", 1);
        LoadGameA();
        LightningLevel level = RunningLevel();
        LL_ControllableDragon dragon = (LL_ControllableDragon)level.dragon;
        dragon.vCurrentPosition = new Vector3(-70, 45, 100);
        dragon.vWindOffset = Vector3.zero;
        Engine.Run(1f);
        // Above the treeline the wind offset grows by about 5 per second and stops at 10; at y 0,
        // below the treeline, it eases back by about 5 per second to zero.
        Assert.InRange(dragon.vWindOffset.x, 4.8f, 5.2f);
        Engine.Run(2f);
        Assert.Equal(10f, dragon.vWindOffset.x);
        dragon.vCurrentPosition = new Vector3(-70, 0, 100);
        Engine.Run(1f);
        Assert.InRange(dragon.vWindOffset.x, 4.8f, 5.2f);
        Engine.Run(1.5f);
        Assert.Equal(Vector3.zero, dragon.vWindOffset);
    }

    [Fact]
    public void DragonInputFromMouseArrowsAndPushDepth()
    {
        LightningLevel.bPush = true;
        // vPush holds two hand depths, as the calibration test stores them, so with bPush set the
        // level uses MoveDragonPush without calibrating.
        LightningLevel.vPush = new Vector2(1, 2);
        LoadGameA();
        LightningLevel level = RunningLevel();
        MoveDragonPush push = level.dragon.GetComponent<MoveDragonPush>();
        Assert.False(push.bIsCalibrating);
        KinectManager.Instance.sensorOpen = true;
        KinectManager.Instance.SetJointPosition(3, KinectInterop.JointType.HandRight, new Vector3(0, 0, 1.25f));
        Engine.Frame();
        Assert.Equal(new Vector3(0.75f, 0.75f, 0), push.GetPosition());
        InteractionManager.Instance.rightHandScreenPos = new Vector3(0.05f, 0.95f, 0);
        Engine.Frame();
        // A hand near the screen corner falls outside the congruency zone.
        Assert.False(push.bIsCongruent);
        InteractionManager.Instance.rightHandScreenPos = new Vector3(0.38f, 0.5f, 0);
        Engine.Run(1f);
        // At (0.38, 0.5) for a second the push dragon reaches the same (-70, 45, 100) as with
        // MoveDragon.
        Assert.True(push.bIsCongruent);
        AssertNear(new Vector3(-70, 45, 100), level.dragon.transform.position);
        CoverInFrontOf(push.tCongruency);
        Assert.True(push.bIsCongruent);

        MoveDragon move = level.dragon.gameObject.AddComponent<MoveDragon>();
        move.tHand = push.tHand;
        move.tCongruency = level.transform.Find("Congruency/Move");
        move.dragon = (LL_ControllableDragon)level.dragon;
        Engine.Frame();
        // Without mouse or hand input MoveDragon reports (1, 1, 10), and one UpArrow press moves x
        // to 1.2.
        Assert.Equal(new Vector3(1, 1, 10), move.GetPosition());
        Key(KeyCode.UpArrow);
        Assert.Equal(1.2f, move.GetPosition().x, 4);
        move.bUseMouse = true;
        Engine.MouseTo(480, 270);
        Engine.Frame();
        // With bUseMouse the mouse pixel becomes a screen fraction: 480 / 1920 = 0.25 and 270 /
        // 1080 = 0.25, with z 10.
        Assert.Equal(new Vector3(0.25f, 0.25f, 10), move.GetPosition());
    }

    [Fact]
    public void UncontrolledDragonFloatsBetweenItsLocations()
    {
        LoadGameA();
        LightningLevel level = RunningLevel();
        LL_Dragon dragon = level.dragon;
        ((LL_ControllableDragon)dragon).isMovementControlled = false;
        // With a location change every 0.5 s, after 2.5 s the dragon is 8 above its start at
        // location 2, and 1.5 s later 8 below.
        dragon.secondsBetweenLocationChanges = 0.5f;
        Engine.Run(2.5f);
        AssertNear(level.dragonStartPosition + new Vector3(0, 8, 0), dragon.transform.position);
        Assert.Equal(2, dragon.currentLocation);
        Engine.Run(1.5f);
        AssertNear(level.dragonStartPosition + new Vector3(0, -8, 0), dragon.transform.position);
    }

    [Fact]
    public void CalibrationRunsItsHelpThenCalibratesThePushAndMovesOnWhenTheLeftHandIsRaised()
    {
        LoadGameA();
        StartGame();
        CalibrationLevelPush level = (CalibrationLevelPush)Game.instance.levels[0];
        // Section 0 is CalibrationLevelPush, whose universe holds one particle; before calibration
        // GetValues reports 10000 and -10000.
        Assert.True(level.uiTrackingHolder.activeSelf);
        Assert.Equal(1, level.transform.Find("Universe").GetComponent<SL_Universe>().Count());
        MoveDragonPush push = level.Dragon.GetComponent<MoveDragonPush>();
        Assert.Equal(new Vector2(10000, -10000), push.GetValues());
        PageThroughHelp(level.interactiveHelpCards);
        Assert.True(level.isRunning);
        Engine.MouseTo(PixelFor(-100), 900);
        Engine.Run(1.1f);
        // The cloud follows the mouse to x -100 on this level's plane at z 200 and picks up one
        // negative in 1.1 s.
        AssertNear(new Vector3(-100, 70, 200), level.cloud.position);
        Assert.Equal(-1, level.cloudChargePoint.charge);

        KinectManager kinect = KinectManager.Instance;
        kinect.sensorOpen = true;
        kinect.SetJointPosition(1, KinectInterop.JointType.HandRight, new Vector3(0, 0, 1.5f));
        Engine.Frame();
        kinect.SetJointPosition(1, KinectInterop.JointType.HandRight, new Vector3(0, 0, 2.5f));
        Engine.Run(0.1f);
        // Moving the right hand from depth 1.5 to 2.5 stores those two depths in vPush and sets
        // bPush.
        Assert.Equal(new Vector2(1.5f, 2.5f), LightningLevel.vPush);
        Assert.True(LightningLevel.bPush);

        // Raising the left hand to 0.96 of the screen height ends calibration: mouse mode goes
        // off, the left hand becomes the static main hand and the game moves to section 1.
        InteractionManager.Instance.leftHandScreenPos = new Vector3(0.5f, 0.96f, 0);
        Engine.Frame();
        WELVEVELInput input = WELVEVELInput.instance;
        Assert.False(input.mouseMode);
        Assert.True(input.bUseStaticHand);
        Assert.Equal(WELVEVELInput.KinectUser.Hand.Left, input.currentHand);
        Assert.Equal(1, Game.instance.currentSection);
    }

    [Fact]
    public void CalibrationResetLogsItAndRunsItsHelpOnce()
    {
        LoadGameA();
        StartGame();
        CalibrationLevelPush level = (CalibrationLevelPush)Game.instance.levels[0];
        Ctrl(KeyCode.R);
        PageThroughHelp(level.interactiveHelpCards);
        string[][] log = SavedLog();
        // Ctrl+R resets the calibration level, so LevelReset appears twice for it, while the help
        // ends only once.
        Assert.Equal(2, log.Count(f => f[3] == "LevelReset" && f[4] == "CalibrationLevel"));
        Assert.Single(log, f => f[3] == "LL_HelpEnd");
    }

    [Fact]
    public void CalibrationTreeHitStripsTheTreesNegatives()
    {
        LoadGameA();
        StartGame();
        CalibrationLevelPush level = (CalibrationLevelPush)Game.instance.levels[0];
        PageThroughHelp(level.interactiveHelpCards);
        SL_Ion tree = level.transform.Find("Background/ShockableObject").GetComponentInChildren<SL_Ion>();
        Engine.MouseTo(PixelFor(-60), 900);
        Engine.Frame();
        level.cloudChargePoint.numberOfNegatives = 20;
        Engine.Frame();
        // A strike with 20 negatives leaves the tree's ion at charge 3 and the cloud at 0, and
        // spawns a spark.
        Assert.Equal(3, tree.charge);
        Assert.Equal(0, level.cloudChargePoint.charge);
        Assert.NotNull(Obj("Spark(Clone)"));

        GameObject rock = new GameObject("Rock");
        rock.AddComponent<Renderer>();
        LL_ShockableObject shockable = rock.AddComponent<LL_ShockableObject>();
        shockable.level = level;
        level.cloudChargePoint.numberOfNegatives = 20;
        // A plain LL_ShockableObject also empties the cloud on OnSpark.
        shockable.OnSpark();
        Assert.Equal(0, level.cloudChargePoint.charge);
    }

    [Fact]
    public void EndScreensStoreTheNextLevelsSettingsAndReloadTheSection()
    {
        LoadGameA();
        LightningLevel level = Section<LightningLevel>(1);
        Game game = Game.instance;
        QuestionScreen screen = level.tEndScreen.GetComponent<QuestionScreen>();
        screen.gameObject.SetActive(true);
        // Opening the end screen turns mouse mode on and logs LL_QuestionStart.
        Assert.True(WELVEVELInput.instance.mouseMode);
        Assert.Contains("LL_QuestionStart", Events());
        screen.UpdateScore(7);
        Assert.Equal("7", screen.txtScore.text);
        // Continue hides the question screen and opens screens[1].
        Obj("UI/EndScreen").SendMessage("Continue");
        Assert.False(screen.gameObject.activeSelf);
        Assert.True(screen.screens[1].gameObject.activeSelf);

        FollowScreen follow = screen.followUpScreen.GetComponent<FollowScreen>();
        // The follow-up Continue turns mouse mode off, stores the next level's settings in
        // PlayerPrefs (movingSpeedMul 0.8, treeline3 off) and reloads the section, which comes
        // back as Level 2 with those settings.
        follow.Continue();
        Assert.False(follow.gameObject.activeSelf);
        Assert.False(WELVEVELInput.instance.mouseMode);
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("movingSpeedMul"));
        Assert.Equal(0, PlayerPrefs.GetInt("treeline3"));
        Engine.Run(0.6f);
        Assert.Equal("Mode A - Level 2", Obj("UI/txtCurrentLevel").GetComponent<Text>().text);
        Assert.Equal(0.8f, level.movingSpeedMul);

        follow.gameObject.SetActive(true);
        follow.Continue();
        // The second Continue moves to Level 3 with treeline3 on.
        Assert.Equal("Level 3", game.CURRENTLEVEL);
        Assert.Equal(1, PlayerPrefs.GetInt("treeline3"));
        Engine.Run(0.6f);
        follow.gameObject.SetActive(true);
        follow.Continue();
        Engine.Frame();
        // The third Continue ends the run, destroying the Game after four LoadSection lines in
        // all.
        Assert.False(game);
        Assert.Equal(4, CsvLines().Count(f => f[3] == "LoadSection"));
    }

    [Fact]
    public void TreesGrowOnlyOnEnabledLinesAndTheTimerReadsMinutesSecondsHundredths()
    {
        PlayerPrefs.SetInt("treeline1", 1);
        LoadGameA();
        LightningLevel level = Section<LightningLevel>(1);
        LL_ShockableObjectHolder[] holders = level.background.GetComponentsInChildren<LL_ShockableObjectHolder>(true);
        // Only tree lines switched on in PlayerPrefs grow: treeline1 gives holder 1 level 1, while
        // holder 0 gets -1 and no children.
        Assert.Equal(-1, holders[0].iCurrentLevel);
        Assert.Equal(0, holders[0].transform.childCount);
        Assert.Equal(1, holders[1].iCurrentLevel);
        level.ResetTrees(holders[1].transform.parent);
        // ResetTrees scales holder 1 to 0.8 and gives it exactly one tree.
        Assert.Equal(0.8f, holders[1].transform.localScale.x, 4);
        Assert.Equal(1, holders[1].transform.childCount);

        level.secondsRemaining = 65.5f;
        level.UpdateTimer();
        // 65.5 s shows as 01:05:50: one minute, five seconds and 50 hundredths.
        Assert.Equal("01:05:50", level.countDown.text);
        level.secondsRemaining = 0f;
        level.UpdateTimer();
        Assert.Equal("00:00:00", level.countDown.text);
    }
}
