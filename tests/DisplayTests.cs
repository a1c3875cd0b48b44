using StandIn;
using UnityEngine;
using Xunit;

public class DisplayTests : EngineTest
{
    /// <summary>
    /// The Renderer is added before T, so T's object already has a renderer and the tests can read
    /// its material afterwards.
    /// </summary>
    static T Make<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Renderer>();
        return go.AddComponent<T>();
    }

    static float Cutoff(GameObject go) => go.GetComponent<Renderer>().material.GetFloat("_Cutoff");

    [Fact]
    public void EquationBalancerSizesFollowTheirValues()
    {
        EquationBalancer balancer = new GameObject("Equation").AddComponent<EquationBalancer>();
        balancer.eObject = new GameObject("E");
        balancer.qObject = new GameObject("Q");
        balancer.q2Object = new GameObject("Q2");
        balancer.rObject = new GameObject("R");
        balancer.eMod = balancer.qMod = balancer.q2Mod = balancer.rMod = 1;
        balancer.E = -1;
        Assert.Equal(1f, balancer.E);
        Assert.Equal(0.25f * 0.3f, balancer.eObject.transform.localScale.x, 3);
        balancer.Q = 1.26f;
        Assert.Equal(0.276f, balancer.qObject.transform.localScale.x, 3);
        balancer.Q2 = 100;
        Assert.Equal(3f, balancer.q2Object.transform.localScale.x);
        balancer.R = 1;
        Assert.Equal(0.2f, balancer.rObject.transform.localScale.x);
        balancer.E = 0;
        Assert.Equal(0.04f, balancer.E);
    }

    [Fact]
    public void SmallMeterShowsDigitsSignAndExponent()
    {
        SmallMeter meter = new GameObject("Meter").AddComponent<SmallMeter>();
        meter.numbers = new TextMesh[7];
        for (int i = 0; i < 7; i++) meter.numbers[i] = Make<TextMesh>("Digit" + i);
        Engine.Frame();
        // The seven texts are joined in order. After the first frame, the default value shows as
        // 01.000 with a plus sign in the last place.
        Assert.Equal("01.000+", string.Concat(System.Array.ConvertAll(meter.numbers, n => n.text)));

        meter.meterValue = -12345f;
        // -12345 is expected as mantissa 12.3, exponent 3 and a minus sign in slot 5, shown in
        // red, with the exponent text in slot 4 at eFontSize. No frame runs between setting the
        // value and checking it.
        Assert.Equal("12.3E3-", string.Concat(System.Array.ConvertAll(meter.numbers, n => n.text)));
        Assert.Equal(Color.red, meter.numbers[5].GetComponent<Renderer>().material.color);
        Assert.Equal(meter.eFontSize, meter.numbers[4].fontSize);

        meter.meterValue = 0f;
        // Zero gives only six characters, so the sign slot is left empty, and slot 4 turns yellow.
        Assert.Equal("00.000", string.Concat(System.Array.ConvertAll(meter.numbers, n => n.text)));
        Assert.Equal(Color.yellow, meter.numbers[4].GetComponent<Renderer>().material.color);
        meter.meterValue = 250f;
        Assert.Equal("25.0E1+", string.Concat(System.Array.ConvertAll(meter.numbers, n => n.text)));
        meter.meterValue = 2.5f;
        Assert.Equal("02.500+", string.Concat(System.Array.ConvertAll(meter.numbers, n => n.text)));
    }

    [Fact]
    public void ForceBarGraphShowsWholeChargesAsDotsAndTheRestAsCutoff()
    {
        SL_ForceBarGraph graph = new GameObject("Graph").AddComponent<SL_ForceBarGraph>();
        graph.barGraph = Make<Renderer>("Bar").gameObject;
        graph.rearBarGraph = Make<Renderer>("Rear").gameObject;
        graph.barTextures = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        graph.electronDots = new[] { new GameObject("1").transform, new GameObject("2").transform, new GameObject("3").transform };
        Engine.Frame();
        Assert.Equal(1f, Cutoff(graph.barGraph));
        Assert.False(graph.rearBarGraph.activeSelf);

        // 2.25 is two whole charges, shown by the first two dots, plus a remainder of 0.25, which
        // the test expects as a cutoff of 1 - 0.25 = 0.75. The front bar uses texture 2 and the
        // rear bar texture 1.
        graph.SetGraph(2.25f);
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(graph.electronDots, d => d.gameObject.activeSelf));
        Assert.Same(graph.barTextures[2], graph.barGraph.GetComponent<Renderer>().material.mainTexture);
        Assert.Same(graph.barTextures[1], graph.rearBarGraph.GetComponent<Renderer>().material.mainTexture);
        Assert.Equal(0.75f, Cutoff(graph.barGraph));

        // At 4.999 the front texture stays at the last of the three, and the asserted cutoff is
        // 0.01 rather than 1 - 0.999.
        graph.SetGraph(4.999f);
        Assert.Same(graph.barTextures[2], graph.barGraph.GetComponent<Renderer>().material.mainTexture);
        Assert.Equal(0.01f, Cutoff(graph.barGraph));
    }

    [Fact]
    public void FadersAndTextureEffectsMoveWithTime()
    {
        Game game = new GameObject("Game").AddComponent<Game>();
        game.enabled = false;
        // Camera.main only finds an enabled camera on an active object tagged MainCamera, so one
        // is supplied here.
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Fader fader = Make<Fader>("Fader");
        fader.startFull = true;
        Engine.Frame();
        Assert.Equal(0f, fader.cutoff);
        fader.StartCoroutine(fader.FadeIn());
        // The cutoff is already 0.01 right after StartCoroutine, before any frame runs. It then
        // reaches 0.51 after one second and 1 after two.
        Assert.Equal(0.01f, fader.cutoff, 4);
        Engine.Run(1f);
        Assert.Equal(0.51f, fader.cutoff, 3);
        Engine.Run(1f);
        Assert.Equal(1f, fader.cutoff);
        fader.StartCoroutine(fader.FadeOut());
        Engine.Run(2f);
        Assert.Equal(0f, fader.cutoff);

        // AnimateTiledTexture is looked up by name in the assembly that holds Game.
        Component tiles = Make<Renderer>("Tiles").gameObject.AddComponent(typeof(Game).Assembly.GetType("AnimateTiledTexture"));
        ScrollScript scroll = Make<ScrollScript>("Scroll");
        Spin spin = new GameObject("Spin").AddComponent<Spin>();
        ParticleSystem burst = Make<ParticleSystem>("Burst");
        burst.duration = 1f;
        burst.gameObject.AddComponent<ParticleSystemSelfDestruct>();
        Engine.Frame();
        Material tileMaterial = tiles.GetComponent<Renderer>().material;
        Assert.Equal(new Vector2(0.5f, 0f).ToString(), tileMaterial.mainTextureOffset.ToString());
        Engine.Run(0.2f);
        Assert.Equal(new Vector2(0.5f, 0.5f).ToString(), tileMaterial.mainTextureOffset.ToString());
        Material scrolled = scroll.GetComponent<Renderer>().material;
        // One frame plus 0.2 seconds of 0.02-second frames is 11 frames. At 0.005 per frame that
        // gives an offset of -0.055. The spin check uses the same 0.22 seconds at one full turn
        // per second.
        Assert.Equal(-11 * 0.005f, scrolled.mainTextureOffset.x, 3);
        Assert.Equal(Quaternion.Euler(new Vector3(0, 360 * 0.22f, 0)).ToString(), spin.transform.rotation.ToString());
        Assert.True(burst);
        Engine.Run(0.8f);
        // Burst has a duration of 1, so it is still alive after 0.22 seconds and destroyed after
        // 1.02 seconds.
        Assert.False(burst);
        scrolled.mainTextureOffset = new Vector2(-0.998f, 0);
        Engine.Frame();
        // -0.998 - 0.005 = -1.003, which is expected to wrap to -0.003.
        Assert.Equal(-0.003f, scrolled.mainTextureOffset.x, 3);
    }

    [Fact]
    public void CloudShapesIncludeTheirSurfaceAndRemapIsLinear()
    {
        ParticleCloud cloud = new GameObject("Cloud").AddComponent<ParticleCloud>();
        cloud.transform.position = new Vector3(1, 1, 1);
        cloud.width = 2;
        // With the default shape, width acts as a radius and the boundary counts as inside:
        // (3,1,1) is exactly 2 from the centre.
        Assert.True(cloud.IsInCloud(new Vector3(3, 1, 1)));
        Assert.False(cloud.IsInCloud(new Vector3(3.01f, 1, 1)));
        cloud.type = CloudType.Rectangle;
        cloud.height = 4;
        cloud.depth = 2;
        // The rectangle spans its full width, height and depth around the position: x 0..2, y
        // -1..3, z 0..2, with the faces included.
        Assert.True(cloud.IsInCloud(new Vector3(2, 3, 0)));
        Assert.False(cloud.IsInCloud(new Vector3(2, 3.01f, 0)));
        Assert.False(cloud.IsInCloud(new Vector3(2, 3, -0.01f)));
        Assert.Equal(50f, 5f.Remap(0, 10, 0, 100));
        // 1 lies below the range 2..4, and it maps linearly past its start to -10.
        Assert.Equal(-10f, 1f.Remap(2, 4, 0, 20));
    }
}
