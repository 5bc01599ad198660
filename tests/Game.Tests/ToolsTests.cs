/*
 * Tests for effect components, editor tools and utilities, run against a stepped engine loop.
 * ToolsTests builds objects with Obj and Add and fires context-menu methods by reflection through
 * Menu. ToolsSceneTests reuses those static helpers while running on the title scene that
 * SceneTest provides. Time passes only through EngineLoop.Step, and the lifetime assertions place
 * one second at roughly 30 steps. xUnit builds a new instance for each test, so the constructor's
 * resets run before every ToolsTests test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The effect components, editor tools and utilities. Components are set up as a prefab or scene carries them: an
// object made inactive, its inspector values set, then activated. Context menus run as the editor runs them.
public class ToolsTests
{
	/// <summary>
	/// Each test starts from a fresh loop. The static load-level hook and click event are cleared
	/// so a handler added by one test, such as the OnMenuBtn handler in
	/// GeneratedCollectionButtonsSendTheirLetter, cannot fire in another.
	/// </summary>
	public ToolsTests()
	{
		EngineLoop.Reset();
		EngineLoop.LoadLevelHandler = null;
		MenuBtn.OnMenuBtn = null;
	}

	/// <summary>
	/// The active state is set before parenting. Passing active false gives an object whose added
	/// components do not wake until the test has filled in their fields and calls SetActive(true).
	/// </summary>
	internal static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.parent = parent;
		return go;
	}

	internal static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>
	/// Reads each ContextMenu attribute's first constructor argument and invokes the first method
	/// whose menu path matches item exactly, with no arguments. Reflection does not return private
	/// methods declared on base classes, so only those of the target's own type, or inherited
	/// public ones, can match. An unmatched name throws, so a renamed menu item fails the test
	/// rather than passing silently.
	/// </summary>
	internal static void Menu(object target, string item)
	{
		foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			foreach (CustomAttributeData a in m.CustomAttributes)
				if (a.AttributeType == typeof(ContextMenu) && (string)a.ConstructorArguments[0].Value == item) { m.Invoke(target, null); return; }
		throw new ArgumentException("no context menu " + item);
	}

	/// <summary>
	/// Both keys have tangents equal to the slope, so the curve is the straight line from (0,0) to
	/// (1,to). For example, Line(3) gives 1.5 at 0.5.
	/// </summary>
	static AnimationCurve Line(float to) { return new AnimationCurve(new Keyframe(0f, 0f, to, to), new Keyframe(1f, to, to, to)); }
	/// <summary>
	/// Unity's Vector3 == compares approximately, so float rounding in transforms does not fail the
	/// check. The message shows both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

	[Fact]
	public void MotionComponentsFollowTheirBoneTheRootOrAFixedRotation()
	{
		// The rig is turned 90 degrees so that copying the rig's rotation can be told apart from
		// keeping the identity rotation.
		Transform rig = Obj("Rig").transform;
		rig.rotation = Quaternion.Euler(0f, 90f, 0f);
		Transform hand = Obj("Hand", Obj("Bip", rig).transform).transform;
		hand.localPosition = new Vector3(1f, 2f, 0f);
		AttachToBoneOnEnable attach = Add<AttachToBoneOnEnable>("Attach", rig);
		FollowBonePosition follow = Add<FollowBonePosition>("Follow", rig);
		// Both components look up the bone by a path relative to their parent, the rig.
		attach.boneName = follow.boneName = "Bip/Hand";
		FollowRootRotation turn = Add<FollowRootRotation>("Turn", hand);
		// Turn starts with its own 30-degree tilt under the hand. The assertion below shows the
		// tilt is replaced by the rig's world rotation.
		turn.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
		FixedRotation fix = Add<FixedRotation>("Fix", rig);
		AutoRotate spin = Add<AutoRotate>("Spin");
		spin.speed = 10f;
		EngineLoop.Step(3);
		// The hand moves after the components have started. Follow still matches afterwards, so it
		// tracks the bone on every step, while Attach keeps up by being reparented.
		hand.position += Vector3.up;
		EngineLoop.Step(1);
		Assert.Same(hand, attach.transform.parent);
		Near(hand.position, attach.transform.position);
		Near(hand.position, follow.transform.position);
		Assert.True(rig.rotation == turn.transform.rotation);
		Assert.True(Quaternion.identity == fix.transform.rotation);
		// Four steps in all at speed 10 give 40 degrees. The angle grows by speed on each step.
		Assert.Equal(40f, spin.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void DelayedSpawnReplacesItsPlaceholderAndDestroyAfterEndsItsObject()
	{
		GameObject prefab = new GameObject("Spark");
		// Registering the prefab under a resource path lets Resources.Load return it.
		EngineLoop.RegisterPrefab("fx/Spark", prefab);
		Transform holder = Obj("Holder").transform;
		GameObject place = Obj("Place", holder, false);
		place.transform.position = new Vector3(1f, 2f, 3f);
		InstantiateDelayed spawn = place.AddComponent<InstantiateDelayed>();
		spawn.obj = Resources.Load("fx/Spark");
		spawn.time = 0.5f;
		place.SetActive(true);
		DestroyAfter life = Add<DestroyAfter>("Life");
		life.lifeTime = 1f;
		EngineLoop.Step(12);
		// After 12 steps the half-second delay has not run out, so the placeholder is still the
		// holder's first child.
		Assert.Same(place.transform, holder.GetChild(0));
		EngineLoop.Step(16);
		// By 28 steps the placeholder is destroyed and its clone takes its parent and position.
		// DestroyAfter, with a one-second life, is still alive and ends by step 33.
		Assert.True(place == null && life != null);
		Assert.Equal("Spark(Clone)", holder.GetChild(0).name);
		Near(new Vector3(1f, 2f, 3f), holder.GetChild(0).position);
		EngineLoop.Step(5);
		Assert.True(life == null);
	}

	[Fact]
	public void ScreenFittersSizeTheUiAndTheKeptRootRefitsAfterALevelLoad()
	{
		string loaded = null;
		// The hook records the requested level name so the test can check that a load was asked
		// for.
		EngineLoop.LoadLevelHandler = n => loaded = n;
		GameObject ui = Obj("UI Root", null, false);
		UIRoot root = ui.AddComponent<UIRoot>();
		UpdateUIRoot update = ui.AddComponent<UpdateUIRoot>();
		ui.AddComponent<DontDestroyOnLoad>();
		ResizeUI resize = Add<ResizeUI>("Panel", ui.transform);
		GameObject other = Obj("Other");
		ui.SetActive(true);
		EngineLoop.Step(1);
		// One step after waking, UpdateUIRoot sets the height to 854. The panel's scale is 1.5 ×
		// 480 / 854, about 0.843, on x and y.
		Assert.Equal(854, root.manualHeight);
		Vector3 fitted = new Vector3(1.5f * 480f / 854f, 1.5f * 480f / 854f, 1f);
		Near(fitted, resize.transform.localScale);
		root.manualHeight = 720;
		// The load destroys the object that is not kept, but the kept root's height stays 720
		// until the next step refits it.
		Application.LoadLevel("title");
		Assert.True(other == null && loaded == "title" && root.manualHeight == 720);
		EngineLoop.Step(1);
		Assert.Equal(854, root.manualHeight);
		root.manualHeight = 1;
		update.mode = UpdateUIRoot.Mode.Fit;
		// In Fit mode the menu item refits at once, without a step.
		Menu(update, "Update root");
		Assert.Equal(854, root.manualHeight);
	}

	[Fact]
	public void ParticleComponentsSwitchEmissionAndLetDetachedSystemsPlayOut()
	{
		Transform rig = Obj("Rig").transform;
		GameObject fx = Obj("Fx", rig, false);
		ParticleSystem trail = Add<ParticleSystem>("Trail", fx.transform);
		ParticleSystem glow = Add<ParticleSystem>("Glow", fx.transform);
		trail.enableEmission = glow.enableEmission = false;
		ParticlesOnEnable onEnable = fx.AddComponent<ParticlesOnEnable>();
		onEnable.ps = new ParticleSystem[] { trail, glow };
		// The flag array has only one entry, so only the trail is moved under a new parent on the
		// rig. The glow stays under Fx.
		onEnable.attachOnRoot = new bool[] { true };
		fx.SetActive(true);
		EngineLoop.Step(1);
		Assert.True(trail.enableEmission && glow.enableEmission);
		Assert.Same(onEnable.psParent.transform, trail.transform.parent);
		Assert.Same(rig, onEnable.psParent.transform.parent);
		Assert.Same(fx.transform, glow.transform.parent);
		fx.SetActive(false);
		// Disabling Fx stops emission at once, with no step needed.
		Assert.False(trail.enableEmission || glow.enableEmission);
		fx.SetActive(true);
		Object.Destroy(fx);
		EngineLoop.Step(1);
		// Destroying Fx takes the glow with it. The detached trail survives with emission off,
		// lasts past 56 steps and is gone by 66.
		Assert.True(glow == null && trail != null && !trail.enableEmission);
		EngineLoop.Step(55);
		Assert.True(trail != null);
		EngineLoop.Step(10);
		Assert.True(trail == null);

		GameObject burstGo = Obj("Burst", null, false);
		ParticleSystem burst = burstGo.AddComponent<ParticleSystem>();
		PlayParticleSystem play = burstGo.AddComponent<PlayParticleSystem>();
		Material shared = new Material((Shader)null);
		burst.renderer.sharedMaterial = shared;
		burstGo.AddComponent<SetRenderQueue>().renderQueue = 3100;
		burstGo.SetActive(true);
		// Activation alone does not start the burst. The Play menu item does.
		Assert.False(burst.enableEmission || burst.isPlaying);
		Menu(play, "Play");
		Assert.True(burst.enableEmission && burst.isPlaying);
		EffectParticle effect = Add<EffectParticle>("Boost");
		// The null entry does not stop enable(false) from switching off the real system.
		effect.particleSystems = new ParticleSystem[] { burst, null };
		effect.enable(false);
		Assert.False(burst.enableEmission);
		EngineLoop.Step(1);
		Material own = burst.renderer.sharedMaterial;
		// After a step the renderer holds its own material with queue 3100, while the shared
		// material keeps 2000. That material is destroyed with the object two steps after Destroy.
		Assert.Equal(new int[] { 3100, 2000 }, new int[] { own.renderQueue, shared.renderQueue });
		Object.Destroy(burstGo);
		EngineLoop.Step(2);
		Assert.True(own == null);
	}

	[Fact]
	public void SpriteCurveAnimationStepsThroughThePrefixedFramesAndHoldsOrLoops()
	{
		UIAtlas atlas = Add<UIAtlas>("Atlas");
		// The sprites are listed out of order and include one without the prefix. Only the coin_
		// sprites become frames.
		foreach (string n in new string[] { "coin_2", "star", "coin_0", "coin_1" })
			atlas.spriteList.Add(new UISpriteData { name = n });
		UISprite[] sprites = new UISprite[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = Obj("Anim" + i, null, false);
			sprites[i] = go.AddComponent<UISprite>();
			sprites[i].atlas = atlas;
			AnimationSpriteWithCurve anim = go.AddComponent<AnimationSpriteWithCurve>();
			anim.curve = Line(3f);
			anim.time = 1f;
			anim.namePrefix = "coin_";
			anim.loop = i == 1;
			go.SetActive(true);
		}
		// At 15 steps, half of the one-second time, Line(3) gives 1.5 and selects coin_1.
		EngineLoop.Step(15);
		Assert.Equal("coin_1", sprites[0].spriteName);
		// At 45 steps the non-looping sprite holds the curve end and shows the last frame, coin_2.
		// The looping one wraps to half its time and shows coin_1 again.
		EngineLoop.Step(30);
		Assert.Equal("coin_2", sprites[0].spriteName);
		Assert.Equal("coin_1", sprites[1].spriteName);
	}

	[Fact]
	public void VertexLitTweensDriveTheTextureMaterial()
	{
		GameObject go = Obj("Lit", null, false);
		Material mat = new Material((Shader)null);
		go.AddComponent<UITexture>().material = mat;
		TweenVertexLitColor color = go.AddComponent<TweenVertexLitColor>();
		color._curve = Line(1f);
		color._duration = 1f;
		color.mainColorEnd = Color.white;
		color.specColorEnd = Color.red;
		color.shininessEnd = 1.4f;
		go.SetActive(true);
		EngineLoop.Step(1);
		Assert.Equal(0.1f, mat.GetFloat("_Shininess"));
		EngineLoop.Step(33);
		// After 34 steps in all, the one-second tween has reached every end value and disabled
		// itself.
		Assert.Equal(new object[] { Color.white, Color.red, 1f, false }, new object[] { mat.GetColor("_Color"), mat.GetColor("_SpecColor"), mat.GetFloat("_Shininess"), color.enabled });
		// A zero duration applies the given values immediately.
		TweenVertexLitColor.Begin(go, 0f, Color.gray, Color.black, 0.5f);
		Assert.True(Color.gray == mat.GetColor("_Color") && mat.GetFloat("_Shininess") == 0.5f);

		mat.SetColor("_Emission", Color.white);
		TweenVertexLitEmissive emissive = TweenVertexLitEmissive.Begin(go, 0.5f, Color.red);
		EngineLoop.Step(1);
		// One step into the half-second tween, green has only begun to fall from white toward red.
		Assert.InRange(mat.GetColor("_Emission").g, 0.8f, 0.99f);
		EngineLoop.Step(16);
		// Seventeen steps finish the tween, and it disables itself.
		Assert.True(Color.red == mat.GetColor("_Emission") && !emissive.enabled);
	}

	[Fact]
	public void LabelToolsFindAndRefontLabelsAndShiftTheirDepths()
	{
		UIFont bmp = Add<UIFont>("Bmp"), bmp2 = Add<UIFont>("Bmp2");
		Font ttf = new Font(), ttf2 = new Font();
		GameObject panel = Obj("Panel", null, false);
		UILabel[] l = new UILabel[4];
		for (int i = 0; i < l.Length; i++)
			l[i] = Add<UILabel>("Label" + i, panel.transform, i < 3);
		l[0].bitmapFont = bmp;
		l[1].trueTypeFont = ttf;
		l[2].bitmapFont = bmp2;
		l[3].trueTypeFont = ttf2;
		AddDepth depth = panel.AddComponent<AddDepth>();
		depth.addDepth = 5;
		panel.SetActive(true);

		ActiveComponentFinder finder = Add<ActiveComponentFinder>("Finder");
		finder.isSpriteFont = true;
		Menu(finder, "Find UILabel");
		// Sprite-font mode finds the labels with bitmap fonts. In TTF mode only Label1 is found,
		// because Label3 is inactive.
		Assert.Equal(new UILabel[] { l[0], l[2] }, finder.objects);
		finder.isSpriteFont = false;
		Menu(finder, "Find UILabel");
		Assert.Equal(new UILabel[] { l[1] }, finder.objects);

		FontTweaker tweaker = Add<FontTweaker>("Tweaker");
		tweaker.labels = l;
		tweaker.fromFont = bmp;
		tweaker.toFont = bmp2;
		tweaker.fromFont_ttf = ttf;
		tweaker.toFont_ttf = ttf2;
		Menu(tweaker, "change font");
		Menu(tweaker, "change ttf font");
		// Each mapping changes only labels on the from font. Label2 already used Bmp2.
		Assert.Equal(new Object[] { bmp2, ttf2, bmp2 }, new Object[] { l[0].bitmapFont, l[1].trueTypeFont, l[2].bitmapFont });

		UpdateLabelFonts update = Add<UpdateLabelFonts>("Fonts");
		update.fromFont = ttf2;
		update.targetFont = ttf;
		Menu(update, "update Label Fonts");
		// Label1 goes back to ttf, but inactive Label3 keeps ttf2.
		Assert.Equal(new Object[] { ttf, ttf2 }, new Object[] { l[1].trueTypeFont, l[3].trueTypeFont });

		Menu(depth, "Add Depth");
		depth.AD(2);
		// Every label ends at 0 + 5 from the menu item + 2 from AD, which is 7.
		Assert.All(l, x => Assert.Equal(7, x.depth));
	}

	[Fact]
	public void SpriteLayoutToolsMoveScaleIntoWidgetsAndAnchorChildrenToTheirParentRect()
	{
		GameObject scaled = Obj("Scaled");
		scaled.transform.localScale = new Vector3(2f, 0.5f, 1f);
		UISprite s = Add<UISprite>("Sprite", scaled.transform);
		s.transform.localPosition = new Vector3(10f, 10f, 0f);
		UILabel label = Add<UILabel>("Label", scaled.transform);
		label.fontSize = 20;
		Menu(scaled.AddComponent<ScaleSprite>(), "Scale");
		// Scale moves the parent's (2, 0.5) scale into the children. Position (10,10) becomes
		// (20,5), the default 100 × 100 size becomes 200 × 50, font 20 becomes 40, and the parent
		// returns to scale one.
		Near(new Vector3(20f, 5f, 0f), s.transform.localPosition);
		Assert.Equal(new int[] { 200, 50, 40 }, new int[] { s.width, s.height, label.fontSize });
		Near(Vector3.one, scaled.transform.localScale);
		// Away from the origin the children keep their place in the object.
		GameObject moved = Obj("Moved");
		moved.transform.position = new Vector3(100f, 50f, 0f);
		moved.transform.localScale = new Vector3(2f, 0.5f, 1f);
		s = Add<UISprite>("Sprite", moved.transform);
		s.transform.localPosition = new Vector3(10f, 10f, 0f);
		Menu(moved.AddComponent<ScaleSprite>(), "Scale");
		// World position is kept: 100 + 10 × 2 = 120 and 50 + 10 × 0.5 = 55.
		Near(new Vector3(120f, 55f, 0f), s.transform.position);

		UIAtlas a = Add<UIAtlas>("A"), b = Add<UIAtlas>("B"), x = Add<UIAtlas>("X");
		SpriteTweaker tweaker = Add<SpriteTweaker>("Tweaker");
		UISprite parent = Add<UISprite>("Parent", tweaker.transform);
		parent.width = 200;
		parent.atlas = a;
		UISprite child = Add<UISprite>("Child", parent.transform);
		child.transform.localPosition = new Vector3(50f, 0f, 0f);
		child.height = 50;
		child.atlas = b;
		child.leftAnchor.absolute = 15;
		label = Add<UILabel>("Label", tweaker.transform);
		Menu(tweaker, "Set Anchor");
		// Set Anchor doubles the absolute offset from 15 to 30.
		Assert.Equal(new int[] { 30, 32 }, new int[] { child.leftAnchor.absolute, label.fontSize });
		tweaker.fromAtlas = a;
		tweaker.toAtlas = x;
		Menu(tweaker, "Set Atlas");
		// Only sprites on the from-atlas change, so the child keeps B.
		Assert.Equal(new UIAtlas[] { x, b }, new UIAtlas[] { parent.atlas, child.atlas });
		tweaker.sprList = new List<UISprite> { parent, child };
		tweaker.findAtlas = b;
		Menu(tweaker, "Find Atlas");
		// Find Atlas narrows the list to the sprites using findAtlas.
		Assert.Equal(new UISprite[] { child }, tweaker.sprList);
		Menu(tweaker, "Auto Anchor Children");
		Assert.Same(parent.transform, child.topAnchor.target);
		// The child is 100 wide at x 50 inside a parent 200 × 100, so its left edge at 0 gives (0
		// + 100) / 200 = 0.5 and its right edge at 100 gives 1. Its height of 50 puts its top at
		// 25, giving 0.75, and its bottom at 0.25.
		Assert.Equal(new float[] { 0.5f, 1f, 0.75f, 0.25f }, new float[] { child.leftAnchor.relative, child.rightAnchor.relative, child.topAnchor.relative, child.bottomAnchor.relative });
		Assert.Equal(0, child.leftAnchor.absolute + child.rightAnchor.absolute + child.topAnchor.absolute + child.bottomAnchor.absolute);
		// The parent stays unanchored because its own parent has no widget.
		Assert.Null(parent.leftAnchor.target);
	}

	[Fact]
	public void SceneWideToolsRescaleButtonsAndRenameMeshObjects()
	{
		UIButtonScale shown = Add<UIButtonScale>("Btn"), hidden = Add<UIButtonScale>("Hidden", null, false);
		ChangeAllUIButtonScale change = Add<ChangeAllUIButtonScale>("Scaler");
		Menu(change, "update UI Button Scale");
		Near(Vector3.one, shown.hover);
		// Active buttons get hover 1 and pressed 0.95. The inactive one keeps its hover of 1.1.
		Near(new Vector3(0.95f, 0.95f, 0.95f), shown.pressed);
		Near(new Vector3(1.1f, 1.1f, 1.1f), hidden.hover);

		Mesh rock = new Mesh();
		MeshFilter f0 = Add<MeshFilter>("Tile0"), f1 = Add<MeshFilter>("Tile1");
		f0.sharedMesh = rock;
		f1.sharedMesh = new Mesh();
		ChooseMesh choose = Add<ChooseMesh>("Chooser");
		choose.from = rock;
		// This name is ChooseMesh's own field, not the object's name. The Chooser object keeps its
		// name, as the assertion below shows.
		choose.name = "Rock";
		choose.meshes = new List<MeshFilter> { f0, f1 };
		Menu(choose, "Choose");
		// Only the filter using the from-mesh is renamed.
		Assert.Equal(new string[] { "Rock", "Tile1", "Chooser" }, new string[] { f0.gameObject.name, f1.gameObject.name, choose.gameObject.name });

		// ApplyPrefabs only holds its list for the editor: a copy of its object still refers to the same prefabs.
		ApplyPrefabs apply = Add<ApplyPrefabs>("Apply");
		apply.prefabs = new GameObject[] { f0.gameObject };
		Assert.Same(f0.gameObject, ((GameObject)Object.Instantiate(apply.gameObject)).GetComponent<ApplyPrefabs>().prefabs[0]);
	}

	[Fact]
	public void GeneratedCollectionButtonsSendTheirLetter()
	{
		GameObject template = new GameObject("Comp");
		Add<UILabel>("Label", template.transform);
		EngineLoop.RegisterPrefab("ui/Comp", template);
		// The template carries a MenuBtn, so each generated copy is a button.
		template.AddComponent<MenuBtn>().AudioClipName = "";
		GenCollectionItems gen = Add<GenCollectionItems>("Grid");
		gen.gen = template;
		Menu(gen, "gen");
		// The editor saves what it generated with the scene: the buttons wake when the scene loads.
		gen = ((GameObject)Object.Instantiate(gen.gameObject)).GetComponent<GenCollectionItems>();
		// The generator made 15 children, named with the template name and a letter, each with a
		// label.
		Assert.Equal(15, gen.transform.childCount);
		Transform last = gen.transform.GetChild(14);
		Assert.Equal("Comp_W Component W", last.name + " " + last.GetComponentInChildren<UILabel>().text);
		object sent = null;
		MenuBtn.OnMenuBtn += (type, prm) => sent = prm;
		// A click on a generated button sends its letter as the parameter of the static OnMenuBtn
		// event.
		last.gameObject.SendMessage("OnClick");
		Assert.Equal("W", sent);
		Assert.Equal("Comp_H", gen.transform.GetChild(0).name);
	}

	[Fact]
	public void AudioContainerMenusListTheClipsUnderTheirNames()
	{
		GameObject go = Obj("Audio", null, false);
		AudioContainer audio = go.AddComponent<AudioContainer>();
		AudioClip jump = new AudioClip { name = "tools_jump" }, theme = new AudioClip { name = "tools_theme" };
		audio.d_audioList.Add(jump);
		audio.d_musicList.Add(theme);
		Menu(audio, "Input All Audios");
		// Input All Audios empties both editor lists into the container's entries.
		Assert.Empty(audio.d_audioList.Concat(audio.d_musicList));
		audio.list_sfxList[0].ID = "renamed";
		// Reset All Names sets each entry's ID back to its clip name, so "renamed" no longer finds
		// anything.
		Menu(audio, "Reset All Names");
		// The lookups below resolve only after the container has woken.
		go.SetActive(true);
		Assert.Same(jump, AudioContainer.getAudioClip("tools_jump"));
		Assert.Same(theme, AudioContainer.getMusic("tools_theme"));
		Assert.Null(AudioContainer.getAudioClip("renamed"));
	}

	[Fact]
	public void MeshVertsRestoresTheVerticesACutChanged()
	{
		Mesh mesh = new Mesh();
		Vector3[] verts = { new Vector3(0f, 0f, -2f), new Vector3(1f, 0f, 2f) };
		mesh.vertices = verts;
		GameObject tile = Obj("I-Tile");
		MeshFilter filter = Add<MeshFilter>("Mesh", tile.transform);
		filter.sharedMesh = mesh;
		// A cut of 0.5 halves the far vertex's z from 2 to 1 on the filter's own mesh and adds
		// MeshVerts.
		RoadCell.cutMesh(tile, 0.5f);
		Assert.Equal(1f, filter.mesh.vertices[1].z);
		Menu(filter.GetComponent<MeshVerts>(), "restore");
		Assert.Equal(verts, filter.mesh.vertices);
		// After restore, both the filter's mesh and the shared mesh hold the first vertices.
		Assert.Equal(verts, mesh.vertices);
	}

	[Fact]
	public void TeaDecryptsWhatItEncryptedUnderAnMd5KeyWithArrayHelperPadding()
	{
		string key = new clsMd5().Encrypt("install-id");
		// The MD5 helper returns a 47-character string, which is used directly as the TEA key.
		Assert.Equal(47, key.Length);
		TEA tea = new TEA();
		string secret = tea.Encrypt("gold=1500;gems=3", key);
		// The 16-character plaintext encrypts to 32 lowercase hex characters.
		Assert.Matches("^[0-9a-f]{32}$", secret);
		Assert.Equal("gold=1500;gems=3", tea.Decrypt(secret, key));
		// The odd-length and non-ASCII inputs both round-trip.
		Assert.Equal("odd", tea.Decrypt(tea.Encrypt("odd", key), key));
		Assert.Equal("café 한글", tea.Decrypt(tea.Encrypt("café 한글", key), key));
		// A key from a different id does not recover the plaintext.
		Assert.NotEqual("gold=1500;gems=3", tea.Decrypt(secret, new clsMd5().Encrypt("other-id")));
		// ArrayHelper pads TEA's blocks; its other helpers compare and shorten arrays.
		Assert.True(ArrayHelper.AreEqual(new object[] { 1, "a" }, new object[] { "1", "a" }));
		Assert.False(ArrayHelper.AreEqual(new object[] { 1 }, new object[] { 1, 2 }));
		// RemoveElement drops index 1 and returns an int array.
		Assert.Equal(new int[] { 1, 3 }, (int[])ArrayHelper.RemoveElement(new int[] { 1, 2, 3 }, 1));
	}

	public class Totals
	{
		/// <summary>
		/// The empty dictionary checks that an empty dictionary loads back empty. The field after
		/// the dictionaries checks that reading continues past them.
		/// </summary>
		public SerializableDictionary<GameSessionDataType, int> total = new SerializableDictionary<GameSessionDataType, int>(), empty = new SerializableDictionary<GameSessionDataType, int>();
		public SerializableDictionary<GameSessionDataType, DateTime> dates = new SerializableDictionary<GameSessionDataType, DateTime>();
		public int after;
	}

	[Fact]
	public void SerializableDictionariesRoundTripThroughTheSaveFile()
	{
		Totals saved = new Totals { after = 9 };
		saved.total[GameSessionDataType.Distance] = 5;
		saved.total[GameSessionDataType.GoldPicked] = 120;
		saved.dates[GameSessionDataType.Draw] = new DateTime(2014, 3, 1, 12, 0, 0);
		ESXMLSerializer.Serialize("totals", saved);
		// Whitespace between tags is stripped, so the item's key and value elements match
		// regardless of indentation.
		Assert.Contains("<item><key><GameSessionDataType>Distance</GameSessionDataType></key><value><int>5</int></value></item>",
			System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(LocalSaveConfig.GetSavePath("totals")), @">\s+<", "><"));
		Totals loaded = ESXMLSerializer.Deserialize<Totals>("totals");
		Assert.Equal(saved.total, loaded.total);
		Assert.Equal(saved.dates, loaded.dates);
		Assert.True(loaded.empty.Count == 0 && loaded.after == 9);
	}
}

// The tools that work on the title scene's controllers and views.
public class ToolsSceneTests : SceneTest
{
	[Fact]
	public void AccountDevelopmentMenusShowAndDeleteTheSaveFiles()
	{
		AccountController account = AccountController.GetInstance();
		// Saving first ensures all three save files exist before the menus run.
		account.saveLocalData();
		ToolsTests.Menu(account, "show owned ids");
		ToolsTests.Menu(account, "show data");
		AccountControllerConfig config = account._config;
		string[] files = { config.fileName, config.radFileName, config.radpFileName };
		Assert.All(files, f => Assert.True(ES2.Exists(LocalSaveConfig.GetSavePath(f), LocalSaveConfig.ES2Config), f));
		// Delete data removes all three files.
		ToolsTests.Menu(account, "delete data");
		Assert.All(files, f => Assert.False(ES2.Exists(LocalSaveConfig.GetSavePath(f), LocalSaveConfig.ES2Config), f));
	}

	[Fact]
	public void RoadDebugMenusInitSwitchAndRebuildTheRoad()
	{
		RoadController road = RoadController.GetInstance();
		road.d_themeName = TitleScene.Theme;
		ToolsTests.Menu(road, "Init");
		Assert.True(road.inited);
		// The random picks may fork the road: cells and queued items then go to both branch queues.
		Func<int> inUse = () => new CellQueue[] { road.MainQueue, road.T1Queue, road.T2Queue }.Sum(q => q._roadCells.FindAll(c => c.inUse).Count);
		int made = inUse();
		ToolsTests.Menu(road, "Switch Theme");
		// Switch Theme queues a tunnel entrance on the queue currently being built: T1 in T-tile
		// mode, otherwise the main queue.
		Assert.Contains((road.IsInTTileMode ? road.T1Queue : road.MainQueue)._creationQueue, q => q.type == RoadCell.cellType.I_Tile_Tunnel_Entrance);
		road.d_toggleGenerateCells();
		EngineLoop.Step(61);
		road.d_toggleGenerateCells();
		int generated = inUse();
		// About 61 steps of generation add between three and six cells.
		Assert.InRange(generated, made + 3, made + 6);
		EngineLoop.Step(60);
		// With generation toggled off, the count stays the same through 60 more steps.
		Assert.Equal(generated, inUse());
		road.d_releaseAllCells();
		Assert.Equal(0, inUse());
		road.cleanup();
		ToolsTests.Menu(road, "Init Async");
		// Init Async does not finish at once. It is done within 30 steps and has cells in use by
		// then.
		Assert.False(road.inited);
		EngineLoop.Step(30);
		Assert.True(road.inited && inUse() > 0);
	}

	[Fact]
	public void CoinSetStretchesItsCoinsAlongTheCellAndBoostAnimationsRunOnlyWhilePlaying()
	{
		GameObject set = ToolsTests.Obj("CoinSet", null, false);
		CoinSetController coins = set.AddComponent<CoinSetController>();
		coins.coins = new CoinController[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject coin = ToolsTests.Obj("Coin" + i, set.transform);
			coin.AddComponent<MeshRenderer>();
			coins.coins[i] = coin.AddComponent<CoinController>();
			// The coins start at local z 0, 1 and 2, each at height 2.
			coin.transform.localPosition = new Vector3(0f, 2f, i);
		}
		set.SetActive(true);
		coins.init(new RoadCell { zScale = 0.5f });
		// A zScale of 0.5 puts the third coin at z 2.75.
		Assert.Equal(2.75f, coins.coins[2].transform.localPosition.z, 4);
		coins.init(new RoadCell { zScale = 1f });
		// A zScale of 1 brings it back to 2, so init works from the coins' first positions rather
		// than from the stretched ones.
		Assert.Equal(2f, coins.coins[2].transform.localPosition.z, 4);
		coins.jumpHeight = 2f;
		ToolsTests.Menu(coins, "height");
		// With jumpHeight 2, the height menu item puts the first coin at world y 3.
		Assert.Equal(3f, coins.coins[0].transform.position.y, 4);

		GameObject boost = ToolsTests.Obj("BoostFx", null, false);
		Animation anim = boost.AddComponent<Animation>();
		boost.AddComponent<BoostAnimationsController>();
		boost.SetActive(true);
		EngineLoop.Step(1);
		// The animation stays disabled outside the playing state.
		Assert.False(anim.enabled);
		Click(MenuBtnType.tutorial);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.True(anim.enabled);
		Click(MenuBtnType.game_pause);
		Assert.False(anim.enabled);
	}

	[Fact]
	public void ViewSimMenusFillTheGridsAndTheContainerSwitchesItsViews()
	{
		GameObject view = ToolsTests.Obj("Views", null, false);
		CollectionsViewController collections = view.AddComponent<CollectionsViewController>();
		ComponentsViewController components = view.AddComponent<ComponentsViewController>();
		collections.grid = components.grid = ToolsTests.Add<UIGrid>("Grid", view.transform);
		collections.item = (GameObject)Resources.Load("ui/CollectionsViewController/item");
		components.item = Resources.Load("ui/ComponentsViewController/item");
		ToolsTests.Menu(collections, "S");
		ToolsTests.Menu(components, "S");
		// Both controllers fill the same grid, so the 44 children come from both menu runs
		// together.
		Assert.Equal(44, collections.grid.transform.childCount);
		// Each item's name starts with its number, which is also stored on its view controller.
		Assert.Equal(22, collections.grid.transform.Find("22 Collection_List").GetComponent<CollectionItemViewController>().num);
		Assert.Equal(7, components.grid.transform.Find("7 Item_Component_List").GetComponent<ComponentItemViewController>().num);

		UIViewComponent[] views = new UIViewComponent[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = ToolsTests.Obj("Panel" + i, null, false);
			views[i] = go.AddComponent<UIViewComponent>();
			views[i].belongsView = new List<UIViewType> { UIViewType.Setting };
			go.SetActive(true);
		}
		UIContainer container = ToolsTests.Add<UIContainer>("Container");
		container.components = views;
		// Enable All and Disable All set every listed component's object active or inactive.
		ToolsTests.Menu(container, "Enable All");
		Assert.True(views[0].gameObject.activeSelf && views[1].gameObject.activeSelf);
		ToolsTests.Menu(container, "Disable All");
		Assert.False(views[0].gameObject.activeSelf || views[1].gameObject.activeSelf);
	}
}
