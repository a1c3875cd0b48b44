/*
 * Builds charged particles, an atom, ions, a draggable ion and a spark by hand in the engine test
 * harness, then checks names, charges, masses, positions and component state. It moves time
 * forward with Engine.Frame and Engine.Run. BareGame supplies the disabled Game that these scripts
 * read through Game.instance, and most tests call it before building anything. Particle and Seven
 * build the objects that the particle and atom tests fill in. Within a test the steps run in
 * order, and later asserts depend on state left by earlier frames.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ParticleTests : EngineTest
{
    /// <summary>A Game for the scripts that read Game.instance, switched off so it loads no sections.</summary>
    static Game BareGame()
    {
        Game game = new GameObject("Game").AddComponent<Game>();
        game.enabled = false;
        // The spark test asserts that the lightning ball is reparented to this transform, so it
        // must exist before any spark starts.
        game.objectsToBeDeleted = new GameObject("ObjectsToBeDeleted").transform;
        return game;
    }

    /// <summary>
    /// Builds the particle while its object is inactive, so the renderer, collider, child TextMesh
    /// and charge fields are all set before the ChargedParticle's activation code runs on
    /// SetActive(true). The object is parented to the field so that it counts toward that field's
    /// UniversalField.
    /// </summary>
    static ChargedParticle Particle(GameObject field, Vector3 at, int positives, int negatives)
    {
        GameObject go = new GameObject("Particle");
        go.SetActive(false);
        go.transform.parent = field.transform;
        go.transform.position = at;
        go.AddComponent<Renderer>();
        go.AddComponent<Collider>();
        new GameObject("Text").AddComponent<TextMesh>().transform.parent = go.transform;
        ChargedParticle p = go.AddComponent<ChargedParticle>();
        p.positiveCharges = positives;
        p.negativeCharges = negatives;
        // The tests expect mass to follow charge: two positives weigh 3600, and a two-positive
        // particle that absorbed one negative weighs 3601.
        p.massBasedOnCharge = true;
        go.SetActive(true);
        return p;
    }

    /// <summary>
    /// Makes seven children of parent named name plus index 0 to 6, each with an Animation holding
    /// a one-second Orbit clip. The atom test uses these as its proton, electron and neutron pools.
    /// </summary>
    static GameObject[] Seven(GameObject parent, string name)
    {
        return Enumerable.Range(0, 7).Select(i =>
        {
            GameObject go = new GameObject(name + i);
            go.transform.parent = parent.transform;
            Animation orbit = go.AddComponent<Animation>();
            orbit.AddClip(new AnimationClip { name = "Orbit", length = 1 }, "Orbit");
            return go;
        }).ToArray();
    }

    [Fact]
    public void ChargedParticlesJoinTheirFieldAndMoveByCoulombForces()
    {
        BareGame();
        GameObject field = new GameObject("Field");
        UniversalField universe = field.AddComponent<UniversalField>();
        ChargedParticle a = Particle(field, new Vector3(0, 0, 0), 1, 0);
        ChargedParticle b = Particle(field, new Vector3(2, 0, 0), 1, 0);
        ChargedParticle still = Particle(field, new Vector3(0, 50, 0), 0, 1);
        ChargedParticle pinned = Particle(field, new Vector3(0, 50.5f, 0), 2, 0);
        // One frame registers all four particles with the field. The first then has its assigned
        // name, a single positive is blue, a lone negative shows "-" and two positives give mass
        // 3600.
        Engine.Frame();
        Assert.Equal(4, universe.Count());
        Assert.Equal("PParticle_1", a.name);
        Assert.Equal(Color.blue, a.GetComponent<Renderer>().material.color);
        Assert.Equal("-", still.GetComponentInChildren<TextMesh>().text);
        Assert.Equal(3600f, pinned.GetComponent<Rigidbody>().mass);
        // The two like charges, two units apart on x, push apart within half a second, while still
        // is expected to stay exactly at its start.
        Engine.Run(0.5f);
        Assert.True(a.position.x < 0 && b.position.x > 2);
        Assert.Equal(new Vector3(0, 50, 0), still.position);
        // A point ten units below the positive pair has a field pointing down, away from them.
        Vector3 field0 = universe.fieldVectorAt(new Vector3(0, -10, 0));
        Assert.True(field0.y < 0);

        a.ResetPosition();
        Assert.Equal(Vector3.zero, a.position);
        // Destroy takes effect at the end of the frame, so the count drops to 3 only after the
        // next Frame.
        Object.Destroy(b.gameObject);
        Engine.Frame();
        Assert.Equal(3, universe.Count());
    }

    [Fact]
    public void OppositeChargesMergeOnCollisionAndRigidbodiesCarryTheForce()
    {
        Game game = BareGame();
        GameObject field = new GameObject("Field");
        field.AddComponent<UniversalField>();
        ChargedParticle negative = Particle(field, new Vector3(0, 0, 0), 0, 1);
        ChargedParticle positive = Particle(field, new Vector3(0.5f, 0, 0), 2, 0);
        negative.mergeOnCollision = true;
        // The negative sits half a unit from a two-positive particle with merging on. Within 0.1 s
        // it is destroyed (a destroyed object compares as false), and the survivor keeps charge 2
        // − 1 = 1 with mass 3601.
        Engine.Run(0.1f);
        Assert.False(negative);
        Assert.Equal(1, positive.charge);
        Assert.Equal(3601f, positive.GetComponent<Rigidbody>().mass);
        // A negative between two positives merges into one of them. Which one is not checked, only
        // that their total drops from 4 to 3.
        ChargedParticle between = Particle(field, new Vector3(5, 0, 0), 0, 1);
        ChargedParticle left = Particle(field, new Vector3(4.5f, 0, 0), 2, 0);
        ChargedParticle right = Particle(field, new Vector3(5.5f, 0, 0), 2, 0);
        between.mergeOnCollision = true;
        Engine.Run(0.1f);
        Assert.False(between);
        Assert.Equal(3, left.charge + right.charge);
        Object.Destroy(left.gameObject);
        Object.Destroy(right.gameObject);

        ChargedParticle pushed = Particle(field, new Vector3(10, 0, 0), 1, 0);
        // With unityPhysics on, the Rigidbody velocity carries the motion, and pushed moves toward
        // +x, away from the remaining positive at x 0.5.
        pushed.unityPhysics = true;
        Engine.Run(0.2f);
        Assert.True(pushed.GetComponent<Rigidbody>().velocity.x > 0);
        // Setting timeMod to 0 zeroes the Rigidbody velocity within one frame, and Stop leaves the
        // rotation at identity.
        game.timeMod = 0;
        Engine.Frame();
        Assert.Equal(Vector3.zero, pushed.GetComponent<Rigidbody>().velocity);
        pushed.Stop();
        Assert.Equal(Quaternion.identity, pushed.transform.rotation);

        // small starts two units left of positive, both at half scale. After Stop it holds still,
        // and after ResetPosition it returns to its start.
        ChargedParticle small = Particle(field, new Vector3(-1.5f, 0, 0), 0, 1);
        small.transform.localScale = positive.transform.localScale = Vector3.one * 0.5f;
        small.mergeOnCollision = true;
        Engine.Run(0.5f);
        small.Stop();
        Vector3 stoppedAt = small.position;
        Engine.Run(0.1f);
        AssertNear(stoppedAt, small.position);
        Engine.Run(0.4f);
        small.ResetPosition();
        Engine.Run(0.1f);
        AssertNear(new Vector3(-1.5f, 0, 0), small.position);
        // Capped at 300 frames so the test ends even if small never reaches positive. The loop
        // ends early once the merge destroys small.
        for (int i = 0; i < 300 && small; i++) Engine.Frame();
        Assert.False(small);
    }

    [Fact]
    public void AtomShowsItsParticlesAndGrowsSlowsAndPausesItsElectrons()
    {
        Game game = BareGame();
        GameObject go = new GameObject("Atom");
        // Built inactive so the pools, texts and counts are all set before AL_Atom's activation
        // code reads them.
        go.SetActive(false);
        go.AddComponent<Spin>();
        AL_Atom atom = go.AddComponent<AL_Atom>();
        atom.protons = Seven(go, "P");
        atom.electrons = Seven(go, "E");
        atom.neutrons = Seven(go, "N");
        atom.countText = new GameObject("Count").AddComponent<TextMesh>();
        atom.countTextSign = new GameObject("Sign").AddComponent<TextMesh>();
        atom.protonCount = 3;
        atom.electronCount = 5;
        atom.neutronCount = 2;
        go.SetActive(true);
        Engine.Frame();
        // Of each seven-object pool, exactly the counted number is active: 3 protons, 5 electrons
        // and 2 neutrons.
        Assert.Equal(new[] { 3, 5, 2 }, new[] { atom.protons, atom.electrons, atom.neutrons }.Select(set => set.Count(p => p.activeSelf)));
        atom.UpdateChargeText();
        // Charge 3 − 5 = −2; the count and sign texts together read "2q=-".
        Assert.Equal("2q=-", atom.countText.text + atom.countTextSign.text);
        // GetE at distance 4 is expected to be kMod × charge / distance², here kMod × −2 / 16.
        Assert.Equal(game.kMod * -2 / 16f, atom.GetE(new Vector3(4, 0, 0)));

        // One sphere shows per electron, five here. They grow over the first 0.4 s and are hidden
        // again by 0.6 s.
        atom.GrowElectrons(true);
        Assert.Equal(5, atom.eCountSpheres.Count(s => s.activeSelf));
        Engine.Run(0.4f);
        Assert.True(atom.eCountSpheres[0].transform.localScale.x > 0);
        Engine.Run(0.2f);
        Assert.False(atom.eCountSpheres[0].activeSelf);

        // SlowElectrons sets the Orbit speed to 0.2, and it returns to 1 within 0.6 s.
        atom.SlowElectrons();
        Assert.Equal(0.2f, atom.electrons[0].GetComponent<Animation>()["Orbit"].speed);
        Engine.Run(0.6f);
        Assert.Equal(1f, atom.electrons[0].GetComponent<Animation>()["Orbit"].speed);
        // The clip is played first so PauseElectrons has a playing animation to stop. Pausing also
        // disables Spin, and unpausing re-enables it at rate 360.
        atom.electrons[0].GetComponent<Animation>().Play("Orbit");
        atom.PauseElectrons();
        Spin spin = go.GetComponent<Spin>();
        Assert.False(spin.enabled);
        Assert.False(atom.electrons[0].GetComponent<Animation>().isPlaying);
        atom.PauseElectrons(false);
        Assert.True(spin.enabled);
        Assert.Equal(360f, spin.spinRate);
    }

    [Fact]
    public void IonsShowTheirChargeAndBelongToOneUniverseAtATime()
    {
        // No Game is created here. The ion is parented under first, and after one frame it reports
        // first as its Universe.
        SL_Universe first = new GameObject("First").AddComponent<SL_Universe>();
        SL_Universe second = new GameObject("Second").AddComponent<SL_Universe>();
        GameObject go = new GameObject("Ion");
        go.transform.parent = first.transform;
        SL_Ion ion = go.AddComponent<SL_Ion>();
        ion.countText = new GameObject("Count").AddComponent<TextMesh>();
        ion.countTextSign = new GameObject("Sign").AddComponent<TextMesh>();
        ion.numberOfPositives = 3;
        Engine.Frame();
        Assert.Same(first, ion.Universe);
        // Assigning the same universe again leaves the ion counted once and still parented under
        // first.
        ion.Universe = first;
        Assert.Same(first, ion.Universe);
        Assert.Same(first.transform, go.transform.parent);
        Assert.Equal(1, first.Count());
        // Three positives read "q =+" and "3". Adding five negatives gives −2 after a frame, and
        // UpdateChargeText(0) is expected to give "q =-0".
        Assert.Equal("q =+3", ion.countTextSign.text + ion.countText.text);
        ion.numberOfNegatives = 5;
        Engine.Frame();
        Assert.Equal("q =-2", ion.countTextSign.text + ion.countText.text);
        ion.UpdateChargeText(0);
        Assert.Equal("q =-0", ion.countTextSign.text + ion.countText.text);

        // Adding the ion to second takes it out of first, so it is counted in one universe at a
        // time. Remove leaves Universe null.
        second.Add(ion);
        Assert.Same(second, ion.Universe);
        Assert.Equal(new[] { 0, 1 }, new[] { first.Count(), second.Count() });
        second.Remove(ion);
        Assert.Null(ion.Universe);
        Assert.Equal(0, second.Count());
        first.Add(ion);
        // Destroying the ion's object drops it from first's count after the frame.
        Object.Destroy(go);
        Engine.Frame();
        Assert.Equal(0, first.Count());
    }

    [Fact]
    public void DraggedIonReturnsToItsStartAfterBumpingIntoSomething()
    {
        // Inputs are off, so only the collision path can move the ion.
        BareGame().acceptInputs = false;
        GameObject go = new GameObject("Ion");
        go.transform.position = new Vector3(0, 0, 5);
        go.AddComponent<CharacterController>();
        SL_DragIon drag = go.AddComponent<SL_DragIon>();
        Engine.Frame();
        // The ion is moved from its start (0, 0, 5) onto a wall that has a collider and a
        // Rigidbody. Within 0.2 s it is back at startPosition and no longer dragged.
        go.transform.position = new Vector3(2, 0, 5);
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(2, 0, 5);
        wall.AddComponent<Collider>();
        wall.AddComponent<Rigidbody>();
        Engine.Run(0.2f);
        Assert.Equal(drag.startPosition, go.transform.position);
        Assert.False(drag.isDrag);

        Object.Destroy(wall);
        // With inputs on, a MainCamera and a disabled WELVEVELInput whose single user the test
        // positions by hand, OnMouseDown starts a drag.
        Game.instance.acceptInputs = true;
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        WELVEVELInput input = new GameObject("Input").AddComponent<WELVEVELInput>();
        input.enabled = false;
        input.users = new[] { new WELVEVELInput.KinectUser() };
        go.SendMessage("OnMouseDown");
        foreach (float x in new[] { 3f, -4f })
        {
            input.users[0].worldPosition = new Vector3(x, 2, 5);
            Engine.Run(0.1f);
            // The ion follows the user's x but keeps y 0 and z 5, so the user's y of 2 is not
            // copied.
            AssertNear(new Vector3(x, 0, 5), go.transform.position);
        }
        // After OnMouseUp the ion stays at x −4 when the user moves to x 1.
        go.SendMessage("OnMouseUp");
        input.users[0].worldPosition = new Vector3(1, 2, 5);
        Engine.Run(0.1f);
        AssertNear(new Vector3(-4, 0, 5), go.transform.position);
    }

    [Fact]
    public void SparkLaysItsBoltAlongThePathLightsItsEndsAndGoes()
    {
        Game game = BareGame();
        GameObject go = new GameObject("Spark");
        go.SetActive(false);
        ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
        SL_Spark spark = go.AddComponent<SL_Spark>();
        spark.zigs = 10;
        spark.boltLifespan = 0.5f;
        // All flash times and delays are set to 0.1, so the flash timing has no random range.
        spark.minFlashTime = spark.maxFlashTime = spark.minFlashDelay = spark.maxFlashDelay = 0.1f;
        spark.sparkExplosionSize = 2;
        spark.startLight = new GameObject("Start").AddComponent<Light>();
        spark.endLight = new GameObject("End").AddComponent<Light>();
        spark.flashLight = new GameObject("Flash").AddComponent<Light>();
        GameObject ball = new GameObject("Ball");
        ball.transform.parent = go.transform;
        spark.lightningBall = ball.AddComponent<LightningBall>();
        GameObject burst = new GameObject("Burst");
        burst.transform.parent = ball.transform;
        Animation burstAnimation = burst.AddComponent<Animation>();
        burstAnimation.AddClip(new AnimationClip { name = "LightningBurst", length = 0.5f }, "LightningBurst");
        // A bolt from (1, 2, 3) to (11, 2, 3) gets ten particles. The first sits at startPoint,
        // the middle one is within one unit of the straight-line point (6, 2, 3) but not on it,
        // and the end light sits on the last.
        spark.startPoint = new Vector3(1, 2, 3);
        spark.endPoint = new Vector3(11, 2, 3);
        go.SetActive(true);
        Engine.Frame();

        Particle[] bolt = emitter.particles;
        Assert.Equal(10, emitter.particleCount);
        Assert.Equal(spark.startPoint, bolt[0].position);
        Assert.NotEqual(new Vector3(6, 2, 3), bolt[5].position);
        Assert.True((bolt[5].position - new Vector3(6, 2, 3)).magnitude < 1f);
        Assert.Equal(bolt[9].position, spark.endLight.transform.position);
        Assert.True(spark.startLight.enabled && spark.flashLight.enabled);
        // The lightning ball moves under objectsToBeDeleted and is scaled by sparkExplosionSize 2.
        // This lets it outlive the spark: the spark is gone after 0.5 s (boltLifespan), and the
        // ball only after 0.6 s more.
        Assert.Same(game.objectsToBeDeleted, ball.transform.parent);
        Assert.Equal(new Vector3(2, 2, 2), ball.transform.localScale);
        Engine.Frame();
        Assert.True(burstAnimation.isPlaying);
        Engine.Run(0.5f);
        Assert.False(go);
        Assert.True(ball);
        Engine.Run(0.6f);
        Assert.False(ball);
    }
}
