// A round from the countdown to the upload, pause, and the rules the round rests on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class RoundTests
{
	/// <summary>
	/// The data manager's flags, keyed by condition code. The tests read them and also set them
	/// directly.
	/// </summary>
	static Dictionary<string, bool> Satisfied { get { return DataManager.GetInstance().m_DictConditionSatisfy; } }

	/// <summary>
	/// The timer bar's tween factor. As the time tests show, it rises as round time passes and
	/// falls when time is added.
	/// </summary>
	static float TimeFactor { get { return Play.Find("GameTimeMiddle").GetComponent<TweenScale>().tweenFactor; } }

	static void Started()
	{
		// The round counts as started once the block layer's collider is switched off.
		Assert.True(Play.Until(() => !GameObject.Find("GameBlockLayer").GetComponent<BoxCollider>().enabled));
	}

	/// <summary>Walks under the nearest alien that is up, until the round ends.</summary>
	internal static void Hunt()
	{
		// On each poll this finds the aliens that are active with their collider on and walks
		// toward the one nearest by x in pixel units, within 30. It then runs five frames and
		// stops once a "GameResult(Clone)" object exists. With 90 seconds, Until goes on while
		// fewer than 2700 polls have run or less than 90 real seconds have passed.
		Assert.True(Play.Until(() =>
		{
			EnemyController[] up = Play.All<EnemyController>()
				.Where(e => e.gameObject.activeInHierarchy && e.GetComponent<BoxCollider>().enabled).ToArray();
			if (up.Length > 0)
			{
				Play.WalkTo(up.Select(e => e.transform.position.x / Build.PixelToWorld).OrderBy(ex => Mathf.Abs(ex - Play.PlayerX())).First(), 30);
			}
			Program.Frames(5);
			return Play.Find("GameResult(Clone)") != null;
		}, 90));
		// Two more frames run before the caller's asserts read the result screen.
		Program.Frames(2);
	}

	[Fact]
	public void ARoundCountsDownKillsAliensAndUploadsTheScore()
	{
		Play.ToRound();
		Assert.Equal("UI_start_01", Play.SpriteName("GameCounter"));
		Assert.True(Play.Until(() => Play.SpriteName("GameCounter") == "UI_start_03"));
		Assert.True(Play.Until(() => Play.Find("GameHint").GetComponent<UISprite>().enabled));
		Started();
		// The game controller's audio source is set to loop.
		Assert.True(Play.Find("GameController").GetComponent<AudioSource>().loop);
		Hunt();
		Assert.Equal("UI_timeup", Play.SpriteName("GameHint"));
		Assert.True(GameController._TotalScore > 0);
		JsonNode state = Play.ServerState();
		// The score stored on the server equals the round total. The account's collected list
		// holds exactly the killed aliens other than en000, and the FirstPlay pref is 0, where 1
		// would be the default for a missing key.
		Assert.Equal(GameController._TotalScore, (int)state["scores"][0]["score"]);
		GameController gc = Play.Find("GameController").GetComponent<GameController>();
		string[] killed = gc.KillEnemyCountDict.Where(p => p.Value > 0 && p.Key != "en000").Select(p => p.Key).OrderBy(k => k).ToArray();
		Assert.NotEmpty(killed);
		Assert.Equal(killed, state["accounts"][0]["collected"].AsArray().Select(n => (string)n).OrderBy(k => k));
		Assert.Equal(0, PlayerPrefs.GetInt("FirstPlay", 1));
	}

	[Fact]
	public void PauseFreezesTheRoundFadesTheLayerAndItsButtonsResumeRestartOrLeave()
	{
		Play.ToRound();
		Started();
		Program.Frames(30);
		Play.Do("tap PauseButton");
		// Pausing sets timeScale to 0, so the timer's factor stays the same over 30 frames and the
		// black layer stands at alpha 0.7 to three decimals.
		Assert.Equal(0f, Time.timeScale);
		float factor = TimeFactor;
		Program.Frames(30);
		Assert.Equal(factor, TimeFactor);
		Assert.Equal(0.7f, Play.Find("BlackLayer").GetComponent<UITexture>().alpha, 3);
		Assert.NotNull(Play.Find("PauseSprite"));
		// The back button resumes the round within 15 frames and moves the pause layer to y 5000,
		// after which the timer moves on.
		Play.Do("tap BackButton");
		Program.Frames(15);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(5000f, Play.Find("GamePauseLayer").transform.localPosition.y);
		Program.Frames(30);
		Assert.True(TimeFactor > factor);

		Play.Do("tap PauseButton");
		Program.Frames(15);
		Play.Do("tap ReStartButton");
		// The restart button brings the confirm box to y 0 with the English retry title. Its No
		// button sends the box to y 8000.
		Assert.Equal(0f, Play.Find("Confirm").transform.localPosition.y);
		Assert.Equal("UI_pause_confirm_retry_en", Play.Find("ConfirmTitle").GetComponent<UITexture>().mainTexture.name);
		Play.Do("tap ConfirmNoButton");
		Assert.Equal(8000f, Play.Find("Confirm").transform.localPosition.y);
		Play.Do("tap BackToMenuButton");
		Assert.Equal("UI_pause_confirm_tomenu_en", Play.Find("ConfirmTitle").GetComponent<UITexture>().mainTexture.name);
		// Confirming the way back to the menu leaves the round and restores timeScale to 1.
		Play.Do("tap ConfirmYesButton");
		Play.InScene("MenuScene");
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Builds EnemyBeKilled's arguments: kill time in seconds, 100, alien id and position. A plain
	/// kill adds 100 to the total.
	/// </summary>
	static object[] Kill(string id, float time) { return new object[] { time, 100, id, new Vector3(177, 357, 0) }; }

	[Fact]
	public void KillRunAndComboConditionsFireOnTheirCountsAndReset()
	{
		Play.ToRound();
		GameObject gc = Play.Find("GameController");
		// Two en002 kills, at seconds 1 and 3, set e002.
		gc.SendMessage("EnemyBeKilled", Kill("en002", 1));
		Assert.False(Satisfied["e002"]);
		gc.SendMessage("EnemyBeKilled", Kill("en002", 3));
		Assert.True(Satisfied["e002"]);
		// en011 wants e002 and c001 together, so e002 alone does not bring it.
		Program.Frames(2);
		Assert.Null(Play.Find("en011(Clone)"));
		// en001 kills at seconds 7, 9 and 11 set e001 only on the third kill. Two frames later an
		// i001 object has been made.
		for (int i = 1; i <= 3; i++)
		{
			gc.SendMessage("EnemyBeKilled", Kill("en001", 5 + 2 * i));
			Assert.Equal(i == 3, Satisfied["e001"]);
		}
		Program.Frames(2);
		Assert.NotNull(Play.Find("i001(Clone)"));
		// A fourth en001 kill clears e001 again, so the run starts over after it fires.
		gc.SendMessage("EnemyBeKilled", Kill("en001", 20));
		Assert.False(Satisfied["e001"]);
		// Another alien's kill restarts the streak at zero: the second kill after it counts one.
		gc.SendMessage("EnemyBeKilled", Kill("en002", 22));
		gc.SendMessage("EnemyBeKilled", Kill("en002", 24));
		Assert.False(Satisfied["e002"]);
		// The third en002 kill, at second 26, sets e002 again.
		gc.SendMessage("EnemyBeKilled", Kill("en002", 26));
		Assert.True(Satisfied["e002"]);

		// The second run by en001 sets e003.
		gc.SendMessage("EnemyRun", new object[] { "en001", new Vector3(177, 357, 0) });
		Assert.False(Satisfied["e003"]);
		gc.SendMessage("EnemyRun", new object[] { "en001", new Vector3(177, 357, 0) });
		Assert.True(Satisfied["e003"]);

		int score = GameController._TotalScore;
		// Four en003 kills half a second apart form a combo. The first adds 100 and the next three
		// add 105 each, 415 in all, and c001 is set on the fourth kill.
		for (int i = 0; i < 4; i++)
		{
			gc.SendMessage("EnemyBeKilled", Kill("en003", 30 + 0.5f * i));
			Assert.Equal(score += i == 0 ? 100 : 105, GameController._TotalScore);
			Assert.Equal(i == 3, Satisfied["c001"]);
		}
		Assert.True(Play.Find("ComboManager").GetComponent<UISprite>().enabled);
		// A kill 8.5 seconds later adds a plain 100, clears c001, and two frames later hides the
		// combo sprite.
		gc.SendMessage("EnemyBeKilled", Kill("en003", 40));
		Assert.False(Satisfied["c001"]);
		Assert.Equal(score + 100, GameController._TotalScore);
		Program.Frames(2);
		Assert.False(Play.Find("ComboManager").GetComponent<UISprite>().enabled);

		// Picking up the clock brings en005 (condition i001); a missile picked up after it does not
		// bring en005 again.
		System.Func<string, Collider> prop = id =>
		{
			// Makes a tool object from the data manager's prefab for that id, initializes it with
			// the id and returns its collider, so the player can be handed it through
			// OnTriggerEnter.
			GameObject made = (GameObject)Object.Instantiate(DataManager.GetInstance().m_DictToolObjects[id]);
			made.SendMessage("Initialized", id);
			return made.GetComponent<Collider>();
		};
		GameObject player = Play.Find("OMIPlayer");
		player.SendMessage("OnTriggerEnter", prop("i001"));
		Program.Frames(2);
		Assert.Single(Play.All<EnemyController>(), e => e.Parent.name == "en005(Clone)");
		player.SendMessage("OnTriggerEnter", prop("i003"));
		Program.Frames(2);
		Assert.Single(Play.All<EnemyController>(), e => e.Parent.name == "en005(Clone)");
	}

	[Fact]
	public void ScoreConditionsFireOnceAndTimeConditionsAtTheirSecond()
	{
		// t003, 35 seconds left, falls in the same second as t001, 10 seconds passed.
		Play.GuestInMenu();
		// t003 is added to the "T" conditions before the round starts, and its flag is seeded
		// false so the key exists.
		DataManager.GetInstance().m_DictConditions["T"].Add(new ConditionData { m_strConditionCode = "t003", m_strCategory = "T", m_strAppearTime = "A", m_iTimeLeft = 35 });
		Satisfied["t003"] = false;
		Play.Do("tap PlayButton");
		Play.InScene("TipsScene", 60);
		Play.Do("tap SkipButton");
		Play.InScene("InGameScene");
		GameObject gc = Play.Find("GameController");
		// Nine en003 kills ten seconds apart form no combo and do not set s001. The tenth kill
		// sets it, and after it is reset by hand another kill does not set it again.
		for (int i = 0; i < 9; i++) gc.SendMessage("EnemyBeKilled", Kill("en003", 10 * i));
		Assert.False(Satisfied["s001"]);
		gc.SendMessage("EnemyBeKilled", Kill("en003", 100));
		Assert.True(Satisfied["s001"]);
		Satisfied["s001"] = false;
		gc.SendMessage("EnemyBeKilled", Kill("en003", 110));
		Assert.False(Satisfied["s001"]);

		Started();
		TweenScale timer = Play.Find("GameTimeMiddle").GetComponent<TweenScale>();
		// Sets the factor to the middle of the second that has `remaining` seconds left in a
		// 45-second round. For 35 left this gives (45 - 35 + 0.5) / 45 ≈ 0.233. One frame later
		// the controller reports 35.
		System.Func<float, int> at = remaining =>
		{
			timer.tweenFactor = (45 - remaining + 0.5f) / 45;
			Program.Frames(1);
			return TimeController._CurrentGameTime;
		};
		// With 36 seconds left t001 is not yet set. With 35 left, that is 10 seconds passed, both
		// t001 and t003 are set. t002 waits until 10 seconds are left.
		Assert.Equal(36, at(36));
		Assert.False(Satisfied["t001"]);
		Assert.Equal(35, at(35));
		Assert.True(Satisfied["t001"]);
		Assert.True(Satisfied["t003"]);
		Assert.False(Satisfied["t002"]);
		at(11);
		Assert.False(Satisfied["t002"]);
		at(10);
		Assert.True(Satisfied["t002"]);
	}

	[Fact]
	public void TimeBarLossAndGainStayWithinTheRoundAndTheMissileStockStopsAtFive()
	{
		Play.ToRound();
		Started();
		GameObject bar = Play.Find("GameTimeBar");
		// LostTime 9 followed by a wait brings the factor to at least 0.5. A further loss of 30,
		// which is 30/45 ≈ 0.67 and would pass the round's end, changes nothing, while 4.5 adds
		// 4.5/45 = 0.1.
		bar.SendMessage("LostTime", 9f);
		Assert.True(Play.Until(() => TimeFactor >= 0.5f, 60));
		float factor = TimeFactor;
		bar.SendMessage("LostTime", 30f);
		Assert.Equal(factor, TimeFactor);
		bar.SendMessage("LostTime", 4.5f);
		Assert.Equal(factor + 0.1f, TimeFactor, 4);
		// AddTime 9 takes 9/45 = 0.2 off, leaving the factor 0.1 below where it was. Adding 100
		// stops at 0.
		bar.SendMessage("AddTime", new object[] { "i001", 9f });
		Assert.Equal(factor - 0.1f, TimeFactor, 4);
		bar.SendMessage("AddTime", new object[] { "i001", 100f });
		Assert.Equal(0f, TimeFactor);

		GameObject missiles = Play.Find("MissileManager");
		// Two loads of 3 missiles would make 6, but the stock stops at five full slots. A launch
		// empties the fifth slot first.
		missiles.SendMessage("Initialized", new object[] { "i003", 3, 1.5f, 250f });
		missiles.SendMessage("Initialized", new object[] { "i003", 3, 1.5f, 250f });
		Assert.True(Enumerable.Range(1, 5).All(i => Play.SpriteName("MissileItem" + i) == "Object_missile_noempty"));
		missiles.SendMessage("GoLaunching", new Vector3(0.2f, 0.4f, 0));
		Assert.Equal("Object_missile_noempty", Play.SpriteName("MissileItem4"));
		Assert.Equal("Object_missile_empty", Play.SpriteName("MissileItem5"));
	}

	[Fact]
	public void ASpawnTakesEveryFreeSpotItIsOwedAndAnAlienKilledJustBeforeItsTimeDoesNotAlsoRunAway()
	{
		Play.ToRound();
		Started();
		EnemyController alien = null;
		// Takes the first alien whose position tween is running and sets its ExistTime to 0.05, so
		// its time ends almost at once. Once its collider is on, it is hit by a collider tagged
		// Missile. Forty-five frames later the private run count for en000, read by reflection, is
		// still 0.
		Assert.True(Play.Until(() => (alien = Play.All<EnemyController>().FirstOrDefault(e => e.GetComponent<TweenPosition>().enabled)) != null));
		alien.ExistTime = 0.05f;
		Assert.True(Play.Until(() => alien.GetComponent<BoxCollider>().enabled));
		GameObject blast = new GameObject("Blast");
		blast.tag = "Missile";
		alien.gameObject.SendMessage("OnTriggerEnter", blast.AddComponent<BoxCollider>());
		Program.Frames(45);
		GameController gc = Play.Find("GameController").GetComponent<GameController>();
		Dictionary<string, int> runs = (Dictionary<string, int>)typeof(GameController).GetField("m_DictAddRun", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gc);
		Assert.Equal(0, runs["en000"]);

		// With two spots free, en001 (two at a time) takes both.
		GameObject generator = Play.Find("EnemyGenerator");
		// The generator's private list of free spots is read by reflection and cut down to two.
		// Spawning en001 then adds two aliens and leaves the list empty.
		List<Vector3> free = (List<Vector3>)typeof(EnemyGenerator).GetField("m_PositionRemainList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(generator.GetComponent<EnemyGenerator>());
		free.RemoveRange(2, free.Count - 2);
		int before = Play.All<EnemyController>().Length;
		generator.SendMessage("GenerateEnemyFactory", "en001");
		Assert.Equal(before + 2, Play.All<EnemyController>().Length);
		Assert.Empty(free);
	}

	[Fact]
	public void AppearTimeKeepsAAlwaysBOnlyByDayAndCOnlyByNight()
	{
		// For both day and night: n001 is always set, n002 only by day and n003 only by night. The
		// day flag is set after InGameScene is reached, and two frames run before the check.
		foreach (bool day in new[] { true, false })
		{
			Play.GuestInMenu();
			Play.Do("tap PlayButton");
			Play.InScene("TipsScene", 60);
			Play.Do("tap SkipButton");
			Assert.True(Play.Until(() => Host.SceneName == "InGameScene"));
			DataManager.GetInstance().m_bIsDay = day;
			Program.Frames(2);
			Assert.True(Satisfied["n001"]);
			Assert.Equal(day, Satisfied["n002"]);
			Assert.Equal(!day, Satisfied["n003"]);
		}
	}
}
