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
        Vector3 camera = Camera.main.transform.position;
        return Camera.main.WorldToScreenPoint(new Vector3(worldX, camera.y, camera.z + 100)).x;
    }

    /// <summary>Loads the lightning level with mouse input and waits out its help and countdown.</summary>
    static LightningLevel RunningLevel()
    {
        LightningLevel level = Section<LightningLevel>(1);
        Ctrl(KeyCode.M);
        PageThroughHelp(level.interactiveHelpCards);
        Engine.Run(4.1f);
        Assert.True(level.isRunning);
        return level;
    }

    [Fact]
    public void InteractiveLightningLevelChargesTheCloudAndStrikesTheDragon()
    {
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
        Assert.Equal(0, holder.iCurrentLevel);
        Assert.Contains(holder.GetComponentInChildren<LL_DynamicShockableObject>().beforeTexture, level.arrTexBefore);
        Assert.Equal(5f, level.background.GetComponent<LL_MovingObject>().scrollRate);
        Assert.Equal("0", level.score.GetComponent<Text>().text);
        Assert.Equal("02:00:00", level.countDown.text);
        Assert.True(level.interactiveHelpCards.activeSelf);

        Ctrl(KeyCode.M);
        PageThroughHelp(level.interactiveHelpCards);
        Assert.True(level.tCountDown.gameObject.activeSelf);
        Engine.Run(4.1f);
        Assert.False(level.tCountDown.gameObject.activeSelf);
        Engine.MouseTo(PixelFor(-20), 900);
        Engine.Run(2.5f);
        Assert.Equal(new Vector3(-35, 70, 100), level.cloud.position);
        Assert.Equal(-2, level.cloudChargePoint.charge);
        Assert.Matches(@"^\.\d\d$", level.cloud.Find("Charge/Charge_float").GetComponent<TextMesh>().text);
        Assert.True(level.cloudAnimation.GetBool("isCharging"));
        Assert.StartsWith("01:5", level.countDown.text);

        dragon.graphics.transform.GetChild(0).SendMessage("RemoveMe");
        Engine.MouseTo(PixelFor(-70), 900);
        for (int i = 0; i < 500 && level.score.iCurrentScore == 0; i++) Engine.Frame();
        Assert.Contains("LL_DragonShock", Events());
        Assert.Equal("1", level.score.GetComponent<Text>().text);
        Assert.Equal(0, dragon.sparkTarget.numberOfNegatives);
        Assert.True(dragon.graphics.transform.GetChild(0).gameObject.activeSelf);
        Animation graphics = dragon.graphics.GetComponent<Animation>();
        Assert.True(graphics["ExplodeWing"].time + graphics["ExplodeTail"].time > 0);
        VignetteAndChromaticAberration vignette = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        Assert.True(vignette.enabled);
        Engine.Run(1.3f);
        Assert.False(vignette.enabled);
    }

    [Fact]
    public void TreeHitShowsTheShockedTextureAndCostsAPoint()
    {
        PlayerPrefs.SetInt("treeline0", 1);
        LoadGameA();
        LightningLevel level = RunningLevel();
        LL_DynamicShockableObject tree = level.background.GetComponentsInChildren<LL_DynamicShockableObject>()[0];
        tree.transform.position = new Vector3(-100, 40, 100);
        level.dragon.sparkTarget.numberOfPositives = 0;
        level.cloudChargePoint.numberOfNegatives = 30;
        Engine.MouseTo(PixelFor(-100), 900);
        Engine.Run(0.1f);
        Assert.Same(tree.shockedTexture, tree.tObject.GetComponent<Renderer>().material.mainTexture);
        Assert.False(tree.tObject.GetChild(0).gameObject.activeSelf);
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
        level.maxSecondsRemaining = 2.5f;
        level.Reset();
        PageThroughHelp(level.interactiveHelpCards);
        Engine.Run(4.1f);
        Engine.Run(1.2f);
        Assert.Matches(@"^00:01:\d\d$", level.countDown.text);
        level.DragonHit();
        Engine.Run(1.4f);
        Assert.False(level.isRunning);
        string csv = System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "logs", "T1.csv"));
        Assert.Contains(",LL_TotalDragonHits,1,", csv);
        Assert.Contains(",LL_DragonHitRate,Infinity,", csv);
        Assert.True(Game.instance.stageCompleteAnimation.isPlaying);
        Engine.Run(4.1f);
        Assert.True(level.tEndScreen.gameObject.activeSelf);
        Assert.Equal("1", level.tEndScreen.GetComponent<QuestionScreen>().txtScore.text);
    }

    [Fact]
    public void ObservationalSimulationMovesTheCloudToTheDragonAndDropsItOnTime()
    {
        LoadGameA(ResearchCondition.Observational);
        LightningLevel level = Section<LightningLevel>(1);
        PageThroughHelp(level.interactiveHelpCards);
        Engine.Run(4.1f);
        Assert.Contains("LL_WorkedExampleStart", Events());
        Engine.Run(1.9f);
        Assert.InRange(level.cloud.position.y, 50f, 51.5f);
        Assert.InRange(level.cloud.position.x, level.dragon.transform.position.x - 1.5f, level.dragon.transform.position.x);
        Engine.Run(1.9f);
        Assert.InRange(level.cloud.position.y, level.dragon.transform.position.y, level.dragon.transform.position.y + 1.5f);
        level.secondsRemaining = 0.01f;
        Engine.Run(0.1f);
        Assert.Contains("LL_WorkedExampleEnd", Events());
    }
}
