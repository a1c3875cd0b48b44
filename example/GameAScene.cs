// The GameA scene, built as a scene load would build it: every object is created under an
// inactive root, its components are added and wired, then the roots are activated. Art is a
// blank placeholder: 1x1 textures, empty sound clips, and animation clips with a length.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Build assembles the whole scene. Shared UI, input and prefab objects come first. Then one
/// builder per level hangs its level under the Game root. The small helpers below make the repeated
/// pieces: clouds, trees, zones, bar graphs, help cards and placeholder assets. Every object goes
/// through Obj, so its placement and active state follow Obj's rules.
/// </summary>
public static class GameAScene
{
    /// <summary>Every level's help cards, for the example's screen output.</summary>
    public static readonly List<GameObject> HelpCards = new List<GameObject>();

    /// <summary>
    /// Calibration and lightning share x and y and lie 100 units apart in z, while the spark level
    /// stands apart at x = 500. Each level builder places its objects as offsets from its own
    /// point.
    /// </summary>
    static readonly Vector3 CalibrationAt = new Vector3(-90, 30, 200);
    static readonly Vector3 LightningAt = new Vector3(-90, 30, 100);
    static readonly Vector3 SparkAt = new Vector3(500, 0, 100);

    public static void Build(ResearchCondition condition)
    {
        // HelpCards is static and every build appends to it through Cards. Without this clear, a
        // second scene load would keep the cards of the destroyed build next to the 11 new ones (3
        // + 3 + 5).
        HelpCards.Clear();

        // The camera lands at (-90, 30, 0), which is 100 units in front of the lightning level.
        // That is the same (0, 0, -100) offset that game.cameraOffset holds.
        GameObject cameraRoot = Obj("Main Camera", null, LightningAt + new Vector3(0, 0, -100));
        cameraRoot.tag = "MainCamera";
        cameraRoot.AddComponent<Camera>();
        cameraRoot.AddComponent<AudioSource>();
        cameraRoot.AddComponent<VignetteAndChromaticAberration>().enabled = false;

        GameObject ui = Obj("UI");
        Obj("txtCurrentLevel", ui).AddComponent<Text>();
        // TrackingUI, LightningUI and PauseBackground are created inactive under the UI root, so
        // switching the roots on at the end leaves them hidden.
        GameObject trackingUI = Obj("TrackingUI", ui, null, false);
        GameObject lightningUI = Obj("LightningUI", ui, null, false);
        GameObject pauseButton = Obj("PauseButton", lightningUI);
        Obj("Label", pauseButton).AddComponent<Text>().text = "P A U S E";
        GameObject pauseBackground = Obj("PauseBackground", lightningUI, null, false);

        GameObject dataRoot = Obj("WELVEVELData");
        dataRoot.AddComponent<WELVEVELData>();

        GameObject kinectRoot = Obj("Kinect");
        DeviceOrEmulator device = kinectRoot.AddComponent<DeviceOrEmulator>();
        SkeletonWrapper skeletons = kinectRoot.AddComponent<SkeletonWrapper>();
        KinectManager kinectManager = kinectRoot.AddComponent<KinectManager>();
        kinectRoot.AddComponent<InteractionManager>();

        GameObject inputRoot = Obj("WELVEVELInput");
        WELVEVELInput input = inputRoot.AddComponent<WELVEVELInput>();
        input.devOrEmu = device;
        input.sw = skeletons;
        input.kinect2Sensor = kinectManager;
        input.mouseMode = true;
        input.cursorOptions.cursorScreenPlane = 100f;
        input.kinectIcon = Tex("KinectIcon");
        input.mouseIcon = Tex("MouseIcon");
        input.kinectCameraPlane = Obj("KinectCameraPlane", inputRoot);
        input.kinectCameraPlane.AddComponent<Renderer>();
        GameObject cursorObject = Obj("Cursor", inputRoot);
        cursorObject.AddComponent<Renderer>();
        WELVEVELCursor cursor = cursorObject.AddComponent<WELVEVELCursor>();
        cursor.openTexture = Tex("CursorOpen");
        cursor.closedTexture = Tex("CursorClosed");
        // input.cursors holds exactly one cursor. Its Renderer is added before the WELVEVELCursor
        // because the cursorState setter retextures that renderer's material.
        input.cursors = new[] { cursor };

        GameObject gameRoot = Obj("Game");
        Game game = gameRoot.AddComponent<Game>();
        game.options.condition = condition;
        game.cameraOffset = new Vector3(0, 0, -100);
        game.objectsToBeDeleted = Obj("ObjectsToBeDeleted", gameRoot).transform;
        // Reflection fills every public field of SoundList on game.sounds with a 0.5-second clip
        // named after the field. A sound field added to SoundList therefore gets a clip with no
        // change here.
        foreach (FieldInfo field in typeof(SoundList).GetFields())
            field.SetValue(game.sounds, new AudioClip { name = field.Name, length = 0.5f });
        game.DebugPanel = Obj("DebugPanel", ui).AddComponent<Text>();
        game.conditionTextDeleteMe = Obj("ConditionText", ui).AddComponent<TextMesh>();
        // Each result animation lives on its own inactive UI object. Anim registers the clip under
        // its name and makes it the component's default clip, for example "Take 001", 1.5 s long,
        // on TryAgain.
        game.victoryAnimation = Anim(Obj("Victory", ui, null, false), Clip("Victory", 1f));
        game.tryAgainAnimation = Anim(Obj("TryAgain", ui, null, false), Clip("Take 001", 1.5f));
        game.stageCompleteAnimation = Anim(Obj("StageComplete", ui, null, false), Clip("StageComplete", 1f));

        // Prefabs is not in the activation list at the end, so the templates under it (spark,
        // tree, dragon, bird) never run. Engine.Clone makes a copy as a new root with the
        // template's own active flag, so a copy of an active child template comes up active.
        GameObject prefabs = Obj("Prefabs");
        GameObject spark = SparkPrefab(prefabs);

        // The levels are stored in this order: calibration, lightning, spark. All three share the
        // one spark prefab.
        game.levels = new Level[]
        {
            Calibration(gameRoot, trackingUI, pauseButton, pauseBackground, spark),
            Lightning(gameRoot, ui, lightningUI, pauseButton, pauseBackground, prefabs, spark),
            Spark(gameRoot, spark)
        };

        // Switching the roots on last means Engine.ActiveChanged reaches the components only after
        // every field above is wired. Level objects created with active false, and the Prefabs
        // root, stay inactive after this loop.
        foreach (GameObject root in new[] { cameraRoot, ui, dataRoot, kinectRoot, inputRoot, gameRoot })
            root.SetActive(true);
    }

    static CalibrationLevelPush Calibration(GameObject gameRoot, GameObject trackingUI, GameObject pauseButton, GameObject pauseBackground, GameObject spark)
    {
        CalibrationLevelPush level = CloudLevel<CalibrationLevelPush>("CalibrationLevel", gameRoot, CalibrationAt, pauseButton, pauseBackground);
        GameObject go = level.gameObject;
        level.uiTrackingHolder = trackingUI;

        // The calibration tree stands at (-60, 40, 200) with a charge of 3, inside a Background
        // child of the level.
        GameObject tree = Obj("ShockableObject", Obj("Background", go), CalibrationAt + new Vector3(30, 10, 0));
        Tree(tree, 3);
        SL_Universe universe = Obj("Universe", go).AddComponent<SL_Universe>();
        // The spark maker sits on the level object and is wired to the cloud's charge point made
        // by CloudLevel. localKMod is 298.5 here, 498.5 in the lightning level and 98.5 on the
        // spark level's SL_DistanceSpark.
        SparkMaker(go, universe, level.cloudChargePoint, spark, 298.5f);

        // The push dragon starts at (-70, 25, 200). Its hand and push transforms are looked up by
        // child name in the Congruency group, so the names "Hand" and "Push" used in Congruency
        // must match these Find calls.
        GameObject dragon = Obj("PushDragon", go, CalibrationAt + new Vector3(20, -5, 0));
        MoveDragonPush push = dragon.AddComponent<MoveDragonPush>();
        Transform congruency = Congruency(go, CalibrationAt);
        push.tHand = congruency.Find("Hand");
        push.tCongruency = congruency.Find("Push");
        push.congruentLayer = 256;
        level.Dragon = dragon.transform;
        return level;
    }

    static LightningLevel Lightning(GameObject gameRoot, GameObject ui, GameObject lightningUI, GameObject pauseButton, GameObject pauseBackground, GameObject prefabs, GameObject spark)
    {
        // This level is built on the same cloud-level base as calibration and is handed the same
        // pause button and pause background objects.
        LightningLevel level = CloudLevel<LightningLevel>("LightningScene", gameRoot, LightningAt, pauseButton, pauseBackground);
        GameObject go = level.gameObject;
        level.uiGameHolder = lightningUI;
        // The start position works out to (-70, 25, 100), the lightning level's counterpart of the
        // push dragon's spot.
        level.dragonStartPosition = LightningAt + new Vector3(20, -5, 0);
        level.countDown = Obj("Timer", lightningUI).AddComponent<TextMesh>();
        level.score = Obj("Score", lightningUI).AddComponent<UpdateScore>();
        // UpdateScore.ShowScore looks up a Text on its own object, so the Text has to sit on this
        // same Score object.
        level.score.gameObject.AddComponent<Text>();
        level.bargraph = BarGraph(lightningUI);

        level.universe = Obj("Universe", go).AddComponent<SL_Universe>();
        SparkMaker(go, level.universe, level.cloudChargePoint, spark, 498.5f);
        Congruency(go, LightningAt);

        // The countdown and both end screens are inactive UI children. Each screen set holds three
        // screens, and QuestionScreen keeps the follow-up screen's transform.
        GameObject countDown = Obj("CountDown", ui, null, false);
        Obj("Numbers", countDown).AddComponent<Animator>();
        level.tCountDown = countDown.transform;

        GameObject endScreen = Obj("EndScreen", ui, null, false);
        QuestionScreen questions = endScreen.AddComponent<QuestionScreen>();
        questions.screens = Screens(endScreen);
        questions.txtScore = Obj("Score", endScreen).AddComponent<Text>();
        GameObject followUp = Obj("FollowUp", ui, null, false);
        followUp.AddComponent<FollowScreen>().screens = Screens(followUp);
        questions.followUpScreen = followUp.transform;
        level.tEndScreen = endScreen.transform;

        GameObject background = Obj("Background", go);
        LL_MovingObject moving = background.AddComponent<LL_MovingObject>();
        moving.scrollRate = 10f;
        // There are three sections 200 apart, at x = -300, -100 and 100 (y 25, z 100). Sections 0
        // and 1 each get two holders: one at the section's position and one 60 units further along
        // x (for Section1, x = -100 and -40). The continue leaves the last section without
        // holders.
        moving.sections = new LL_MovingObject.Section[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject section = Obj("Section" + i, background, new Vector3(-300 + 200 * i, 25, 100));
            moving.sections[i] = new LL_MovingObject.Section { section = section.transform };
            if (i == 2) continue;
            Obj("Holder1", section, section.transform.position).AddComponent<LL_ShockableObjectHolder>().arrScales = new[] { 1f, -1f, -1f, -1f };
            Obj("Holder2", section, section.transform.position + new Vector3(60, 0, 0)).AddComponent<LL_ShockableObjectHolder>().arrScales = new[] { -1f, 0.8f, 0.6f, 0.5f };
        }
        level.background = background;

        GameObject tree = Obj("Tree", prefabs);
        Tree(tree, 3);
        // A single tree template (charge 3) is the level's only shockable prefab. The before and
        // shocked texture arrays hold two entries each and pair up by index.
        level.prefShockableObjects = new[] { tree.transform };
        level.arrTexBefore = new[] { Tex("TreeA"), Tex("TreeB") };
        level.arrTexShocked = new[] { Tex("TreeAShocked"), Tex("TreeBShocked") };
        level.dragonPrefab = DragonPrefab(prefabs);

        BirdSpawner birds = go.AddComponent<BirdSpawner>();
        GameObject bird = Obj("Bird", prefabs);
        bird.AddComponent<BirdScript>();
        // This Ion child is the SL_Ion that BirdScript.Start finds with GetComponentInChildren and
        // joins to its level's universe.
        Obj("Ion", bird).AddComponent<SL_Ion>().numberOfPositives = 1;
        birds.BirdPrefab = bird.transform;
        return level;
    }

    static SparkLevel Spark(GameObject gameRoot, GameObject spark)
    {
        // Unlike the cloud levels, this level is built directly: it starts inactive at (500, 0,
        // 100), has five help cards, and gets no cloud or pause controls.
        GameObject go = Obj("SparkLevel", gameRoot, SparkAt, false);
        SparkLevel level = go.AddComponent<SparkLevel>();
        level.conditions = new[] { ResearchCondition.All };
        level.interactiveHelpCards = Cards(go, 5);
        level.specialCursor = Obj("SpecialCursor", go);
        level.questionNumber = Obj("QuestionNumber", go).AddComponent<TextMesh>();
        level.scuffNotifier = Obj("ScuffNotifier", go);
        level.scuffNotifier.AddComponent<Renderer>();
        level.scuffNotifier_on = Tex("ScuffOn");
        level.scuffNotifier_off = Tex("ScuffOff");
        level.FGraph = BarGraph(go);

        GameObject meter = Obj("Meter", go);
        level.meter = meter.AddComponent<SmallMeter>();
        // There are seven digits, each a TextMesh with a Renderer beside it, stored in order in
        // meter.numbers.
        level.meter.numbers = new TextMesh[7];
        for (int i = 0; i < 7; i++)
        {
            GameObject digit = Obj("Digit" + i, meter);
            digit.AddComponent<Renderer>();
            level.meter.numbers[i] = digit.AddComponent<TextMesh>();
        }

        GameObject equation = Obj("Equation", go);
        EquationBalancer balancer = equation.AddComponent<EquationBalancer>();
        balancer.eObject = Obj("E", equation);
        balancer.qObject = Obj("Q", equation);
        balancer.q2Object = Obj("Q2", equation);
        balancer.rObject = Obj("R", equation);
        // The chained assignment sets all four multipliers to 1.
        balancer.eMod = balancer.qMod = balancer.q2Mod = balancer.rMod = 1f;
        level.forceEquation = balancer;

        GameObject universe = Obj("Universe", go);
        universe.AddComponent<SL_Universe>();
        SL_DistanceSpark distanceSpark = universe.AddComponent<SL_DistanceSpark>();
        // GetComponent returns the SL_Universe added two lines up, so the distance spark works
        // with the universe on its own object.
        distanceSpark.universe = universe.GetComponent<SL_Universe>();
        distanceSpark.sparkPrefab = spark;
        distanceSpark.EquationDisplay = balancer;
        distanceSpark.FMeter = level.meter;
        distanceSpark.localKMod = 98.5f;

        // The hand starts at (450, 0, 100) and the orb at (580, 0, 100), 130 units apart. Each is
        // an SL_Ion whose count and sign texts are its own children.
        GameObject hand = Obj("Hand", universe, SparkAt + new Vector3(-50, 0, 0));
        ChargeTexts(hand.AddComponent<SL_Ion>(), hand);
        hand.AddComponent<CharacterController>();
        hand.AddComponent<SL_DragIon>();
        GameObject orb = Obj("Orb", universe, SparkAt + new Vector3(80, 0, 0));
        ChargeTexts(orb.AddComponent<SL_Ion>(), orb);
        level.hand = hand.transform;
        level.orb = orb.transform;

        // The first question keeps Question's defaults, and the second starts the hand with one
        // positive.
        level.questions = new[] { new SparkLevel.Question(), new SparkLevel.Question { handStartPositives = 1 } };
        // Each of the two worked examples first moves to (470, 0, 100) in 1 s, with
        // scuffAtLocationAmount i + 1 (1, then 2). It then moves to (576, 0, 100) in 2 s, four
        // units short of the orb.
        level.workedExamples = new SparkLevel.WorkedExampleData[2];
        for (int i = 0; i < 2; i++)
            level.workedExamples[i] = new SparkLevel.WorkedExampleData
            {
                movements = new[]
                {
                    new SparkLevel.WorkedExampleMovement { target = SparkAt + new Vector3(-30, 0, 0), time = 1f, scuffAtLocationAmount = i + 1 },
                    new SparkLevel.WorkedExampleMovement { target = SparkAt + new Vector3(76, 0, 0), time = 2f }
                }
            };
        return level;
    }

    static GameObject DragonPrefab(GameObject prefabs)
    {
        GameObject go = Obj("Dragon", prefabs);
        LL_ControllableDragon dragon = go.AddComponent<LL_ControllableDragon>();
        dragon.isMovementControlled = true;
        // The control positions run at x = -70 from y = 5 to y = 45. The top wind height of 45
        // equals that upper bound, and the treeline height of 15 lies between the two.
        dragon.minMaxControlPositions = new[] { new Vector2(-70, 5), new Vector2(-70, 45) };
        dragon.fYTreelineHeight = 15f;
        dragon.fYTopWindHeight = 45f;
        dragon.fXWindMaxOffset = 10f;
        dragon.fXWindMaxIncrement = 5f;
        dragon.possibleLocations = new[] { new Vector2(0, 0), new Vector2(0, 8), new Vector2(0, -8) };

        GameObject graphics = Obj("Graphics", go);
        dragon.explodeAnimations = new[] { Clip("ExplodeWing", 1f), Clip("ExplodeTail", 1f) };
        // Fly becomes the default clip, and the two explode clips are then added under their own
        // names. All three end up registered on the Graphics object's Animation.
        Animation animation = Anim(graphics, Clip("Fly", 1f));
        foreach (AnimationClip clip in dragon.explodeAnimations) animation.AddClip(clip, clip.name);
        dragon.graphics = graphics;
        GameObject wing = Obj("Wing", graphics), tail = Obj("Tail", graphics);
        wing.AddComponent<LL_DragonPartRemover>();
        tail.AddComponent<LL_DragonPartRemover>();
        dragon.partsCollection = new[] { new LL_Dragon.PartsCollection { parts = new[] { wing.transform, tail.transform } } };

        GameObject target = Obj("Target", go);
        target.AddComponent<LL_DragonTarget>().dragon = dragon;
        dragon.sparkTarget = Obj("Ion", target).AddComponent<SL_Ion>();
        // startingCharge is read as the component holds it right after AddComponent, since nothing
        // here sets it. Changing startingCharge after this line would not change this ion's count.
        dragon.sparkTarget.numberOfPositives = dragon.startingCharge;
        dragon.dragonGlow = Obj("Glow", go).AddComponent<ParticleSystem>();
        return go;
    }

    static GameObject SparkPrefab(GameObject prefabs)
    {
        GameObject go = Obj("Spark", prefabs);
        go.AddComponent<ParticleEmitter>();
        SL_Spark spark = go.AddComponent<SL_Spark>();
        spark.zigs = 20;
        spark.boltLifespan = 0.5f;
        // The flash time and the flash delay share the same bounds, 0.04 to 0.1. The burst clip
        // made below is 0.5 s long, equal to boltLifespan.
        spark.minFlashTime = spark.minFlashDelay = 0.04f;
        spark.maxFlashTime = spark.maxFlashDelay = 0.1f;
        spark.sparkExplosionSize = 2f;
        spark.startLight = Obj("StartLight", go).AddComponent<Light>();
        spark.endLight = Obj("EndLight", go).AddComponent<Light>();
        spark.flashLight = Obj("FlashLight", go).AddComponent<Light>();
        GameObject ball = Obj("LightningBall", go);
        spark.lightningBall = ball.AddComponent<LightningBall>();
        Anim(Obj("Burst", ball), Clip("LightningBurst", 0.5f));
        return go;
    }

    /// <summary>A level of cloud and charge: its conditions, pause controls, three help cards and a cloud.</summary>
    static T CloudLevel<T>(string name, GameObject gameRoot, Vector3 at, GameObject pauseButton, GameObject pauseBackground) where T : DragonLevel
    {
        GameObject go = Obj(name, gameRoot, at, false);
        T level = go.AddComponent<T>();
        // ResearchCondition.All matches any condition, so every cloud level fits whichever
        // condition the session runs under.
        level.conditions = new[] { ResearchCondition.All };
        level._PauseButton = pauseButton;
        level._PauseBackground = pauseBackground;
        level.interactiveHelpCards = Cards(go, 3);
        level.ChargeSeparationChargesPerSecond = 1f;
        // The cloud sits 40 units above the level point: (-90, 70, 200) for calibration and (-90,
        // 70, 100) for lightning.
        Cloud(level, go, at + new Vector3(0, 40, 0));
        return level;
    }

    /// <summary>A cloud with its charge point and the charge counter the level's animations drive.</summary>
    static void Cloud(DragonLevel level, GameObject parent, Vector3 at)
    {
        GameObject cloud = Obj("Cloud", parent, at);
        level.cloud = cloud.transform;
        level.cloudAnimation = cloud.AddComponent<Animator>();
        level.cloudChargePoint = Obj("ChargePoint", cloud).AddComponent<SL_Ion>();
        GameObject charge = Obj("Charge", cloud);
        charge.AddComponent<Animator>();
        // The count and sign texts go under Charge rather than ChargePoint. All three texts
        // therefore sit under the Charge object and its Animator, while the ion itself stays on
        // ChargePoint.
        ChargeTexts(level.cloudChargePoint, charge);
        Obj("Charge_float", charge).AddComponent<TextMesh>();
    }

    static void ChargeTexts(SL_Ion ion, GameObject parent)
    {
        ion.countText = Obj("Count", parent).AddComponent<TextMesh>();
        ion.countTextSign = Obj("Sign", parent).AddComponent<TextMesh>();
    }

    static void Tree(GameObject tree, int charge)
    {
        // The shockable's tObject is the Trunk, which carries the Renderer and a Leaves child. The
        // charge goes on a separate Ion child of the tree.
        LL_DynamicShockableObject shockable = tree.AddComponent<LL_DynamicShockableObject>();
        GameObject trunk = Obj("Trunk", tree);
        trunk.AddComponent<Renderer>();
        Obj("Leaves", trunk);
        shockable.tObject = trunk.transform;
        Obj("Ion", tree).AddComponent<SL_Ion>().numberOfPositives = charge;
    }

    static void SparkMaker(GameObject go, SL_Universe universe, SL_Ion cloud, GameObject spark, float localKMod)
    {
        LL_SparkMaker maker = go.AddComponent<LL_SparkMaker>();
        maker.universe = universe;
        maker.cloud = cloud;
        maker.sparkPrefab = spark;
        maker.localKMod = localKMod;
    }

    /// <summary>The hand marker and the zones the dragon scripts cast rays at from z = 0, on layer 8
    /// (their congruentLayer mask 256).</summary>
    static Transform Congruency(GameObject parent, Vector3 at)
    {
        GameObject congruency = Obj("Congruency", parent);
        Obj("Hand", congruency).AddComponent<Renderer>();
        // The Move zone is centred 5 right and 5 down from the level point and is 10 by 50. The
        // Push zone sits on the point and is 10 by 10. Both are 1 deep. In the lightning level,
        // for example, Move lands at (-85, 25, 100).
        Zone(congruency, "Move", at + new Vector3(5, -5, 0), new Vector3(10, 50, 1));
        Zone(congruency, "Push", at, new Vector3(10, 10, 1));
        return congruency.transform;
    }

    static void Zone(GameObject parent, string name, Vector3 at, Vector3 size)
    {
        GameObject zone = Obj(name, parent, at);
        zone.transform.localScale = size;
        zone.AddComponent<Renderer>();
        zone.AddComponent<Collider>();
        // Layer 8 is the layer that mask 256 selects, since 256 = 1 << 8.
        zone.layer = 8;
    }

    static SL_ForceBarGraph BarGraph(GameObject parent)
    {
        GameObject go = Obj("BarGraph", parent);
        SL_ForceBarGraph graph = go.AddComponent<SL_ForceBarGraph>();
        graph.barGraph = Obj("Bar", go);
        graph.barGraph.AddComponent<Renderer>();
        graph.rearBarGraph = Obj("RearBar", go);
        graph.rearBarGraph.AddComponent<Renderer>();
        // The Bar and RearBar children each carry a Renderer. The graph also gets three bar
        // textures and three dot transforms.
        graph.barTextures = new[] { Tex("Bar0"), Tex("Bar1"), Tex("Bar2") };
        graph.electronDots = new[] { Obj("Dot1", go).transform, Obj("Dot2", go).transform, Obj("Dot3", go).transform };
        return graph;
    }

    static GameObject Cards(GameObject parent, int count)
    {
        GameObject holder = Obj("HelpCards", parent, null, false);
        // The holder and every card start inactive, and card names count from Card1. Program
        // reports a card once it is active in the hierarchy, naming the holder's parent, which is
        // the level object.
        for (int i = 1; i <= count; i++) HelpCards.Add(Obj("Card" + i, holder, null, false));
        return holder;
    }

    static Transform[] Screens(GameObject parent)
    {
        Transform[] screens = new Transform[3];
        // Screens are named Screen1 to Screen3. Only Screen1 is created active (i == 0).
        for (int i = 0; i < 3; i++) screens[i] = Obj("Screen" + (i + 1), parent, null, i == 0).transform;
        return screens;
    }

    static Animation Anim(GameObject go, AnimationClip clip)
    {
        Animation animation = go.AddComponent<Animation>();
        animation.AddClip(clip, clip.name);
        animation.clip = clip;
        return animation;
    }

    /// <summary>
    /// These are placeholder assets: a clip carries only a name and a length, and a texture is 1 by
    /// 1 with a name.
    /// </summary>
    static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };
    static Texture2D Tex(string name) => new Texture2D(1, 1) { name = name };

    /// <summary>Roots start inactive; children are placed under them at a world position.</summary>
    static GameObject Obj(string name, GameObject parent = null, Vector3? at = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // A root is made inactive straight away, before any component is added to it or to its
        // children.
        if (parent == null) go.SetActive(false);
        else go.transform.parent = parent.transform;
        // A child is moved to its parent's origin, so without at it sits exactly where its parent
        // is (Leaves lands on its Trunk).
        if (parent != null) go.transform.localPosition = Vector3.zero;
        // at is a world position applied after parenting, so it wins whatever the parent's
        // position: Section0 ends at (-300, 25, 100).
        if (at.HasValue) go.transform.position = at.Value;
        // For a child this clears only its own flag. A root asked to be inactive already is.
        if (!active) go.SetActive(false);
        return go;
    }
}
