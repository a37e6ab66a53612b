/*
 * Tests the in-game display and platform pieces: a status bar that follows its owner, a wand
 * charge bar, camera adjustment by aspect, performance settings with an FPS label, and the
 * Facebook wrapper. Each test builds the component on bare objects, sets static values such as
 * Screen.width, SystemInfo.deviceType or FB.LocalUserName, and runs frames to check the result.
 * Perf creates its object inactive so the quality is set before the component starts up.
 */
using System.Linq;
using Facebook.Unity;
using static AbracatapraQuality;
using static UnityEngine.DeviceType;
using UnityEngine;
using Xunit;

public class HudTests : EngineTest {
	[Fact]
	public void StatusBarShowsForItsDurationFollowingItsParentWithWidthByStatus() {
		var bar = new GameObject("bar").AddComponent<StatusBar>();
		var bg = Art.Sprite<tk2dSprite>("bg");
		var top = Art.Sprite<tk2dSprite>("top");
		bg.transform.parent = top.transform.parent = bar.transform;
		bar.barBackgroundSprite = bg;
		bar.barTopSprite = top;
		var owner = new GameObject("owner").transform;
		owner.position = new Vector3(3, 4, 0);
		bar.Parent = owner;
		// Status is a fraction of a 100-wide bar: 0.5 gives a top width of 50.
		bar.Status = 0.5f;
		Run(0.1f);
		// Hidden until Display, though the background is already sized to 100.4.
		Assert.False(top.gameObject.activeSelf || bg.gameObject.activeSelf);
		Assert.Equal(100.4f, bg.GetUntrimmedBounds().size.x, 3);
		bar.Display();
		Run(0.1f);
		Assert.True(top.gameObject.activeSelf && bg.gameObject.activeSelf);
		Assert.Equal(50f, top.GetUntrimmedBounds().size.x, 3);
		// At half status the top's local x is -50, the left end of the 100-wide bar.
		Assert.Equal(-50f, top.transform.localPosition.x, 3);
		Art.Near(bar.transform.position, owner.position);
		owner.position = new Vector3(-2, 1, 0);
		// Status above 1 is clamped to a width of 100.
		bar.Status = 3f;
		// Still shown 3.7 s after Display and hidden by 4.1 s; it follows its owner meanwhile.
		Run(3.6f);
		Art.Near(bar.transform.position, owner.position);
		Assert.Equal(100f, top.GetUntrimmedBounds().size.x, 3);
		Assert.True(top.gameObject.activeSelf);
		Run(0.4f);
		Assert.False(top.gameObject.activeSelf || bg.gameObject.activeSelf);
	}

	[Fact]
	public void WandBarRechargesWithItsColourAndDrainsToZero() {
		var box = new GameObject("box");
		var r = box.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("box"));
		var w = new GameObject("wand").AddComponent<WandBarProto>();
		w.wandBarBox = box;
		var k = SingletonPersistent<Constants>.Instance;
		// Colour applies at once and size on the next frame: 0.5 × 65 = 32.5 wide, placed at minus
		// half that width.
		w.Recharge(MagicColor.Blue, 0.5f);
		Assert.Equal(k.GetMagicColor(MagicColor.Blue), r.material.color);
		Host.Frame(0.02f);
		Assert.Equal(32.5f, box.transform.localScale.x, 3);
		Assert.Equal(-16.25f, box.transform.localPosition.x, 3);
		Run(1f);
		// Charge drains from 0.5 to about 0.24 in one second.
		Assert.InRange(w.Charge, 0.23f, 0.25f);
		// Without an amount the bar refills to 1 and takes the new colour.
		w.Recharge(MagicColor.Green);
		Assert.Equal(1f, w.Charge);
		Assert.Equal(k.GetMagicColor(MagicColor.Green), r.material.color);
		// From full it is empty within 4.1 s and the box shrinks to width 0.
		Run(4.1f);
		Assert.Equal(0f, w.Charge);
		Assert.Equal(0f, box.transform.localScale.x);
	}

	[Fact]
	public void CameraAdjustByAspectWidensTheViewOnlyOnNarrowScreens() {
		var k = SingletonPersistent<Constants>.Instance;
		k.minimumScreenAspectWidth = 3;
		k.minimumScreenAspectHeight = 2;
		var go = new GameObject("cam");
		var cam = go.AddComponent<Camera>();
		// The camera covers half the screen's width.
		cam.rect = new Rect(0, 0, 0.5f, 1);
		go.AddComponent<CameraAdjustByAspect>();
		// With the default screen the camera is 800 pixels wide and the field of view is 38.
		Assert.Equal(38f, cam.fieldOfView, 3);
		Assert.Equal(800f, cam.pixelRect.width);
		void Fit(int width, bool ortho) {
			Screen.width = width;
			cam.orthographic = ortho;
			// Re-enabling makes the component adjust again for the new width.
			go.SetActive(false);
			go.SetActive(true);
		}
		Fit(600, false);
		// At width 600 the camera is 300 pixels wide, narrower than 3:2 allows: the field of view
		// grows by 1.2 to 45.6 and the orthographic size to 1.2, while at 1000 the size stays 1.
		Assert.Equal(45.6f, cam.fieldOfView, 3);
		Fit(600, true);
		Assert.Equal(1.2f, cam.orthographicSize, 3);
		Fit(1000, true);
		Assert.Equal(1f, cam.orthographicSize, 3);
	}

	static Performance Perf(AbracatapraQuality q) {
		var g = new GameObject("perf");
		// Inactive while quality is set, so activation starts the component with it in place.
		g.SetActive(false);
		var p = g.AddComponent<Performance>();
		p.quality = q;
		g.SetActive(true);
		return p;
	}

	[Fact]
	public void PerformancePicksSettingsByQualityAndDeviceType() {
		var cases = new[] {
			(HI, Unknown, true), (LO, Desktop, false), (AUTO, Desktop, true), (AUTO, Console, false) };
		foreach (var (q, d, hi) in cases) {
			// Reset between cases so each Performance is the only one.
			Host.Reset();
			SystemInfo.deviceType = d;
			var p = Perf(q);
			Assert.Same(hi ? p.hiSettings : p.loSettings, p.settings);
		}
		// A second Performance without a reset ends up destroyed.
		Assert.True(Perf(HI) == null);
	}

	[Fact]
	public void PerformanceShowsFpsAndJudgesFrameRateAgainstTheTarget() {
		var gm = Art.GM();
		var p = Perf(HI);
		Host.Frame(0.02f);
		// The label's second number follows the last frame: 1 / 0.02 = 50, later 1 / 0.04 = 25.
		Assert.Equal("FPS: 0, 50", GUILayout.Labels.Single());
		Assert.True(p.IsSolidFrameRate);
		Host.Frame(0.1f);
		Run(0.44f, 0.04f);
		Assert.Equal("FPS: 10, 25", GUILayout.Labels.Single());
		Assert.False(p.IsSolidFrameRate);
		// Lowering the target to 30 makes the rate solid again, and hiding FPS removes the label.
		gm.targetFrameRate = 30;
		p.showFPS = false;
		Host.Frame(0.04f);
		Assert.True(p.IsSolidFrameRate);
		Assert.Empty(GUILayout.Labels);
	}

	static SocialFB Fb(int age) {
		// Age is saved before the component exists, since it decides whether init starts.
		SingletonPersistent<PlayerData>.Instance.SavedData.age = age;
		return new GameObject("fb").AddComponent<SocialFB>();
	}

	[Fact]
	public void SocialFBInitsRunsQueuedCallsOnceLogsInWithProfileAndLogsOut() {
		var fb = Fb(20);
		int runs = 0, updates = 0;
		System.Action f = () => runs++;
		// The same action queued twice runs once when init completes on the next frame; after that
		// actions run immediately.
		fb.InvokeNowOrOnInitialize(f);
		fb.InvokeNowOrOnInitialize(f);
		Assert.Equal(0, runs);
		Host.Frame(0.02f);
		Assert.Equal(1, runs);
		fb.InvokeNowOrOnInitialize(f);
		Assert.Equal(2, runs);
		fb.onProfileUpdate += () => updates++;
		FB.LocalUserName = "Ada Lovelace";
		// Login takes the first word of the user name and loads a picture, with three profile
		// updates by then; logging out clears both and fires a fourth.
		fb.LogInRead();
		Run(0.1f);
		Assert.True(fb.FBIsLoggedIn);
		Assert.Equal("Ada", fb.ProfileFirstName);
		Assert.NotNull(fb.ProfilePic);
		Assert.Equal(3, updates);
		fb.LogOut();
		Assert.False(fb.FBIsLoggedIn);
		Assert.Null(fb.ProfilePic);
		Assert.Equal("", fb.ProfileFirstName);
		Assert.Equal(4, updates);
	}

	[Fact]
	public void SocialFBWaitsWithInitForAnInvalidAgeUntilAsked() {
		var fb = Fb(10);
		int runs = 0;
		fb.InvokeNowOrOnInitialize(() => runs++);
		Run(0.1f);
		Assert.Equal(0, runs);
		// At age 10 nothing ran after 0.1 s; reading FBIsLoggedIn starts init, which then runs the
		// queued action.
		Assert.False(fb.FBIsLoggedIn);
		Assert.Equal(1, runs);
	}

	[Fact]
	public void SocialFBPostScreenshotAsksForPublishPermissionFirst() {
		var fb = Fb(20);
		Host.Frame(0.02f);
		fb.LogInRead();
		// Read login alone grants no publish permission; PostScreenshot obtains it before posting
		// and reports one result without error.
		Assert.False(fb.HasPublishPermission());
		var got = new System.Collections.Generic.List<IResult>();
		fb.PostScreenshot(new Texture2D(4, 4), "hi", got.Add);
		Assert.True(fb.HasPublishPermission());
		Assert.Null(got.Single().Error);
	}
}
