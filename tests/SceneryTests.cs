/*
 * Drives the camera, decoration and ambient scripts frame by frame through Engine.Tick and checks
 * positions, angles and timings worked out from the fixture values. The helpers build a player
 * whose visuals sit one unit above its root. They also build a camera whose per-aspect offsets and
 * intro curves are assigned while its object is inactive. The default Tick is a thirtieth of a
 * second: the logo loads its scene between frames 58 and 62, about 2 s, and the audio starts
 * between frames 29 and 31.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Camera and scenery scripts, on objects built as a scene load does: inactive, fields set, activated.
public class SceneryTests
{
    /// <summary>
    /// The tolerance is absolute, 0.01 unless given.
    /// </summary>
    static void Near(float expected, float actual, float eps = 0.01f)
    {
        Assert.True(Math.Abs(expected - actual) <= eps, "expected " + expected + " got " + actual);
    }

    static void Ticks(int n) { for (int i = 0; i < n; i++) Engine.Tick(); }

    /// <summary>
    /// The visuals' y of 1 lets the camera tests tell whether the camera frames the root or the
    /// visuals. Reset is called only after the visuals are assigned.
    /// </summary>
    static Player MakePlayer()
    {
        GameObject go = new GameObject("Doomwheel");
        Player p = go.AddComponent<Player>();
        p.oVisuals = new GameObject("Visuals");
        p.oVisuals.transform.parent = go.transform;
        p.oVisuals.transform.localPosition = new Vector3(0, 1, 0);
        p.Reset();
        return p;
    }

    /// <summary>
    /// Both keys have zero tangents, so the curve eases in and out but still passes the midpoint
    /// value halfway through. The intro test relies on that.
    /// </summary>
    static AnimationCurve Curve(float v0, float v1, float length)
    {
        return new AnimationCurve(new Keyframe(0, v0), new Keyframe(length, v1));
    }

    // Offsets and rotations by slot: 16:9, 16:10, 4:3. The intro rises from y 10 to endY around its target.
    static CameraController MakeCamera(Player p, float length = 2f, float endY = 6f)
    {
        GameObject go = new GameObject("Main Camera");
        // The fields are set while the object is inactive, so the camera's startup code sees them
        // all when SetActive(true) runs.
        go.SetActive(false);
        CameraController cam = go.AddComponent<CameraController>();
        cam.oOffsets = new[] { new Vector3(0, 5, -10), new Vector3(0, 6, -11), new Vector3(0, 7, -12) };
        cam.oBoostOffsets = new[] { new Vector3(0, 9, -20), new Vector3(0, 9, -21), new Vector3(0, 9, -22) };
        cam.oRotations = new[] { new Vector3(20, 0, 0), new Vector3(25, 0, 0), new Vector3(30, 0, 0) };
        cam.oDoomwheel = p;
        CamSequence seq = go.AddComponent<CamSequence>();
        seq.xPos = Curve(0, 0, length);
        seq.yPos = Curve(10, endY, length);
        seq.zPos = Curve(-30, -10, length);
        seq.xRot = Curve(0, 20, length);
        cam.oSequenceIntro = seq;
        go.SetActive(true);
        return cam;
    }

    static Vector3 Offset(CameraController cam, Player p) { return cam.transform.position - p.transform.position; }

    [Fact]
    public void CameraFollowsWithAspectOffsetBoostsWithVelocityAndStaysHigh()
    {
        TestEnv.Fresh();
        Player p = MakePlayer();
        CameraController cam = MakeCamera(p);
        Ticks(30);
        // The default screen uses slot 0: offset (0, 5, -10) and a 20 degree pitch.
        Near(0, Offset(cam, p).x); Near(5, Offset(cam, p).y); Near(-10, Offset(cam, p).z);
        Near(20, cam.transform.rotation.eulerAngles.x);

        // rolling: velocity rises 8 -> 12 in 4 s (half way to the boost offset), -> 16 in 8 s
        p.allowInput = true;
        Ticks(120);
        Assert.True(p.transform.position.x > 30);
        // At velocity 12, halfway from 8 to 16, the offset is half blended toward the boost. That
        // gives y = 5 + (9 - 5) / 2 = 7 and z = -10 + (-20 + 10) / 2 = -15.
        Near(7, Offset(cam, p).y, 0.05f); Near(-15, Offset(cam, p).z, 0.1f);
        Ticks(150);
        // At velocity 16 the boost offset (0, 9, -20) is reached in full.
        Near(9, Offset(cam, p).y, 0.05f); Near(-20, Offset(cam, p).z, 0.1f);

        // With the player at y -20 the camera rests at y 4 rather than following it down.
        p.transform.position = new Vector3(p.transform.position.x, -20, 0);
        Ticks(5);
        Near(4, cam.transform.position.y, 0.0001f);
    }

    [Fact]
    public void CameraPlaysIntroFromCurvesThenBlendsToFollowInHalfASecond()
    {
        TestEnv.Fresh();
        Player p = MakePlayer();
        p.transform.position = new Vector3(3, 0, 0);
        CameraController cam = MakeCamera(p);
        Engine.Tick();
        cam.PlayIntroSequence();
        Ticks(31);
        // 1 s in, half way along the curves, around the visuals (3, 1, 0)
        Assert.True(cam.IsIntroPlaying());
        // Halfway along the curves: x 0 + 3 = 3, y (10 + 6) / 2 + 1 = 9, z (-30 - 10) / 2 = -20,
        // pitch 20 / 2 = 10.
        Near(3, cam.transform.position.x); Near(9, cam.transform.position.y, 0.05f); Near(-20, cam.transform.position.z, 0.1f);
        Near(10, cam.transform.rotation.eulerAngles.x, 0.2f);

        int frames = 0;
        while (cam.state == CameraController.State.SEQUENCE) { Engine.Tick(); frames++; }
        // The remaining 30 frames bring the total past the curves' 2 s length, which ends the
        // sequence.
        Assert.Equal(30, frames);
        Engine.Tick();
        // the blend starts from the sequence's end around the player's root (y 6), not the visuals (y 7)
        Assert.InRange(cam.transform.position.y, 5.9f, 6.2f);
        frames = 1;
        while (cam.state != CameraController.State.FOLLOW) { Engine.Tick(); frames++; }
        Assert.InRange(frames, 15, 16); // 0.5 s
        Ticks(10);
        // Once following, the offset is slot 0's again.
        Near(5, Offset(cam, p).y); Near(-10, Offset(cam, p).z);
    }

    // The shake's offsets, frame by frame, while the intro holds the camera at y 11 (10 around the visuals at 1).
    static List<float> Shake(CameraController cam, int frames)
    {
        List<float> list = new List<float>();
        for (int i = 0; i < frames; i++)
        {
            Engine.Tick();
            list.Add(cam.transform.position.y - 11f);
        }
        return list;
    }

    [Fact]
    public void CameraShakeStacksHalfTheSecondMagnitudeIsCappedAndHoldsWhilePaused()
    {
        TestEnv.Fresh();
        // A curve length of 100 and an end y of 10 keep the intro at y 10 for the whole test, so
        // any other movement is shake.
        CameraController cam = MakeCamera(MakePlayer(), 100f, 10f);
        Engine.Tick();
        cam.PlayIntroSequence();
        Engine.Tick();

        UnityEngine.Random.InitState(5);
        // The second shake of 0.04 adds only half, for a total of 0.06. After 40 frames, past its
        // 1 s, the offset is back to 0.
        cam.CameraShake(1f, 0.04f);
        cam.CameraShake(1f, 0.04f);
        List<float> twice = Shake(cam, 20);
        Shake(cam, 20);
        Assert.Equal(0f, Shake(cam, 1)[0]);

        // the same noise (the second draw) with one shake of 0.04 + 0.02
        UnityEngine.Random.InitState(5);
        // This discards one draw so the single shake below gets the same random value the stacked
        // shake drew second.
        UnityEngine.Random.Range(-1000f, 1000f);
        cam.CameraShake(1f, 0.06f);
        List<float> once = Shake(cam, 20);
        for (int i = 0; i < 20; i++) Near(once[i], twice[i], 0.0005f);
        // This check fails if both lists are all zeros, which would otherwise make the comparison
        // above pass vacuously.
        Assert.Contains(twice, y => Math.Abs(y) > 0.001f);

        Shake(cam, 20);
        // A magnitude of 10 is capped: the offsets never pass 0.15 and do reach it. With timeScale
        // 0 the shake stays at 0 until time runs again.
        cam.CameraShake(1f, 10f);
        Time.timeScale = 0f;
        Assert.All(Shake(cam, 5), y => Assert.Equal(0f, y));
        Time.timeScale = 1f;
        List<float> big = Shake(cam, 15);
        Assert.All(big, y => Assert.True(Math.Abs(y) <= 0.15f + 1e-4f, "offset " + y));
        Assert.Contains(big, y => Math.Abs(Math.Abs(y) - 0.15f) < 1e-4f);
    }

    [Fact]
    public void DecorationRandomizePlacesWithinRangeAndMirrorsBySide()
    {
        TestEnv.Fresh();
        Decoration back = new GameObject("Rock").AddComponent<Decoration>();
        back.HeightPercentRange = new Vector2(0.2f, 0.8f);
        // The block x of 3 is used as is. The height range 0.2 to 0.8 of 10 puts y in [2, 8]. The
        // back side mirrors the scale z to -1. Depth runs from 1 at the top (y 8) to 5 at the
        // bottom (y 2); for example y 5 gives 1 + 4 * 3 / 6 = 3.
        back.Randomize(3f, 10f, 1f, 5f);
        Vector3 pos = back.transform.localPosition;
        Assert.Equal(3f, pos.x);
        Assert.InRange(pos.y, 2f, 8f);
        Assert.Equal(-1f, back.transform.localScale.z);
        Near(1f + 4f * (8f - pos.y) / 6f, pos.z, 0.001f);

        Decoration front = new GameObject("Bush").AddComponent<Decoration>();
        front.Side = Decoration.SideAllowed.FRONT;
        front.HeightPercentRange = new Vector2(0f, 1f);
        // On the front side the scale z stays 1 and the depth is negated. With the full range, y
        // 10 gives z -1 and y 0 gives z -5.
        front.Randomize(0f, 10f, 1f, 5f);
        Assert.Equal(1f, front.transform.localScale.z);
        Near(-(1f + 4f * (10f - front.transform.localPosition.y) / 10f), front.transform.localPosition.z, 0.001f);
    }

    [Fact]
    public void BlockRandomizeRunsItsRandomizerOverItsDecorations()
    {
        TestEnv.Fresh();
        Block block = new GameObject("Block").AddComponent<Block>();
        block.Width = 20f;
        Randomizer rand = new GameObject("Props").AddComponent<Randomizer>();
        rand.transform.parent = block.transform;
        rand.Height = 6f; rand.TopDepth = 2f; rand.BottomDepth = 2f;
        Decoration[] decos = new Decoration[3];
        for (int i = 0; i < decos.Length; i++)
        {
            decos[i] = new GameObject("Deco" + i).AddComponent<Decoration>();
            decos[i].transform.parent = rand.transform;
            decos[i].HeightPercentRange = Vector2.zero;
        }
        // The randomizer's decorations get x within the block's width of 20. A zero height range
        // pins y at the Height of 6. Equal top and bottom depths of 2 make z 2.
        block.Randomize(0f);
        foreach (Decoration d in decos)
        {
            Assert.InRange(d.transform.localPosition.x, 0f, 20f);
            Near(6f, d.transform.localPosition.y, 0.0001f);
            Near(2f, d.transform.localPosition.z, 0.0001f);
        }
        Assert.NotEqual(decos[0].transform.localPosition.x, decos[1].transform.localPosition.x);
    }

    [Fact]
    public void CenterpieceFollowsPlayerOnXAndTurnsWhileItLives()
    {
        TestEnv.Fresh();
        Player p = MakePlayer();
        p.transform.position = new Vector3(5, 0, 0);
        Centerpiece c = new GameObject("Centerpiece").AddComponent<Centerpiece>();
        c.transform.position = new Vector3(0, 2, 7);
        c.XOffset = 2f;
        c.RotSpeed = -30f;
        Ticks(30);
        // x is the player's 5 plus the XOffset of 2; y and z keep their starting values. At -30
        // degrees a second for 1 s, the yaw ends at 330.
        Near(7, c.transform.position.x); Near(2, c.transform.position.y); Near(7, c.transform.position.z);
        Near(330f, c.transform.rotation.eulerAngles.y, 0.05f);
    }

    [Fact]
    public void ConstantRotationTurnsOnceAroundXPerDuration()
    {
        TestEnv.Fresh();
        ConstantRotation r = new GameObject("Wheel").AddComponent<ConstantRotation>();
        r.Clockwise = false;
        Engine.Tick(0.75f); // a quarter turn of 3 s
        // A counter-clockwise quarter turn about x carries forward (0, 0, 1) to y -1. After 3 s in
        // total it is back at z 1, and a clockwise quarter turn then carries it to y +1.
        Near(-1f, (r.transform.localRotation * new Vector3(0, 0, 1)).y, 0.001f);
        Engine.Tick(0.75f); Engine.Tick(1.5f);
        Near(1f, (r.transform.localRotation * new Vector3(0, 0, 1)).z, 0.001f);
        r.Clockwise = true;
        Engine.Tick(0.75f);
        Near(1f, (r.transform.localRotation * new Vector3(0, 0, 1)).y, 0.001f);
    }

    [Fact]
    public void WheelRatSetsWheelSpeedToAQuarterOfVelocity()
    {
        TestEnv.Fresh();
        GameObject go = new GameObject("Rat");
        Animator anim = go.AddComponent<Animator>();
        WheelRat rat = go.AddComponent<WheelRat>();
        Engine.Tick();
        rat.SetSpeed(8f);
        // 8 / 4 = 2.
        Assert.Equal(2f, anim.GetFloat("WheelSpeed"));
    }

    [Fact]
    public void BoulderExplodeTintsItsThreeParticleSystemsFromTheSharedTint()
    {
        TestEnv.Fresh();
        BoulderExplodeVFX vfx = new GameObject("Boulder").AddComponent<BoulderExplodeVFX>();
        vfx.oBigRocks = new GameObject("Big").AddComponent<ParticleSystem>();
        vfx.oSmallRocks = new GameObject("Small").AddComponent<ParticleSystem>();
        vfx.oSmallerRocks = new GameObject("Smaller").AddComponent<ParticleSystem>();
        BoulderExplodeVFX.Tint = new Color(1f, 0.5f, 0.2f, 0.4f);
        vfx.RefreshRockColors();
        ParticleSystem.MinMaxGradient big = vfx.oBigRocks.main.startColor;
        ParticleSystem.MinMaxGradient smaller = vfx.oSmallerRocks.main.startColor;
        // Each system scales the tint's colour into a min and a max and forces alpha to 1,
        // whatever the tint's 0.4. The big rocks' min is 1 * 0.78 and 0.5 * 0.78 = 0.39, and their
        // max r is 0.36. The smaller rocks' b is 0.2 * 0.5 = 0.1 and 0.2 * 0.36 = 0.072.
        Near(0.78f, big.colorMin.r, 1e-5f); Near(0.39f, big.colorMin.g, 1e-5f); Assert.Equal(1f, big.colorMin.a);
        Near(0.36f, big.colorMax.r, 1e-5f); Assert.Equal(1f, big.colorMax.a);
        Near(0.36f, vfx.oSmallRocks.main.startColor.colorMax.r, 1e-5f);
        Near(0.1f, smaller.colorMin.b, 1e-5f); Near(0.072f, smaller.colorMax.b, 1e-5f);
    }

    [Fact]
    public void LoaderLogoLoadsSceneOneAfterTwoSeconds()
    {
        TestEnv.Fresh();
        new GameObject("Logo").AddComponent<LoaderLogo>();
        Ticks(58);
        Assert.Empty(Engine.LoadedScenes);
        Ticks(4);
        Assert.Equal("1", Assert.Single(Engine.LoadedScenes));
    }

    [Fact]
    public void PlayAudioPlaysItsSourceAfterOneSecond()
    {
        TestEnv.Fresh();
        GameObject go = new GameObject("Music");
        AudioSource src = go.AddComponent<AudioSource>();
        go.AddComponent<PlayAudio>();
        Ticks(29);
        Assert.False(src.isPlaying);
        Ticks(2);
        Assert.True(src.isPlaying);
    }

    // Rules the camera rests on.

    [Fact]
    public void CameraPicksTheFourByThreeAndSixteenByTenSlotsFromTheScreen()
    {
        TestEnv.Fresh();
        Engine.SetScreenSize(1024, 768);
        Player p = MakePlayer();
        CameraController cam = MakeCamera(p);
        Ticks(30);
        // 1024x768 is 4:3, which selects slot 2 (0, 7, -12). 1280x800 is 16:10, slot 1 (0, 6,
        // -11), expected after SetTarget is called again.
        Near(7, Offset(cam, p).y); Near(-12, Offset(cam, p).z);
        Engine.SetScreenSize(1280, 800);
        cam.SetTarget(p);
        Ticks(30);
        Near(6, Offset(cam, p).y); Near(-11, Offset(cam, p).z);
    }
}
