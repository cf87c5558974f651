/*
 * Tests Unity-side components: the delayed calls and tweens run by IxleVoMonoBehaviour, the
 * material sorting done by UISortBehaviour, UI helpers, ScriptLoad, the in-game update state of
 * GameLauncher, ActionActor, and AlertWnd. Each test builds its GameObjects by hand and drives
 * time with TestHost.RunFrames or RunUntil, because work such as tweens, render queues, destroys
 * and script loading only happens inside frames. The launcher tests also depend on the
 * LauncherState sequence that StartLauncher begins. Assertions on the order of callbacks, and on
 * how often they run, are part of what is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    public ComponentTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public void DelayCallAndTweensRunTheirTimeAndFinishOnceOnTheTarget()
    {
        IxleVoMonoBehaviour b = new GameObject("b").AddComponent<IxleVoMonoBehaviour>();
        Transform parent = new GameObject("p").transform;
        // With the parent at x 10, position and localPosition differ, so the world and local tween
        // types each have a distinct value to check.
        parent.position = new Vector3(10, 0, 0);
        Func<Transform, Vector3>[] value = { t => t.position, t => t.localPosition, t => t.localEulerAngles, t => t.localScale };
        Vector3 to = new Vector3(1, 2, 3);
        List<object> done = new List<object>();
        List<float> delayed = new List<float>();
        Transform[] ts = new Transform[8];
        Camera[] cams = { new GameObject("c").AddComponent<Camera>(), new GameObject("d").AddComponent<Camera>() };
        // The first camera starts at z 350, so its rotation tween must cross 360 to reach 30.
        cams[0].transform.localEulerAngles = new Vector3(0, 0, 350);
        TestHost.RunFrames(2);
        float t0 = Time.time;
        b.DelayCall(0.3f, () => delayed.Add(Time.time));
        for (int i = 0; i < 8; i++)
        {
            ts[i] = new GameObject("t").transform;
            ts[i].parent = parent;
            // i % 4 gives each of the four transform types twice, in the same order as value;
            // every tween goes from zero to (1,2,3) in 0.5 s and passes its transform to done.
            b.StartTween(new TransformTween(ts[i], (TransformTween.TransfromType)(i % 4), Vector3.zero, to, 0.5f, done.Add));
        }
        foreach (Camera cam in cams)
        {
            // Each camera moves to (1,2,3) and turns to (10,20,30), and the finish adds that
            // camera to done.
            b.StartTween(new CameraTargetMoveTween(cam, to, to * 10, 0.5f, () => done.Add(cam)));
        }
        TestHost.RunFrames(2);
        // The second set of targets goes midway.
        for (int i = 4; i < 8; i++)
        {
            GameObject.Destroy(ts[i].gameObject);
        }
        GameObject.Destroy(cams[1].gameObject);
        // Midway through, the y of every live target lies strictly between its start of 0 and its
        // end of 2.
        Assert.All(ts.Take(4).Select((t, i) => value[i](t).y).Append(cams[0].transform.position.y), y => Assert.InRange(y, 0.001f, 1.999f));
        // From 350 to 30 the short way: through 0 (360 here, as the stand-in keeps angles as set).
        Assert.InRange(cams[0].transform.localEulerAngles.z, 350.001f, 389.999f);
        // The tweens whose target went (at the end of the next frame) end at once.
        TestHost.RunFrames(2);
        // The tweens whose targets were destroyed finish first, in the order they were started,
        // before any live tween does.
        Assert.Equal(ts.Skip(4).Append<object>(cams[1]), done);
        TestHost.RunUntil(() => done.Count > 5);
        // The live tweens end about 0.5 s after the start; the upper bound leaves room for frame
        // steps.
        Assert.InRange(Time.time - t0, 0.45f, 0.9f);
        TestHost.RunFrames(3);
        Assert.Equal(ts.Skip(4).Append<object>(cams[1]).Concat(ts.Take(4)).Append(cams[0]), done);
        Assert.All(ts.Take(4).Select((t, i) => value[i](t)), v => Assert.Equal(to, v));
        Assert.Equal(to, cams[0].transform.position);
        // The z angle ends at 390 rather than 30, because 350 plus the 40-degree short turn equals
        // 390.
        Assert.Equal(new Vector3(10, 20, 390), cams[0].transform.localEulerAngles);
        // The delayed call runs exactly once, and no sooner than 0.3 s after it was scheduled.
        Assert.Single(delayed);
        Assert.True(delayed[0] >= t0 + 0.3f);
    }

    private static Transform child(Transform parent)
    {
        Transform t = new GameObject("n").transform;
        t.parent = parent;
        return t;
    }

    [Fact]
    public void UISortCopiesMaterialsAndKeepsThemJustInFrontOfTheWidget()
    {
        UISortBehaviour sort = new GameObject("fx").AddComponent<UISortBehaviour>();
        // m1's queue of 2000 is checked at the end to show that init changes only the copies.
        Material m1 = new Material(Shader.Find("s1")) { renderQueue = 2000 }, m2 = new Material(Shader.Find("s2"));
        Renderer a = child(sort.transform).gameObject.AddComponent<Renderer>();
        // bare has no renderer, so this checks that init still reaches the renderer on the
        // grandchild below it.
        Transform bare = child(sort.transform);
        Renderer c = child(bare).gameObject.AddComponent<Renderer>();
        a.sharedMaterials = new[] { m1, m2 };
        c.sharedMaterials = new[] { m1, null };
        UIWidget widget = new GameObject("w").AddComponent<UIWidget>();
        widget.drawCall = new UIDrawCall();
        sort.init(widget, 2);
        Material[] copies = a.sharedMaterials;
        // A material shared by two renderers gets a single copy, and null slots stay null.
        Assert.Same(copies[0], c.sharedMaterials[0]);
        Assert.Null(c.sharedMaterials[1]);
        Assert.Empty(copies.Intersect(new[] { m1, m2 }));
        Assert.Same(m2.shader, copies[1].shader);
        // Every object in the tree is moved to the UI layer, including the one without a renderer.
        Assert.All(new[] { sort.transform, a.transform, bare, c.transform }, t => Assert.Equal(LayerMask.NameToLayer("UI"), t.gameObject.layer));
        TestHost.RunFrames(1);
        // After a frame, the copies take the draw call's queue plus the offset 2 passed to init;
        // m1 itself stays at 2000.
        Assert.Equal(new[] { 3002, 3002, 2000 }, copies.Append(m1).Select(m => m.renderQueue));
        widget.drawCall.renderQueue = 3100;
        TestHost.RunFrames(1);
        // A change in the draw call's queue reaches the copies on the next frame: 3100 becomes
        // 3102.
        Assert.Equal(3102, copies[1].renderQueue);
        widget.drawCall = null;
        TestHost.RunFrames(1);
        // Once the widget has no draw call, the copies' queue becomes 0.
        Assert.All(copies, m => Assert.Equal(0, m.renderQueue));
        UnityEngine.Object.Destroy(sort);
        TestHost.RunFrames(1);
        // Destroying the behaviour also destroys its copies, while the shared original m1
        // survives.
        Assert.True(copies[0] == null && copies[1] == null && m1 != null);
    }

    [Fact]
    public void UISortRectClipsToThePanelOnceThereIsOne()
    {
        new GameObject("cam").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
        UISortBehaviour sort = new GameObject("fx").AddComponent<UISortBehaviour>();
        Renderer r = sort.gameObject.AddComponent<Renderer>();
        Texture tex = new Texture();
        r.sharedMaterials = new[] { new Material(Shader.Find("s")) { mainTexture = tex } };
        UIWidget widget = new GameObject("w").AddComponent<UIWidget>();
        // initWithRect swaps in the rect-clipping shader and keeps each material's main texture.
        sort.initWithRect(widget, 1);
        Material m = r.sharedMaterials[0];
        Assert.Equal("Fenvivex/Particles/AdditiveRect", m.shader.name);
        Assert.Same(tex, m.mainTexture);
        UIPanel panel = new GameObject("p").AddComponent<UIPanel>();
        Vector3 other = new Vector3(9, 9, 0);
        // Corners 1 and 3 are placed far away, and the expected rect does not reflect them.
        panel.worldCorners = new[] { new Vector3(-0.8875f, 0, 0), other, new Vector3(1.775f, 0.5f, 0), other };
        widget.panel = panel;
        TestHost.RunFrames(1);
        Vector4 v = m.GetVector("_Rect");
        // The rect is only filled in on a frame after the widget has a panel.
        Assert.Equal(new[] { 0.25, 1, 0.5, 0.75 }, new[] { v.x, v.y, v.z, v.w }.Select(f => Math.Round(f, 4)));
    }

    [Fact]
    public void ButtonActivateSetsTheTargetsStateOnClick()
    {
        UIButtonActivate button = new GameObject("b").AddComponent<UIButtonActivate>();
        button.target = new GameObject("t");
        button.state = false;
        // Two clicks with state false still leave the target inactive, because a click sets the
        // state and never toggles it.
        button.gameObject.SendMessage("OnClick");
        button.gameObject.SendMessage("OnClick");
        Assert.False(button.target.activeSelf);
        button.state = true;
        button.gameObject.SendMessage("OnClick");
        Assert.True(button.target.activeSelf);
    }

    [Fact]
    public void LanguageSelectionListsTheLanguagesAndSetsTheChosenOne()
    {
        // These static values are cleared in finally so other tests start without them.
        Localization.knownLanguages = new[] { "English", "Arabic" };
        Localization.language = "Arabic";
        try
        {
            LanguageSelection selection = new GameObject("l").AddComponent<LanguageSelection>();
            UIPopupList list = selection.GetComponent<UIPopupList>();
            TestHost.RunFrames(1);
            selection.Refresh();
            Assert.Equal(Localization.knownLanguages, list.items);
            Assert.Equal("Arabic", list.value);
            // Setting the popup's value goes straight through to Localization.language.
            list.value = "English";
            Assert.Equal("English", Localization.language);
        }
        finally
        {
            Localization.knownLanguages = null;
            Localization.language = null;
        }
    }

    [Fact]
    public void ScriptLoadAddsTheScriptOnceTheAssemblyIsLoaded()
    {
        TestHost.StartLauncher();
        TestHost.RunFrames(1);
        GameObject early = new GameObject("s");
        early.AddComponent<ScriptLoad>().Script = "AndroidBridge";
        // Until the assembly is loaded, ScriptLoad only waits.
        TestHost.RunUntil(() => TestHost.State == LauncherState.ELoadAssembly);
        Assert.Null(early.GetComponent<AndroidBridge>());
        // Two frames later the script has been added, and ScriptLoad has removed itself.
        TestHost.RunFrames(2);
        Assert.NotNull(early.GetComponent<AndroidBridge>());
        Assert.Null(early.GetComponent<ScriptLoad>());
        // Loaded from Awake, Start and Update alike: still once.
        GameObject late = new GameObject("s");
        late.SetActive(false);
        late.AddComponent<ScriptLoad>().Script = "AndroidBridge";
        late.SetActive(true);
        TestHost.RunFrames(3);
        Assert.Null(late.GetComponent<ScriptLoad>());
        // Three initUnityDataPath calls in total mean the late object added its bridge only once,
        // even though its ScriptLoad ran Awake, Start and Update.
        Assert.Equal(3, AndroidDevice.calls.Count(c => c.StartsWith("initUnityDataPath")));
    }

    [Fact]
    public void InGameUpdateStartsOnlyWhileRunningAndEndsOnlyFromIt()
    {
        TestHost.StartLauncher();
        TestHost.RunFrames(1);
        // Before the game is running, starting and finishing an update both leave the state
        // unchanged.
        GameLauncher.Instance.startVersionUpInternal();
        GameLauncher.Instance.finishVersionUpInternal();
        Assert.Equal(LauncherState.WaitInit, TestHost.State);
        TestHost.RunUntil(() => TestHost.State == LauncherState.EGameRunning);
        // Finishing without a prior start does not move the state.
        GameLauncher.Instance.finishVersionUpInternal();
        Assert.Equal(LauncherState.EGameRunning, TestHost.State);
        GameLauncher.Instance.startVersionUpInternal();
        TestHost.RunFrames(2);
        Assert.True(GameLauncher.Instance.isVersionUpInternal());
        GameLauncher.Instance.finishVersionUpInternal();
        // Finishing the update returns the launcher to EGameRunning.
        Assert.Equal(LauncherState.EGameRunning, TestHost.State);
    }

    [Fact]
    public void ActionActorForwardsStateMove()
    {
        ActionActor actor = new ActionActor();
        // With no handler set, the call does nothing and does not throw.
        actor.OnStateMove(null, new AnimatorStateInfo(), 0);
        int hash = 0;
        actor.p_onStateMove = s => hash = s.fullPathHash;
        actor.OnStateMove(null, new AnimatorStateInfo { fullPathHash = 7 }, 0);
        Assert.Equal(7, hash);
    }

    [Fact]
    public void AlertWndShowsAndRunsTheChosenAction()
    {
        Version.AlertWnd wnd = new GameObject("a").AddComponent<Version.AlertWnd>();
        UILabel[] l = Enumerable.Range(0, 4).Select(i => new GameObject("l").AddComponent<UILabel>()).ToArray();
        wnd.lblTitle = l[0];
        wnd.lblInfo = l[1];
        wnd.lblOk = l[2];
        wnd.lblCancel = l[3];
        wnd.gameObject.SetActive(false);
        int cancelled = 0;
        // OK's action reopens the window with a new title and new handlers, so the later cancel
        // runs the second handler (+1) and never the first (+10).
        wnd.show("T", "M", "O", "C", () => wnd.show("T2", "M", "O", "C", null, () => cancelled++), () => cancelled += 10);
        Assert.True(wnd.gameObject.activeSelf);
        Assert.Equal(new[] { "T", "M", "O", "C" }, l.Select(x => x.text));
        wnd.onOk();
        // The window stays up after OK, because OK's own action showed it again.
        Assert.True(wnd.gameObject.activeSelf);
        Assert.Equal("T2", l[0].text);
        wnd.onCancel();
        Assert.False(wnd.gameObject.activeSelf);
        Assert.Equal(1, cancelled);
    }
}
