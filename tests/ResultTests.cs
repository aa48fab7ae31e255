// The result screen after a round: the score counting up, the aliens killed in order
// with their counts, the new collection stop, and the way on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests
{
	static string[] Digits(GameObject parent)
	{
		// Returns the sprite names of the parent's "ScoreNum(Clone)" children, in child order.
		return parent.transform.Cast<Transform>().Where(t => t.name == "ScoreNum(Clone)").Select(t => t.GetComponent<UISprite>().spriteName).ToArray();
	}

	static string[] Expected(int number, int slots)
	{
		string text = number.ToString();
		// Pads on the left with "UI_number_00" up to the given number of slots, and turns each
		// digit d into "UI_number_0" + d. For example, Expected(42, 4) gives text "42" with 2
		// padding slots, so the result is UI_number_00, UI_number_00, UI_number_04, UI_number_02.
		return Enumerable.Range(0, slots).Select(i => i < slots - text.Length ? "UI_number_00" : "UI_number_0" + text[i - (slots - text.Length)]).ToArray();
	}

	[Fact]
	public void AfterARoundTheScoreCountsUpAndTheKilledAliensFollowStoppingAtEachNewOne()
	{
		Play.ToRound();
		RoundTests.Hunt();
		GameObject score = Play.Find("ScoreLabel");
		int total = GameController._TotalScore;
		// The score always gets at least six digit sprites, and more when the total has more
		// digits.
		Assert.Equal(System.Math.Max(6, total.ToString().Length), Digits(score).Length);
		// The score counts up, so the test polls until the sprites spell the final total in the
		// slots shown.
		Assert.True(Play.Until(() => Digits(score).SequenceEqual(Expected(total, Digits(score).Length))));
		// A new guest's first round is always a new high score, so the new-rank tag appears and
		// the high-score texture fades in fully.
		Assert.True(DataManager.GetInstance().m_bIsNewHighScore);
		Assert.NotNull(Play.Find("NewRankTag"));
		Assert.True(Play.Until(() => Play.Find("NewHighScore").GetComponent<UITexture>().alpha == 1f));

		// Killed aliens are those with a count above zero, leaving out en000.
		Dictionary<string, int> kills = Play.Find("GameController").GetComponent<GameController>().KillEnemyCountDict
			.Where(p => p.Value > 0 && p.Key != "en000").ToDictionary(p => p.Key, p => p.Value);
		ResultObjectManager[] rows = Play.All<ResultObjectManager>();
		Assert.Equal(kills.Count, rows.Length);
		float[] heights = rows.Select(r => r.transform.parent).Distinct().Select(p => p.localPosition.y).ToArray();
		// Rows are laid out two to a parent, so 5 rows need (5+1)/2 = 3 parents. The descending
		// Distinct comparison fails if two parents share a height or if they do not run from top
		// to bottom.
		Assert.Equal((rows.Length + 1) / 2, heights.Length);
		Assert.Equal(heights.OrderByDescending(y => y).Distinct(), heights);
		// Each row's alien id is the name of the single child under Enemy, with "(Clone)" removed.
		// Rows are ordered by rising enemy score.
		int[] scores = rows.Select(r => DataManager.GetInstance().m_DictEnemyData[r.Enemy.transform.Cast<Transform>().Single().name.Replace("(Clone)", "")].m_iScore).ToArray();
		Assert.Equal(scores.OrderBy(x => x), scores);
		foreach (ResultObjectManager row in rows)
		{
			string id = row.Enemy.transform.Cast<Transform>().Single().name.Replace("(Clone)", "");
			// Count digits get no padding, so the number of slots equals the count's own length.
			Assert.Equal(Expected(kills[id], kills[id].ToString().Length), Digits(row.Count));
		}

		List<string> fresh = DataManager.GetInstance().m_ListNewCollected;
		// For a new guest every killed alien is newly collected.
		Assert.Equal(kills.Keys.OrderBy(k => k), fresh.OrderBy(k => k));
		Assert.NotNull(Play.Find("NewCollectTag"));
		for (int i = 0; i < rows.Length; i++)
		{
			// For each row in turn: the new-collection box comes to y 140, that row's count is
			// shown, the next row's count is still hidden, and the label gives the alien's name.
			// Tapping the box moves it to y 5000 before the next row is shown.
			Assert.True(Play.Until(() => Play.Find("NewCollection").transform.localPosition.y == 140), "row " + i);
			Assert.Equal(1f, rows[i].Count.GetComponent<UISprite>().alpha);
			if (i + 1 < rows.Length) Assert.Equal(0f, rows[i + 1].Count.GetComponent<UISprite>().alpha);
			string id = rows[i].Enemy.transform.Cast<Transform>().Single().name.Replace("(Clone)", "");
			Assert.Equal(DataManager.GetInstance().m_DictEnemyData[id].m_strName, Play.Text("NewCollectionLabel"));
			Play.Do("tap NewCollection");
			Assert.Equal(5000f, Play.Find("NewCollection").transform.localPosition.y);
		}
		CollectionTests.Open();
	}

	[Fact]
	public void ScoreAndCountAreSplitIntoDigitSprites()
	{
		Play.ToRound();
		// The total is set and ShowResult is called directly, without playing the round. Seven
		// digits are more than the six slots the score otherwise has.
		GameController._TotalScore = 1234567;
		Play.Find("GameController").GetComponent<GameController>().ShowResult();
		GameObject score = Play.Find("ScoreLabel");
		Assert.True(Play.Until(() => Digits(score).SequenceEqual(Expected(1234567, 7))));

		GameObject row = (GameObject)Object.Instantiate(Resources.Load("ResultObject"));
		row.SendMessage("InitializeData", new object[] { "en001", 7 });
		// A single row initialized with id en001 and count 7 shows one digit sprite.
		Assert.Equal(Expected(7, 1), Digits(row.GetComponent<ResultObjectManager>().Count));
	}
}
