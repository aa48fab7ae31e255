// The host's part: each scene of shared/scenes.md as placeholder objects, with the names, inspector
// fields and button and tween wiring the scripts use.
using UnityEngine;
using static Build;

/// <summary>
/// Builds each scene's object tree by a method registered with Host under the scene's name. Every
/// builder starts with Build.Root, which also makes the camera and sets it as
/// UICamera.currentCamera. It then adds the scene's controller and wires buttons, tweens and scroll
/// bars to its methods by name. TipsScene and InGameScene share World and Player, and
/// CollectionScene and RankingScene share ScrollView. Most scenes add Build's LoadingBar. Positions
/// are UI pixels from the screen centre, which the root scales to world units.
/// </summary>
static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("LoginScene", Login);
		Host.RegisterScene("MenuScene", Menu);
		Host.RegisterScene("LoadingScene", Loading);
		Host.RegisterScene("StoryScene", Story);
		Host.RegisterScene("TipsScene", Tips);
		Host.RegisterScene("InGameScene", InGame);
		Host.RegisterScene("CollectionScene", Collection);
		Host.RegisterScene("RankingScene", Ranking);
	}

	static void Login()
	{
		GameObject root = Root("UI Root");
		LoginControl login = root.AddComponent<LoginControl>();
		LoadingBar(root);
		// Program's tap command finds an active object by name and sends it OnClick, so these
		// object names are also the names typed after "tap".
		Button("FBLoginButton", root, login, "FBLoginButtonOnTouched", 0, -300);
		Button("GuestLoginButton", root, login, "GuestLoginButtonOnTouched", 0, -500);
	}

	static void Menu()
	{
		GameObject root = Root("UI Root");
		MenuController menu = root.AddComponent<MenuController>();
		menu.googleAnalytics = Analytics(root);
		LoadingBar(root);
		// The six main buttons hang under Panel and the eight option buttons under OptionBox, two
		// separate children of the root.
		GameObject panel = Obj("Panel", root);
		Button("PlayButton", panel, menu, "PlayOnClick", 0, 200);
		Button("TipsButton", panel, menu, "TipsOnClick", 0, 50);
		Button("CollectButton", panel, menu, "CollectOnClick", 0, -100);
		Button("RankingButton", panel, menu, "RankingOnClick", 0, -250);
		Button("OptionButton", panel, menu, "OptionOnClick", -300, -700);
		Button("FBButton", panel, menu, "FBOnClick", 300, -700);
		GameObject option = Obj("OptionBox", root);
		Button("SoundOnButton", option, menu, "SoundOnClick", -150, 300);
		Button("SoundOffButton", option, menu, "SoundOffClick", 150, 300);
		Button("TChineseButton", option, menu, "TChineseOnClick", -150, 100);
		// The object is named JapanButton while its method is JapaneseOnClick, and "tap
		// JapanButton" reaches it by the object name.
		Button("JapanButton", option, menu, "JapaneseOnClick", 150, 100);
		Button("SChineseButton", option, menu, "SChineseOnClick", -150, -50);
		Button("EnglishButton", option, menu, "EnglishOnClick", 150, -50);
		Button("CopyrightButton", option, menu, "CopyrightOnClick", 0, -250);
		Button("OptionCloseButton", option, menu, "OptionCloseOnClick", 350, 450);
	}

	static void Loading()
	{
		GameObject root = Root("UI Root");
		LoadingController loading = root.AddComponent<LoadingController>();
		loading.LoadingTime = 3;
		LoadingBar(root);
		Label("HintLabel", root, 0, 200);
		// PreLabel at y -2000 lies below the screen's bottom edge at -960.
		Label("PreLabel", root, 0, -2000);
		GameObject screen = Button("LoadingButton", root, loading, "PressLoading");
		// Build.Button makes a 200 by 100 sprite, and these lines widen it to the full 1080 by
		// 1920 screen.
		screen.GetComponent<UISprite>().width = 1080;
		screen.GetComponent<UISprite>().height = 1920;
	}

	static void Story()
	{
		GameObject root = Root("UI Root");
		StoryController story = root.AddComponent<StoryController>();
		root.AddComponent<AudioSource>();
		// These four textures are only held in the controller's fields and are not attached to any
		// object.
		story.S2BTexture = new Texture2D { name = "Story_s2_bg" };
		story.S7OmiDamange = new Texture2D { name = "Story_s7_omi_damage" };
		story.S8Img = new Texture2D { name = "Story_s8_omi" };
		story.BGTexture = new Texture2D { name = "Story_bg" };

		GameObject bg = Obj("BG", root);
		// BG starts transparent. Its disabled 0.5-second tween from 0 to 1 calls BGShowAlpha.
		Texture(bg, "Story_bg_white").alpha = 0;
		TweenAlpha bgAlpha = Tween<TweenAlpha>(bg, 0.5f, false, story, "BGShowAlpha");
		bgAlpha.from = 0;
		bgAlpha.to = 1;
		Texture(Obj("baseWhite", root), "Story_white");

		GameObject s1 = Obj("S1", root);
		s1.AddComponent<AudioSource>();
		// Talk1's rotation tween starts enabled and Talk2's disabled. Both report to
		// S1TalkOnFinished, tilting to 10 and -10 degrees about z.
		Tween<TweenRotation>(Texture(Obj("S1Talk1", s1, -200, 300), "Story_s1_talk1").gameObject, 0.5f, true, story, "S1TalkOnFinished").to = new Vector3(0, 0, 10);
		Tween<TweenRotation>(Texture(Obj("S1Talk2", s1, 200, 300), "Story_s1_talk2").gameObject, 0.5f, false, story, "S1TalkOnFinished").to = new Vector3(0, 0, -10);
		Tween<TweenPosition>(Texture(Obj("S1OmiWalk", s1, 300, -450), "Story_s1_omi").gameObject, 0.25f, false, story, "S1WalkOnFinished");

		GameObject s2 = Obj("S2", root);
		s2.AddComponent<AudioSource>();
		// The S2 background slides from x -100 to 5 over 1 s, with no callback.
		TweenPosition s2bg = Tween<TweenPosition>(Texture(Obj("S2Bg", s2), "Story_s2_bg0").gameObject, 1, true);
		s2bg.from = new Vector3(-100, 0, 0);
		s2bg.to = new Vector3(5, 0, 0);

		GameObject s3 = Obj("S3", root);
		s3.AddComponent<AudioSource>();
		// The S3 UFO drops from y 900 to 100 over 0.5 s and then calls S2UFOOnFinished.
		TweenPosition ufo = Tween<TweenPosition>(Texture(Obj("S3UFO", s3, 0, 900), "Story_s3_ufo").gameObject, 0.5f, true, story, "S2UFOOnFinished");
		ufo.from = new Vector3(0, 900, 0);
		ufo.to = new Vector3(0, 100, 0);
		// S3Focus's alpha ping-pongs every 0.2 s with no callback.
		Tween<TweenAlpha>(Texture(Obj("S3Focus", s3), "Story_s3_focus").gameObject, 0.2f, true).style = UITweener.Style.PingPong;

		GameObject s4 = Obj("S4", root);
		s4.AddComponent<AudioSource>();
		TweenPosition press = Tween<TweenPosition>(Texture(Obj("S4Enemy", s4), "Story_s4_enemy").gameObject, 0.5f, true, story, "EnemyPressButtonOnFinished");
		press.from = new Vector3(-300, 0, 0);
		Texture(Obj("S4Focus", s4), "Story_s4_focus");

		GameObject s5 = Obj("S5", root);
		s5.AddComponent<AudioSource>();
		s5.AddComponent<AudioSource>();
		TweenPosition s5ufo = Tween<TweenPosition>(Texture(Obj("S5UFO", s5), "Story_s5_ufo").gameObject, 0.5f, true, story, "S5UFOOnFinished");
		s5ufo.from = new Vector3(0, 900, 0);
		// The four lines and gates sit 200 pixels apart, from x -200 to 400. For i = 3, S5Line3 at
		// x 200 gets a 0.6 s tween down to y -400, where S5Gate3 sits, and then calls S5Gate3Open.
		for (int i = 1; i <= 4; i++)
		{
			Tween<TweenPosition>(Texture(Obj("S5Line" + i, s5, -400 + 200 * i, 0), "Story_s5_line").gameObject, 0.2f * i, false, story, "S5Gate" + i + "Open").to = new Vector3(-400 + 200 * i, -400, 0);
			Texture(Obj("S5Gate" + i, s5, -400 + 200 * i, -400), "Story_s5_gate");
		}

		GameObject s6 = Obj("S6", root);
		s6.AddComponent<AudioSource>();
		Tween<TweenPosition>(Texture(Obj("S6Omi", s6), "Story_s6").gameObject, 1, true, story, "S6OnFinished").from = new Vector3(0, -200, 0);

		GameObject s7 = Obj("S7", root);
		// S7 gets three AudioSources. S5 and S8 get two, and the other stages one.
		for (int i = 0; i < 3; i++) s7.AddComponent<AudioSource>();
		// S7Omi2 flickers by a 0.1-second ping-pong alpha tween that starts disabled.
		Tween<TweenAlpha>(Texture(Obj("S7Omi2", s7), "Story_s7_omi2").gameObject, 0.1f, false).style = UITweener.Style.PingPong;
		Tween<TweenPosition>(Texture(Obj("S7Run", s7), "Story_s7_run").gameObject, 0.8f, true, story, "S7Omi2RunOnFinished").from = new Vector3(-600, 0, 0);

		GameObject s8 = Obj("S8", root);
		s8.AddComponent<AudioSource>();
		s8.AddComponent<AudioSource>();
		Texture(Obj("S8Omi", s8), "Story_s8_omi0");
		// The gun rises from y -300 over 0.5 s in a disabled tween, then calls
		// S8OmiShowGunOnFinished.
		Tween<TweenPosition>(Texture(Obj("S8OmiGun", s8), "Story_s8_gun").gameObject, 0.5f, false, story, "S8OmiShowGunOnFinished").from = new Vector3(0, -300, 0);
	}

	/// <summary>What TipsScene and InGameScene share: background, world, player, props, missiles, damage layer and walking strip.</summary>
	static GameObject World(GameObject root)
	{
		Texture(Obj("BGTexture", root), "BG_night");
		// The player, props, missiles and destroyers go under GameWorld, while background, HUD and
		// input boxes go on the root. The world is returned, so InGame can add its own objects to
		// it.
		GameObject world = Obj("GameWorld", root);
		Player(world);
		GameObject props = Obj("PropsGenerator", world);
		props.AddComponent<PropsGenerator>().DropingSpeed = 0.5f;
		props.AddComponent<AudioSource>();
		Obj("MissileManager", world, 0, 0).AddComponent<MissileManager>().LaunchTimeGap = 0.5f;
		// The five missile slots run from x 350 to 550, 50 pixels apart, at y 880 near the top
		// edge at 960.
		for (int i = 1; i <= 5; i++) Sprite(Obj("MissileItem" + i, root, 300 + 50 * i, 880), "Object_missile_empty", 40, 60);
		Box(Obj("GameBlockLayer", root), 1080, 1920, false);
		// The 800-pixel box centred at y 350 spans y -50 to 750, and GameBlockLayer's box covers
		// the whole 1080 by 1920 screen.
		Box(Obj("MissileTriggerBox", root, 0, 350), 1080, 800, false);
		GameObject damage = Obj("DamageLayer", root);
		DamageScript script = damage.AddComponent<DamageScript>();
		script.VisibleTime = 0.3f;
		script.ShakePower = 0.02f;
		script.ShakeDelay = 0.05f;
		// The red layer's texture starts disabled.
		Texture(Obj("RedLayer", damage), "UI_damage_red").enabled = false;
		// At y ±1150, the 200-pixel-tall boxes span 1050 to 1250, wholly beyond the screen's ±960
		// edges. Their 1400-pixel width exceeds the screen's 1080.
		foreach (float y in new[] { 1150f, -1150f })
		{
			GameObject edge = Obj("ObjectDestroyer", world, 0, y);
			edge.AddComponent<ObjectDestroyer>();
			Box(edge, 1400, 200, true);
		}
		// The strip at y -700 shares the player's height, and its 400-pixel box spans y -900 to
		// -500.
		GameObject strip = Obj("WalkingStrip", root, 0, -700);
		strip.AddComponent<MovingDetectScript>();
		Box(strip, 1080, 400, false);
		return world;
	}

	static void Player(GameObject world)
	{
		GameObject go = Obj("OMIPlayer", world, -440, -700);
		PlayerController player = go.AddComponent<PlayerController>();
		player.MovingSpeed = 0.6f;
		player.AttackTimeGap = 0.3f;
		player.BulletSpeed = 2;
		player.AudioClipDamage = Clip("damage");
		player.AudioClipInvincible = Clip("invincible");
		Sprite(go, "OMI_stand_01", 150, 200);
		// All five looping animations sit on the same object. Stand has 2 frames at 4 per second,
		// walk left and right 4 at 8, and fire and damage 2 at 10.
		Anim(go, "OMI_stand_", 2, 4, true);
		Anim(go, "OMI_walk_left_", 4, 8, true);
		Anim(go, "OMI_walk_right_", 4, 8, true);
		Anim(go, "OMI_fire_", 2, 10, true);
		Anim(go, "OMI_damage_", 2, 10, true);
		go.AddComponent<AudioSource>();
		go.AddComponent<Rigidbody>();
		// The trigger box matches the 150 by 200 sprite, and the Rigidbody lets it report
		// contacts.
		Box(go, 150, 200, true);
	}

	static void Tips()
	{
		GameObject root = Root("UI Root");
		GameObject gc = Obj("GameController", root);
		// Here the controller sits on a GameController child, not on the root.
		TipsController tips = gc.AddComponent<TipsController>();
		tips.googleAnalytics = Analytics(root);
		tips.DayTexture = new Texture2D { name = "BG_day" };
		World(root);
		Label("TipContent", root, 0, -300);
		Button("TipNext", root, tips, "NextState", 350, -400);
		GameObject hand = Obj("TipHand", root);
		hand.AddComponent<UI2DSprite>();
		// Eight disabled animations go on TipHand, one for each i from 0 to 7. For example, i = 5
		// gets frames "Tips_hand_5_1" and "Tips_hand_5_2".
		for (int i = 0; i < 8; i++)
		{
			UI2DSpriteAnimationCustom anim = hand.AddComponent<UI2DSpriteAnimationCustom>();
			anim.frames = new[] { new Sprite { name = "Tips_hand_" + i + "_1" }, new Sprite { name = "Tips_hand_" + i + "_2" } };
			anim.enabled = false;
		}
		Sprite(Obj("Teller", root, -350, -300), "Tips_teller");
		Obj("ObjectCenter", root, 0, 300).AddComponent<AudioSource>();
		Button("SkipButton", root, tips, "SkipButtonOnClick", 400, 880);
	}

	static void InGame()
	{
		GameObject root = Root("UI Root");
		GameObject gc = Obj("GameController", root);
		GameController game = gc.AddComponent<GameController>();
		gc.AddComponent<AudioSource>();
		game.googleAnalytics = Analytics(root);
		game.DayTexture = new Texture2D { name = "BG_day" };
		// The four counter clips are ordered count1, count2, count3, start.
		game.CounterAudioClips = new[] { Clip("count1"), Clip("count2"), Clip("count3"), Clip("start") };
		// TotalGameTime 45 equals the 45-second GameTimeMiddle tween and the last row's MaxTime of
		// 45.
		game.TotalGameTime = 45;
		game.ComboTimeGap = 1;
		game.BackgoundAudioClip = Clip("music");
		game.ShowResultAudioClip = Clip("result");
		GameObject world = World(root);
		Sprite(Obj("GameCounter", root), "UI_start_01", 300, 300);
		GameObject hint = Obj("GameHint", root);
		Sprite(hint, "UI_start", 600, 200).enabled = false;
		hint.AddComponent<AudioSource>();
		LoadingBar(root);
		GameObject combo = Obj("ComboManager", root, 250, 500);
		combo.AddComponent<ComboManager>();
		Sprite(combo, "UI_combo", 200, 80).enabled = false;
		TweenPosition comboMove = Tween<TweenPosition>(combo, 0.2f, false);
		// The tween's start equals ComboManager's own local position (250, 500). It lifts the
		// object 20 pixels over 0.2 s of game time.
		comboMove.from = new Vector3(250, 500, 0);
		comboMove.to = new Vector3(250, 520, 0);
		comboMove.ignoreTimeScale = false;
		GameObject score = Obj("ScoreManager", root, -450, 880);
		score.AddComponent<ScoreManager>();
		Sprite(score, "UI_score", 150, 60);
		Button("PauseButton", root, game, "GameResumeNPause", 480, 880);
		PauseLayer(root);

		GameObject generator = Obj("EnemyGenerator", world);
		// The rows are ordered by MaxTime 15, 30 and 45, with Rate 0, 0.25 and 0.5.
		generator.AddComponent<EnemyGenerator>().GameTimeSettingData = new[]
		{
			new EnemyGenerator.GameTimeSetting { MaxTime = 15, Rate = 0 },
			new EnemyGenerator.GameTimeSetting { MaxTime = 30, Rate = 0.25f },
			new EnemyGenerator.GameTimeSetting { MaxTime = 45, Rate = 0.5f }
		};
		GameObject bar = Obj("GameTimeBar", world, 0, 800);
		bar.AddComponent<TimeController>().DefaultAddTimeSound = Clip("addtime");
		bar.AddComponent<AudioSource>();
		GameObject middle = Obj("GameTimeMiddle", bar);
		Sprite(middle, "UI_timebar_middle", 600, 30);
		// The 600-pixel middle bar shrinks in x to nothing over 45 s of game time, then calls
		// EndOfGameTime on the GameController.
		TweenScale timer = Tween<TweenScale>(middle, 45, false, game, "EndOfGameTime");
		timer.from = Vector3.one;
		timer.to = new Vector3(0, 1, 1);
		timer.ignoreTimeScale = false;
		Sprite(Obj("GameTimeDecimal", bar, -30, 50), "UI_number_04", 40, 60);
		Sprite(Obj("GameTimeDigit", bar, 30, 50), "UI_number_05", 40, 60);
		// The end caps at x ±310 sit just beyond the middle bar's ±300 ends.
		Sprite(Obj("GameTimeLeft", bar, -310, 0), "UI_timebar_left", 20, 30);
		Sprite(Obj("GameTimeRight", bar, 310, 0), "UI_timebar_right", 20, 30);

		// The generator at x -800 and the destroyer at x 800 lie past the screen's ±540 sides. The
		// destroyer's 400-pixel box at y 800 spans 600 to 1000, covering MinY 700 to MaxY 900.
		CloudGenerator clouds = Obj("CloudGenerator", world, -800, 0).AddComponent<CloudGenerator>();
		clouds.MinSpeed = 0.05f;
		clouds.MaxSpeed = 0.15f;
		clouds.MinY = 700;
		clouds.MaxY = 900;
		clouds.MinScale = 0.6f;
		clouds.MaxScale = 1.2f;
		clouds.MinTimeGap = 4;
		clouds.MaxTimeGap = 8;
		GameObject cloudEnd = Obj("CloudDestroyer", world, 800, 800);
		cloudEnd.AddComponent<CloudDestroyer>();
		Box(cloudEnd, 100, 400, true);
		GameObject band = Obj("SpecialBulletDetect", world, 0, -400);
		band.AddComponent<SpecialBulletDetect>();
		Box(band, 1400, 40, true);
	}

	static void PauseLayer(GameObject root)
	{
		// At y 5000 the pause layer starts off screen. Confirm's 8000 adds to that, putting it at
		// y 13000 from the root.
		GameObject layer = Obj("GamePauseLayer", root, 0, 5000);
		GamePauseController pause = layer.AddComponent<GamePauseController>();
		GameObject black = Obj("BlackLayer", layer);
		// The black layer starts at alpha 0, and its disabled 0.3-second tween calls AnimEnd.
		Texture(black, "UI_pause_black").alpha = 0;
		Tween<TweenAlpha>(black, 0.3f, false, pause, "AnimEnd");
		Sprite(Obj("PauseSprite", layer, 0, 400), "UI_pause");
		Button("BackButton", layer, pause, "BackButtonTouched", 0, 150);
		Button("ReStartButton", layer, pause, "ReStartButtonTouched", 0, 0);
		Button("BackToMenuButton", layer, pause, "BackToMenuButtonTouched", 0, -150);
		GameObject confirm = Obj("Confirm", layer, 0, 8000);
		// ConfirmTitle gets the same unset texture and LocalizeChangeTexture as the pop-up labels.
		Texture(Obj("ConfirmTitle", confirm, 0, 200), null).gameObject.AddComponent<LocalizeChangeTexture>();
		Button("ConfirmYesButton", confirm, pause, "ConfirmYes", 200, -100);
		Button("ConfirmNoButton", confirm, pause, "ConfirmNo", -200, -100);
	}

	/// <summary>The scroll view, grid, arrows and bar that the collection and ranking managers share.</summary>
	static void ScrollView(GameObject root, MonoBehaviour manager, out UIPanel panel, out GameObject grid, out UISprite down, out UISprite up, out UIScrollBar bar)
	{
		// The out parameters let each caller pass its manager's own fields, so they are assigned
		// directly.
		GameObject view = Obj("ScrollViewPanel", root, 0, 0);
		panel = view.AddComponent<UIPanel>();
		// The 1000 by 1200 rect has its top edge at y 600. The grid at 500 with 200-pixel cells
		// fits six rows in its height.
		panel.SetRect(0, 0, 1000, 1200);
		grid = Obj("ScrollViewGrid", view, 0, 500);
		grid.AddComponent<UIGrid>().cellHeight = 200;
		// The arrows at y ±650 sit 50 pixels beyond the panel's ±600 edges. The bar at x 500 sits
		// on its right edge.
		down = Sprite(Obj("DownArrow", root, 0, -650), "UI_arrow_down");
		up = Sprite(Obj("UPArrow", root, 0, 650), "UI_arrow_up");
		bar = Obj("ScrollBar", root, 500, 0).AddComponent<UIScrollBar>();
		// Both managers that use this view therefore need a ScrollOnValueChanged method.
		bar.onChange.Add(Call(manager, "ScrollOnValueChanged"));
	}

	static void Collection()
	{
		GameObject root = Root("UI Root");
		GameObject go = Obj("CollectionManager", root);
		CollectionManager manager = go.AddComponent<CollectionManager>();
		manager.googleAnalytics = Analytics(root);
		ScrollView(root, manager, out manager.ScrollViewPanel, out manager.ScrollViewGrid, out manager.DownArrow, out manager.UPArrow, out manager.ScrollBar);
		GameObject desp = Obj("DescriptionObject", root);
		Sprite(Obj("OMISprite", desp, 0, 200), "UI_collection_badomi_en001", 300, 300);
		Label("OMIName", desp, 0, 0);
		Label("OMIDesp", desp, 0, -150);
		// The description group's close button calls CloseDesp.
		Button("CloseDespButton", desp, manager, "CloseDesp", 400, 400);
		// The three 40-pixel digit sprites sit 40 pixels apart, so they touch side by side.
		Sprite(Obj("num1", root, 300, 800), "UI_number_00", 40, 60);
		Sprite(Obj("num2", root, 340, 800), "UI_number_00", 40, 60);
		Sprite(Obj("num3", root, 380, 800), "UI_number_00", 40, 60);
		LoadingBar(root);
		Button("RankButton", root, manager, "RankButtonOnTouched", -300, -850);
		Button("NewGameButton", root, manager, "NewGameButtonOnTouched", 0, -850);
		Button("MenuButton", root, manager, "MenuButtonOnTouched", 300, -850);
	}

	static void Ranking()
	{
		GameObject root = Root("UI Root");
		RankingManager manager = root.AddComponent<RankingManager>();
		manager.googleAnalytics = Analytics(root);
		ScrollView(root, manager, out manager.ScrollViewPanel, out manager.ScrollViewGrid, out manager.DownArrow, out manager.UPArrow, out manager.ScrollBar);
		// The three tab buttons at y 800 call PersonTouched, WorldTouched and FriendsTouched.
		Button("Person", root, manager, "PersonTouched", -300, 800);
		Button("World", root, manager, "WorldTouched", 0, 800);
		Button("Friends", root, manager, "FriendsTouched", 300, 800);
		LoadingBar(root);
		Button("NewGameButton", root, manager, "NewGameButtonOnTouched", -300, -850);
		Button("MenuButton", root, manager, "MenuButtonOnTouched", 0, -850);
		Button("CollectButton", root, manager, "CollectButtonOnTouched", 300, -850);
	}
}
