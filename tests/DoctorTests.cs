/*
 * Assembles a Doctor scene and plays it with the drag lens and taps. The virus template has a life
 * of 2, a tappable real part with a damaged sequence, and an xray part. Two patient templates have
 * bodies and virus ranges. There is also a draggable lens, a doctor with a pose selector and a
 * separate xray selector, and DoctorMain. HoldLensOver drags the lens with pointer 0 over a point,
 * waits, brings it back to park and lets go. The tests check that viruses show only under an
 * opened lens, that two taps kill each one, the round states through to the next patient, and
 * finding the doctor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using State = DoctorMain.SceneState;

/// <summary>G08 Doctor: the X-ray lens held over a patient reveals viruses, which are tapped to death.</summary>
public class DoctorTests
{
    readonly DoctorMain main;
    readonly DoctorXrayImage lens;
    readonly DoctorShape shape;
    /// <summary>
    /// The lens waits at the lower left, away from the patients and the doctor at (6, -3).
    /// </summary>
    readonly Vector3 park = new Vector3(-6, -3, -1);

    public DoctorTests()
    {
        World.Reset();
        Random.InitState(3);
        World.Camera2D();
        World.Audio();

        var virus = World.Inactive("virus", null, typeof(DoctorVirusBehaviour));
        // A life of 2 means each virus takes two taps to die.
        virus.GetComponent<DoctorVirusBehaviour>().Set("_virusLife", 2).Set("foundSE", Clip("virusFoundSE")).Set("foundNA", Clips("virusFoundNA")).Set("deathNA", Clips("deathNA"));
        var real = Child("real", virus, typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(SequencialObjectController), typeof(DoctorVirusReal));
        real.GetComponent<DoctorVirusReal>().Set("damegeSE", Clip("damageSE"));
        real.GetComponent<SpriteRenderer>().sortingOrder = 10; // drawn over the patient
        var soc = real.GetComponent<SequencialObjectController>();
        soc.awakeSeq = "";
        soc.seqObjList = new[] { new SequencialObject { name = "damaged", objList = new[] { Child("frame", real, typeof(SpriteRenderer)) } } };
        Child("xray", virus, typeof(DoctorVirusXray));
        EngineHost.MakePrefab(virus);

        var patients = new List<DoctorPatientBehaviour>();
        foreach (var name in new[] { "patientA", "patientB" })
        {
            bool shifted = name == "patientA"; // A's body lies right of B's, and its virus range reaches over B's
            var p = World.Inactive(name, null, typeof(ActiveObjectSelector), typeof(DoctorPatientBehaviour));
            // Each patient takes its viruses from this template; the virus range is 3 by 2.5 for A
            // and 1.5 by 2.5 for B.
            p.GetComponent<DoctorPatientBehaviour>().Set("_virusPrefab", new[] { virus.GetComponent<DoctorVirusBehaviour>() }).Set("_virusRangeRect", new Vector2(shifted ? 3 : 1.5f, 2.5f));
            var body = Child("body", p, typeof(BoxCollider2D));
            body.GetComponent<BoxCollider2D>().size = new Vector2(4, 6);
            body.transform.localPosition = new Vector3(shifted ? 1.5f : 0, 0, 0);
            // Index 0 is the sick look and index 1 the cured look that the tests check.
            Selector(p.GetComponent<ActiveObjectSelector>(), "sick", "cured");
            patients.Add(EngineHost.MakePrefab(p.GetComponent<DoctorPatientBehaviour>()));
        }
        var root = World.Inactive("patientRoot", null, typeof(EaserMove), typeof(DoctorPatientRootMove));
        root.SetActive(true);

        // The lens is dragged by its TSDragable.
        var lensGo = World.Inactive("xrayLens", null, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(DoctorXrayImage), typeof(TSDragable));
        lensGo.transform.position = park;
        // With zero gravity the lens does not fall, and drag 10 damps its motion.
        lensGo.GetComponent<Rigidbody2D>().gravityScale = 0;
        lensGo.GetComponent<Rigidbody2D>().drag = 10;
        lens = lensGo.GetComponent<DoctorXrayImage>().Set("_image", Child("image", lensGo, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).Set("searchSE", Clip("searchSE"));
        lensGo.SetActive(true);

        var xraySelector = World.Make("doctorXray", new Vector3(6, -3, 0), typeof(ActiveObjectSelector)).GetComponent<ActiveObjectSelector>();
        Selector(xraySelector, "0", "1", "2", "3");
        var shapeGo = World.Inactive("doctor", null, typeof(BoxCollider2D), typeof(ActiveObjectSelector), typeof(CallMethodAfterManageSE), typeof(DoctorShape));
        shapeGo.transform.position = new Vector3(6, -3, 0);
        // The pose indices checked in the tests are 0 normal, 2 finish and 3 found.
        Selector(shapeGo.GetComponent<ActiveObjectSelector>(), "normal", "think", "finish", "found");
        shape = shapeGo.GetComponent<DoctorShape>().Set("aosXRay", xraySelector).Set("normalNA", Clips("normalNA")).Set("finishNA", Clips("finishNA"))
            .Set("findNA", Clips("findNA")).Set("nextNA", Clips("nextNA")).Set("foundSE", Clip("doctorFoundSE")).Set("foundNA", Clip("doctorFoundNA"));
        shapeGo.SetActive(true);

        var mainGo = World.Inactive("main", null, typeof(DoctorMain));
        main = mainGo.GetComponent<DoctorMain>().Set("patientPrefabList", patients).Set("surprisePatientPrefabList", new List<DoctorPatientBehaviour>())
            .Set("patientRoot", root.transform).Set("xrayImage", lens)
            .Set("patientNA", Clips("patientNA")).Set("patientCureNA", Clips("cureNA")).Set("finishSE", Clip("finishSE"));
        mainGo.SetActive(true);
    }

    static GameObject Child(string name, GameObject parent, params System.Type[] types)
    {
        var go = World.Inactive(name, parent.transform, types);
        go.SetActive(true);
        return go;
    }
    static void Selector(ActiveObjectSelector aos, params string[] names)
    {
        // Builds one active child per name under the selector's object, and the first child is the
        // default.
        aos.objArray = names.Select(n => Child(n, aos.gameObject)).ToArray();
        aos.defaultObj = aos.objArray[0];
    }
    static AudioClip Clip(string name) { return AudioClip.Create(name, 441, 1, 44100, false); }
    static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }
    static int Played(string name) { return EngineHost.PlayedSounds.Count(s => s == name); }
    DoctorPatientBehaviour Patient { get { return main.Get<DoctorPatientBehaviour>("curPatient"); } }
    /// <summary>
    /// GetComponentInChildren skips inactive children by default, so this is true only once the
    /// real part is active.
    /// </summary>
    static bool Revealed(DoctorVirusBehaviour v) { return v.GetComponentInChildren<DoctorVirusReal>() != null; }

    /// <summary>Grabs the lens, brings it over the point and holds it there for the given frames, then puts it back.</summary>
    void HoldLensOver(Vector3 point, int frames)
    {
        // Press on the lens, spend frames over the point, take 30 frames back to park, then
        // release and let 2 frames pass.
        EngineHost.PressAt(0, lens.transform.position);
        EngineHost.Step();
        EngineHost.MoveTo(0, point);
        EngineHost.Step(frames);
        EngineHost.MoveTo(0, park);
        EngineHost.Step(30);
        EngineHost.ReleasePointer(0);
        EngineHost.Step(2);
    }

    [Fact]
    public void LensRevealsEachVirusAndTappingThemToDeathCuresThePatientThenTheNextComes()
    {
        Assert.True(World.StepUntil(() => main.state == State.SEARCH, 120), "the patient slides in");
        var first = Patient;
        var viruses = main.curVirusList.ToList();
        // Each patient carries one to three viruses, none of them shown at first.
        Assert.InRange(viruses.Count, 1, 3);
        Assert.All(viruses, v => Assert.False(Revealed(v)));

        foreach (var v in viruses)
        {
            // Holding the lens for 40 frames is enough for it to open and reveal the virus.
            HoldLensOver(v.transform.position, 40);
            Assert.True(Revealed(v), "held over it, the lens reveals the virus");
        }
        Assert.Equal(viruses.Count, Played("virusFoundSE"));
        Assert.Equal(viruses.Count, Played("findNA"));

        foreach (var v in viruses)
        {
            var at = v.transform.position;
            // The first tap lowers life from 2 to 1 and the round stays in SEARCH; the second tap
            // brings it to 0.
            EngineHost.Tap(at);
            Assert.Equal(1, v.virusLife);
            Assert.Equal(State.SEARCH, main.state);
            EngineHost.Tap(at);
            Assert.Equal(0, v.virusLife);
        }
        Assert.Equal(viruses.Count, Played("damageSE"));
        // After the last virus dies the round enters RESULT, the patient shows cured (index 1),
        // finishSE plays and the doctor takes pose 2.
        Assert.Equal(State.RESULT, main.state);
        Assert.Equal(1, first.GetComponent<ActiveObjectSelector>().curObjIndex);
        Assert.Equal(1, Played("finishSE"));
        Assert.Equal(2, shape.GetComponent<ActiveObjectSelector>().curObjIndex);
        // Dead viruses are destroyed within 70 frames.
        EngineHost.Step(70);
        Assert.All(viruses, v => Assert.False(v, "dead viruses are removed"));

        // The round moves through CHANGE to BEGIN, the cured patient is destroyed and a patient
        // with another name comes in.
        Assert.True(World.StepUntil(() => main.state == State.CHANGE, 120));
        Assert.True(World.StepUntil(() => main.state == State.BEGIN, 120), "the cured patient slides out");
        Assert.False(first, "and is removed");
        Assert.NotEqual(first.name, Patient.name);
        Assert.True(World.StepUntil(() => main.state == State.SEARCH, 120), "the next patient is searched");
        Assert.NotEmpty(main.curVirusList);
        // A zero-direction raycast returns the colliders at the point, so each new virus must sit
        // over a body belonging to the current patient.
        Assert.All(main.curVirusList, v => Assert.Contains(Physics2D.RaycastAll(v.transform.position, Vector2.zero),
            h => h.collider.transform.parent == Patient.transform)); // on its own body, not on the last patient's
    }

    [Fact]
    public void LensLetGoBeforeItOpensRevealsNothing()
    {
        World.StepUntil(() => main.state == State.SEARCH, 120);
        var v = main.curVirusList[0];
        EngineHost.PressAt(0, lens.transform.position);
        EngineHost.Step();
        EngineHost.MoveTo(0, v.transform.position);
        // After 12 frames the lens radius has started to grow; letting go then brings it back to 0
        // without revealing anything.
        EngineHost.Step(12);
        Assert.True(lens.image.material.GetFloat("_Radius") > 0, "the lens is opening");
        EngineHost.ReleasePointer(0);
        EngineHost.Step(30);
        Assert.False(Revealed(v));
        Assert.Equal(0f, lens.image.material.GetFloat("_Radius"));
        Assert.Equal(0, Played("virusFoundSE"));
        Assert.Equal(State.SEARCH, main.state);
    }

    [Fact]
    public void LensOverTheDoctorFindsHimAndHeReturnsToNormalAfterHisVoice()
    {
        World.StepUntil(() => main.state == State.SEARCH, 120);
        var aos = shape.GetComponent<ActiveObjectSelector>();
        EngineHost.PressAt(0, lens.transform.position);
        EngineHost.Step();
        // The lens is held 2.8 units above the doctor, which brings him into the found pose (index
        // 3) within 60 frames.
        EngineHost.MoveTo(0, shape.transform.position + Vector3.up * 2.8f);
        Assert.True(World.StepUntil(() => aos.curObjIndex == 3, 60), "the found pose");
        Assert.Equal(1, Played("doctorFoundSE"));
        Assert.Equal(1, Played("doctorFoundNA"));
        // Finding the doctor reveals no virus.
        Assert.All(main.curVirusList, v => Assert.False(Revealed(v)));
        // He returns to pose 0 within 60 frames, while the lens is still held.
        Assert.True(World.StepUntil(() => aos.curObjIndex == 0, 60), "back to normal once the voice ends");
        EngineHost.ReleasePointer(0);
    }
}
