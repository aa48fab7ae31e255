// The host's part: the prefabs that Resources.Load and the asset bundles name (shared/scenes.md),
// as placeholder objects with the components, settings and wiring the scripts use.
using UnityEngine;
using static Build;

/// <summary>
/// Builds each prefab the scripts load by name, as a builder registered with Host, so a load yields
/// a placeholder tree with the expected components, inspector values and callbacks. Register pairs
/// names with builder methods or lambdas. Each builder uses Build's helpers to add components, set
/// values and wire button, tween and animation callbacks to script methods by name. Positions and
/// sizes are UI pixels relative to the parent, and each prefab's root has no parent. Program.Start
/// calls Register before Scenes.Register and LoadScene, so the names exist before any scene loads.
/// </summary>
static class Prefabs
{
	public static void Register()
	{
		Host.RegisterPrefab("PopUpBox", PopUpBox);
		Host.RegisterPrefab("BigPopUpBox", BigPopUpBox);
		Host.RegisterPrefab("PlayerBullet", PlayerBullet);
		// ScoreNum carries only a 60 by 80 sprite and no script, so it is built inline.
		Host.RegisterPrefab("ScoreNum", () => { GameObject go = Obj("ScoreNum", null); Sprite(go, "UI_number_00", 60, 80); return go; });
		Host.RegisterPrefab("ComboNum", ComboNum);
		Host.RegisterPrefab("Cloud", Cloud);
		Host.RegisterPrefab("MissileLauncher", MissileLauncher);
		Host.RegisterPrefab("MissileBlast", MissileBlast);
		Host.RegisterPrefab("Ink", Ink);
		// ef001 has no sprite or collider, only the "Trap" tag and an InkTrap with a RemainTime of
		// 6, one more than the 5 given to ef002, ef003 and ef004.
		Host.RegisterPrefab("ef001", () => { GameObject go = Obj("ef001", null); go.tag = "Trap"; go.AddComponent<InkTrap>().RemainTime = 6; return go; });
		// ef002 and ef003 share one builder, and the flag picks the ice or dizzy variant.
		Host.RegisterPrefab("ef002", () => Trap("ef002", true));
		Host.RegisterPrefab("ef003", () => Trap("ef003", false));
		Host.RegisterPrefab("ef004", Shield);
		Host.RegisterPrefab("GameResult", GameResult);
		Host.RegisterPrefab("ResultObject", ResultObject);
		Host.RegisterPrefab("CollectionOMIObject", CollectionOMIObject);
		Host.RegisterPrefab("RankingObject", () => RankingObject("RankingObject"));
		Host.RegisterPrefab("RankingUserObject", () => RankingObject("RankingUserObject"));
		// Each id is declared inside the loop body, so every lambda captures its own string. A
		// captured loop counter is one variable shared by all iterations, so every factory would
		// see its final value, 13. The "000" format pads to three digits: i = 1 gives "en001" and
		// i = 12 gives "en012". The later loops give "bu001" to "bu004" and "i001" to "i003".
		for (int i = 1; i <= 12; i++)
		{
			string id = "en" + i.ToString("000");
			Host.RegisterPrefab(id, () => Enemy(id));
		}
		for (int i = 1; i <= 4; i++)
		{
			string id = "bu" + i.ToString("000");
			Host.RegisterPrefab(id, () => EnemyBullet(id));
		}
		for (int i = 1; i <= 3; i++)
		{
			string id = "i" + i.ToString("000");
			Host.RegisterPrefab(id, () => Tool(id));
		}
	}

	static GameObject PopUpBox()
	{
		GameObject go = Obj("PopUpBox", null);
		go.tag = "PopUpBox";
		PopUpBoxScript box = go.AddComponent<PopUpBoxScript>();
		box.Window = Obj("Window", go).AddComponent<UIPanel>();
		box.MessageLabel = Label("MessageLabel", go, 0, 100);
		// A click calls the named method on this PopUpBoxScript, so these strings must match its
		// method names. The three buttons share y -150 and sit 200 pixels apart.
		box.RightButton = Button("RightButton", go, box, "RightButtonOnTouched", 200, -150);
		box.LeftButton = Button("LeftButton", go, box, "LeftButtonOnTouched", -200, -150);
		box.CenterButton = Button("CenterButton", go, box, "CenterButtonOnTouched", 0, -150);
		// The labels are children of their buttons, so they take their buttons' positions.
		box.RightLabel = Obj("RightLabel", box.RightButton);
		box.LeftLabel = Obj("LeftLabel", box.LeftButton);
		box.CenterLabel = Obj("CenterLabel", box.CenterButton);
		foreach (GameObject label in new[] { box.RightLabel, box.LeftLabel, box.CenterLabel })
		{
			// A null texture name leaves mainTexture unset before LocalizeChangeTexture is added.
			Texture(label, null);
			label.AddComponent<LocalizeChangeTexture>();
		}
		return go;
	}

	static GameObject BigPopUpBox()
	{
		GameObject go = Obj("BigPopUpBox", null);
		BigPopUpBoxScript box = go.AddComponent<BigPopUpBoxScript>();
		box.Window = Obj("Window", go).AddComponent<UIPanel>();
		box.TitleLabel = Label("TitleLabel", go, 0, 600);
		GameObject view = Obj("ScrollViewPanel", go);
		box.ScrollViewPanel = view.AddComponent<UIPanel>();
		// The panel gets a 900 by 1000 pixel rect, so its top edge is at y 500. The grid at y 450
		// starts just inside it, and the 2400-pixel message label is far taller than the rect.
		box.ScrollViewPanel.SetRect(0, 0, 900, 1000);
		GameObject grid = Obj("Grid", view, 0, 450);
		box.Grid = grid.AddComponent<UIGrid>();
		box.MessageLabel = Label("MessageLabel", grid);
		box.MessageLabel.height = 2400;
		box.ScrollBar = Obj("ScrollBar", go, 480, 0).AddComponent<UIScrollBar>();
		box.AlertLabel = Label("AlertLabel", go, 0, -560).gameObject;
		box.RightButton = Button("RightButton", go, box, "RightButtonOnTouched", 200, -700);
		box.LeftButton = Button("LeftButton", go, box, "LeftButtonOnTouched", -200, -700);
		box.CloseButton = Button("CloseButton", go, box, "CloseButtonOnTouched", 0, -700);
		box.VersionLabel = Label("VersionLabel", go, 300, -800).gameObject;
		return go;
	}

	static GameObject PlayerBullet()
	{
		GameObject go = Obj("PlayerBullet", null);
		// "Bullet0" sets the player's bullet apart from the enemies' "Bullet1" and "Bullet2". The
		// Rigidbody lets the trigger box, sized to the 30 by 60 sprite, report contacts with other
		// colliders.
		go.tag = "Bullet0";
		go.AddComponent<BulletScript>().Direction = Vector3.up;
		Sprite(go, "Bullet_omi", 30, 60);
		go.AddComponent<Rigidbody>();
		Box(go, 30, 60, true);
		go.AddComponent<AudioSource>();
		return go;
	}

	static GameObject EnemyBullet(string id)
	{
		GameObject go = Obj(id, null);
		// Only "bu001" is tagged "Bullet1", and bu002 to bu004 all get "Bullet2". Direction is
		// down, opposite the player's bullet.
		go.tag = id == "bu001" ? "Bullet1" : "Bullet2";
		go.AddComponent<BulletScript>().Direction = Vector3.down;
		Sprite(go, "Bullet_" + id, 40, 40);
		go.AddComponent<Rigidbody>();
		Box(go, 40, 40, true);
		go.AddComponent<AudioSource>();
		return go;
	}

	static GameObject ComboNum()
	{
		GameObject go = Obj("ComboNum", null);
		Sprite(go, "UI_combo_number_00", 50, 70);
		// The tween starts disabled and scales x and y from 1 to 1.3 over 0.15 s. With
		// ignoreTimeScale false it follows scaled game time.
		TweenScale scale = Tween<TweenScale>(go, 0.15f, false);
		scale.from = Vector3.one;
		scale.to = new Vector3(1.3f, 1.3f, 1f);
		scale.ignoreTimeScale = false;
		go.AddComponent<ComboNumScript>();
		return go;
	}

	static GameObject Cloud()
	{
		GameObject go = Obj("Cloud", null);
		Sprite(go, "BG_cloud_day", 300, 150);
		go.AddComponent<CloudScript>();
		go.AddComponent<Rigidbody>();
		// Unlike the bullets' boxes, the cloud's box is not a trigger.
		Box(go, 300, 150, false);
		return go;
	}

	static GameObject MissileLauncher()
	{
		GameObject go = Obj("MissileLauncher", null);
		MissileLauncher launcher = go.AddComponent<MissileLauncher>();
		launcher.DefaultMissileSound = Clip("missile");
		launcher.MissileObject = Obj("MissileObject", go);
		launcher.MissileObject.AddComponent<Rigidbody>();
		launcher.MissileObject.AddComponent<AudioSource>();
		launcher.MissileBody = Obj("MissileBody", launcher.MissileObject);
		Sprite(launcher.MissileBody, "Object_missile", 40, 100);
		// The range collider hangs on the missile object and carries the "Missile" tag. It is made
		// as a disabled trigger, so it detects nothing while disabled.
		GameObject range = Obj("MissileRangeCollider", launcher.MissileObject);
		range.tag = "Missile";
		launcher.MissileRangeCollider = range.AddComponent<SphereCollider>();
		launcher.MissileRangeCollider.isTrigger = true;
		launcher.MissileRangeCollider.enabled = false;
		// MissileTarget is a sibling of MissileObject under the launcher, not its child.
		launcher.MissileTarget = Obj("MissileTarget", go);
		return go;
	}

	static GameObject MissileBlast()
	{
		GameObject go = Obj("MissileBlast", null);
		MissileBlastScript blast = go.AddComponent<MissileBlastScript>();
		blast.BlastSound = go.AddComponent<AudioSource>();
		blast.DefaultBlastSound = Clip("blast");
		Sprite(go, "Effect_blast_01", 300, 300);
		// The frames run "Effect_blast_01" to "Effect_blast_06" at 15 per second without looping:
		// 6 / 15 = 0.4 s before onFinished calls BlastEnd. The starting sprite is the first frame.
		Anim(go, "Effect_blast_", 6, 15, false).onFinished.Add(Call(blast, "BlastEnd"));
		return go;
	}

	static GameObject Ink()
	{
		GameObject go = Obj("Ink", null);
		go.tag = "Ink";
		go.AddComponent<InkScript>();
		Sprite(go, "Effect_ink", 400, 400);
		// Two 400 by 10 trigger strips at y -200 and 200 lie on the lower and upper edges of the
		// 400 by 400 ink sprite, and each has its own tag.
		GameObject down = Obj("InkBlockDown", go, 0, -200);
		down.tag = "InkBulletBlockDown";
		Box(down, 400, 10, true);
		GameObject up = Obj("InkBlockUp", go, 0, 200);
		up.tag = "InkBulletBlockUp";
		Box(up, 400, 10, true);
		return go;
	}

	/// <summary>ef002, the ice block, or ef003, the dizzy trap: a block to tap and a time bar.</summary>
	static GameObject Trap(string id, bool ice)
	{
		GameObject go = Obj(id, null);
		go.tag = "Trap";
		go.AddComponent<AudioSource>();
		// The block's name and first sprite follow the flag, and both variants are 250 by 300.
		GameObject block = Obj(ice ? "IceObject" : "DizzyObject", go);
		Sprite(block, ice ? "Effect_ice_01" : "Effect_dizzy_01", 250, 300);
		GameObject bar = TimeBar(go, -200, "UI_trap_timebar");
		if (ice)
		{
			IceTrap trap = go.AddComponent<IceTrap>();
			trap.IceObject = block;
			trap.TimeBar = bar;
			// RemainTime 5 spans the same time as the bar's 5-second tween.
			trap.RemainTime = 5;
			trap.SpeedUpTime = 1;
			// The ice animation runs frames Effect_ice_01 to 04 at 8 per second, 0.5 s in all. It
			// is added disabled, so it does not play on creation.
			Anim(block, "Effect_ice_", 4, 8, false).enabled = false;
			block.AddComponent<UIButton>().onClick.Add(Call(trap, "IceOnClick"));
		}
		else
		{
			DizzyTrap trap = go.AddComponent<DizzyTrap>();
			trap.DizzyObject = block;
			trap.TimeBar = bar;
			trap.RemainTime = 5;
			trap.SpeedUpTime = 1;
			// The dizzy block is wired to DizzyOnClick the same way, but it has no animation.
			block.AddComponent<UIButton>().onClick.Add(Call(trap, "DizzyOnClick"));
		}
		return go;
	}

	/// <summary>A trap's or the shield's "TimeBar": a sprite whose scale runs 1 to 0 in game time once played.</summary>
	static GameObject TimeBar(GameObject parent, float y, string spriteName)
	{
		GameObject bar = Obj("TimeBar", parent, 0, y);
		Sprite(bar, spriteName, 200, 20);
		// The tween runs 5 s and starts disabled. Its target (0,1,1) shrinks only the x scale, so
		// the 200-pixel bar narrows to nothing and keeps its 20-pixel height.
		TweenScale scale = Tween<TweenScale>(bar, 5, false);
		scale.from = Vector3.one;
		scale.to = new Vector3(0, 1, 1);
		scale.ignoreTimeScale = false;
		return bar;
	}

	static GameObject Shield()
	{
		GameObject go = Obj("ef004", null);
		InvincibleScript shield = go.AddComponent<InvincibleScript>();
		shield.RemainTime = 5;
		shield.DefaultSound = Clip("shield");
		// The bar sits at y -220, just under the 400-pixel-tall sprite whose bottom edge is at
		// -200.
		shield.TimeBar = TimeBar(go, -220, "UI_shield_timebar");
		go.AddComponent<AudioSource>();
		Sprite(go, "Effect_shield", 360, 400);
		// The trigger box matches the 360 by 400 sprite.
		Box(go, 360, 400, true);
		return go;
	}

	/// <summary>An alien: the root with its panel and missile detector holding the alien that rises from below the hole.</summary>
	static GameObject Enemy(string id)
	{
		GameObject go = Obj(id, null);
		go.AddComponent<VisibleScript>();
		// The root's panel becomes the controller's ViewRect. The root also holds a 200 by 200
		// trigger box, and the alien inside it is a separate child object.
		UIPanel panel = go.AddComponent<UIPanel>();
		go.AddComponent<PortalMissileDetect>();
		Box(go, 200, 200, true);
		GameObject alien = Obj("Alien", go);
		EnemyController enemy = alien.AddComponent<EnemyController>();
		enemy.Parent = go;
		enemy.ViewRect = panel;
		enemy.BulletSpeed = 0.6f;
		enemy.BulletTimeGap = 2;
		enemy.BeginAttack = 0.5f;
		enemy.ExistTime = 3;
		enemy.HP = 1;
		// ShowUpTime and HideTime of 0.3 equal the 0.3-second rise and fade tweens built below.
		enemy.ShowUpTime = 0.3f;
		enemy.HideTime = 0.3f;
		enemy.ScoreNum = 100;
		enemy.ATKPoint = 1;
		Sprite(alien, "Enemy_" + id, 160, 160);
		// Sprite names build on the id: en003 gives fire frames "Enemy_en003_fire_01" to "_04", 4
		// / 12 ≈ 0.33 s, before FireEnd runs on the controller. The three hit frames, 0.25 s,
		// start disabled.
		Anim(alien, "Enemy_" + id + "_fire_", 4, 12, false).onFinished.Add(Call(enemy, "FireEnd"));
		Anim(alien, "Enemy_" + id + "_hit_", 3, 12, false).enabled = false;
		TweenAlpha fade = Tween<TweenAlpha>(alien, 0.3f, false);
		fade.from = 1;
		fade.to = 0;
		fade.ignoreTimeScale = false;
		TweenPosition rise = Tween<TweenPosition>(alien, 0.3f, false);
		// The rise moves the alien from 150 pixels below the root's centre up to it.
		rise.from = new Vector3(0, -150, 0);
		rise.to = Vector3.zero;
		rise.ignoreTimeScale = false;
		// The alien's own box starts disabled, which leaves only the root's box active.
		Box(alien, 160, 160, true).enabled = false;
		alien.AddComponent<AudioSource>();
		return go;
	}

	static GameObject Tool(string id)
	{
		GameObject go = Obj(id, null);
		go.tag = "Prop";
		PropDetailInfo info = go.AddComponent<PropDetailInfo>();
		info.PropObject = Obj("PropObject", go);
		// The tool's sprite is named from its id, for example "Object_i002".
		Sprite(info.PropObject, "Object_" + id, 120, 120);
		info.AddTime = 5;
		info.KeepTime = 5;
		info.MissileSpeed = 1.5f;
		info.MissileCount = 1;
		info.MissileScope = 250;
		// ToolSound is an empty array rather than null, so reads see length zero.
		info.ToolSound = new AudioClip[0];
		go.AddComponent<UIPanel>();
		go.AddComponent<Rigidbody>();
		Box(go, 120, 120, true);
		return go;
	}

	static GameObject GameResult()
	{
		GameObject go = Obj("GameResult", null);
		ResultManager result = go.AddComponent<ResultManager>();
		GameObject view = Obj("ScrollViewPanel", go, 0, -100);
		result.ScrollViewPanel = view.AddComponent<UIPanel>();
		// The view sits at y -100, and its 700-pixel rect spans y -450 to 250 in the prefab. The
		// grid at 250 in view space has 200-pixel cells, so three and a half rows fit.
		result.ScrollViewPanel.SetRect(0, 0, 900, 700);
		result.ScrollViewGrid = Obj("ScrollViewGrid", view, 0, 250);
		result.ScrollViewGrid.AddComponent<UIGrid>().cellHeight = 200;
		result.ScoreLabel = Obj("ScoreLabel", go, -300, 500);
		Sprite(result.ScoreLabel, "UI_result_score", 200, 80);
		result.ScoreLabel.AddComponent<AudioSource>();
		result.ScoreUpdateAudioClip = Clip("score");
		result.NewCollectionAudioClip = Clip("collect");
		// The arrows at y -480 and 280 sit just outside the panel's edges at -450 and 250. The bar
		// at x 460 sits just right of its 450 half-width.
		result.DownArrow = Sprite(Obj("DownArrow", go, 0, -480), "UI_arrow_down");
		result.UPArrow = Sprite(Obj("UPArrow", go, 0, 280), "UI_arrow_up");
		result.ScrollBar = Obj("ScrollBar", go, 460, -100).AddComponent<UIScrollBar>();
		result.ScrollBar.onChange.Add(Call(result, "ScrollOnValueChanged"));
		result.NewRankTag = Obj("NewRankTag", go, 300, 500);
		Sprite(result.NewRankTag, "UI_result_newrank");
		result.NewCollectTag = Obj("NewCollectTag", go, 300, 380);
		Sprite(result.NewCollectTag, "UI_result_newcollect");
		result.NewHighScore = Obj("NewHighScore", go, 0, 650);
		// The congratulation texture starts at alpha 0. Its disabled 1-second tween from 0 to 1
		// calls NewHighScoreShowEnd when done.
		Texture(result.NewHighScore, "UI_result_congratulation").alpha = 0;
		TweenAlpha congratulation = Tween<TweenAlpha>(result.NewHighScore, 1, false, result, "NewHighScoreShowEnd");
		congratulation.from = 0;
		congratulation.to = 1;
		result.NewHighScore.AddComponent<AudioSource>();
		// At y 5000 this object lies far outside the 1920-pixel-high screen, so it is out of view
		// while it stays there.
		result.NewCollection = Obj("NewCollection", go, 0, 5000);
		result.NewCollection.AddComponent<AudioSource>();
		Sprite(result.NewCollection, "UI_result_newcollection", 800, 800);
		result.NewCollection.AddComponent<UIButton>().onClick.Add(Call(result, "NewCollectionTrigger"));
		result.NewCollectionEnemy = Obj("NewCollectionEnemy", result.NewCollection);
		result.NewCollectionLabel = Label("NewCollectionLabel", result.NewCollection, 0, -250);
		// The four buttons share y -750 and sit 260 pixels apart.
		Button("RankButton", go, result, "RankButtonOnTouched", -390, -750);
		Button("NewGameButton", go, result, "NewGameButtonOnTouched", -130, -750);
		Button("CollectButton", go, result, "CollectButtonOnTouched", 130, -750);
		Button("MenuButton", go, result, "MenuButtonOnTouched", 390, -750);
		return go;
	}

	static GameObject ResultObject()
	{
		GameObject go = Obj("ResultObject", null);
		ResultObjectManager row = go.AddComponent<ResultObjectManager>();
		row.Enemy = Obj("Enemy", go, -100, 0);
		row.Count = Obj("Count", go, 60, 0);
		// The "x" sprite starts invisible at alpha 0, and the Enemy slot is an empty object.
		Sprite(row.Count, "UI_result_x", 40, 40).alpha = 0;
		return go;
	}

	static GameObject CollectionOMIObject()
	{
		GameObject go = Obj("CollectionOMIObject", null);
		CollectionOMIScript omi = go.AddComponent<CollectionOMIScript>();
		Sprite(go, "UI_collection_board_getted", 300, 360);
		go.AddComponent<UIButton>().onClick.Add(Call(omi, "OnClicked"));
		omi.OMIObject = Obj("OMIObject", go, 0, 30);
		Sprite(omi.OMIObject, "UI_collection_badomi_en001", 200, 200);
		omi.NewObject = Obj("NewObject", go, 110, 150);
		Sprite(omi.NewObject, "UI_collection_new", 80, 40);
		omi.WantedLabel = Obj("WantedLabel", go, 0, 150);
		Sprite(omi.WantedLabel, "UI_collection_wanted", 160, 40);
		omi.OMILabel = Label("OMILabel", go, 0, -150);
		return go;
	}

	static GameObject RankingObject(string name)
	{
		GameObject go = Obj(name, null);
		RankingObjectScript row = go.AddComponent<RankingObjectScript>();
		// Only bg1 is attached. bg2 and the self background sit in fields without being shown, and
		// both prefab names build this same tree.
		row.BGTexture = Texture(go, "UI_ranking_bg1");
		row.Texture2 = new Texture2D { name = "UI_ranking_bg2" };
		row.TextureSelf = new Texture2D { name = "UI_ranking_bg_self" };
		// The rank icon and the number label share x -380, so they overlap.
		row.RankingIcon = Sprite(Obj("RankingIcon", go, -380, 0), "UI_ranking_icon_num", 80, 80);
		row.RankingNumLabel = Label("RankingNumLabel", go, -380, 0);
		row.UserIcon = Texture(Obj("UserIcon", go, -250, 0), "UI_ranking_avatar");
		row.UserName = Label("UserName", go, 0, 0);
		row.RankingScoreLabel = Label("RankingScoreLabel", go, 350, 0);
		return go;
	}
}
