// The ranking screen: personal, world and friends lists, medals, the own row, avatars.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class RankingTests
{
	/// <summary>
	/// Rows come back in the order their objects were made, so an index follows the order in which
	/// the list built its rows.
	/// </summary>
	static RankingObjectScript[] Rows() { return Play.All<RankingObjectScript>(); }

	static void Loaded()
	{
		// A list counts as loaded once the loading bar is gone and at least one row exists. If
		// that has not happened within Until's default 20 seconds, the test fails.
		Assert.True(Play.Until(() => Play.Find("LoadingBar") == null && Rows().Length > 0));
	}

	[Fact]
	public void PersonalWorldAndFriendsListsShowTheRecordedScoresMedalsTheOwnRowAndAvatars()
	{
		Play.GuestInMenu();
		// The server's scores are replaced by three scores for member 1: 500, 2500 and 1200.
		// EditServerState stops the server, writes the file and starts the server again, so the
		// ranking reads these scores.
		Play.EditServerState(state => state["scores"] = new JsonArray(new[] { 500, 2500, 1200 }.Select(s => (JsonNode)new JsonObject { ["member_id"] = 1, ["score"] = s, ["date"] = "2026-12-01" }).ToArray()));

		Play.Do("tap RankingButton");
		Play.InScene("RankingScene");
		Loaded();
		// The personal tab is the one selected when the ranking opens.
		Assert.Equal("UI_ranking_button_clicked", Play.Find("Person").GetComponent<UIButton>().normalSprite);
		RankingObjectScript[] rows = Rows();
		Assert.All(rows, r => Assert.Equal("RankingUserObject(Clone)", r.name));
		// Personal scores are listed from highest to lowest. Their backgrounds alternate bg1, bg2,
		// bg1, starting with bg1 at the top.
		Assert.Equal(new[] { "2500", "1200", "500" }, rows.Select(r => r.RankingScoreLabel.text));
		Assert.Equal(new[] { "UI_ranking_bg1", "UI_ranking_bg2", "UI_ranking_bg1" }, rows.Select(r => r.BGTexture.mainTexture.name));

		Play.Do("tap World");
		Loaded();
		rows = Rows();
		// The world list has 14 rows. The own row comes first with rank 11, the next three rows
		// carry the 1st, 2nd and 3rd medals, and the row after them shows the plain number 4.
		Assert.Equal(14, rows.Length);
		Assert.Equal("UI_ranking_bg_self", rows[0].BGTexture.mainTexture.name);
		Assert.Equal("11", rows[0].RankingNumLabel.text);
		Assert.Equal(new[] { "UI_ranking_icon_1st", "UI_ranking_icon_2nd", "UI_ranking_icon_3rd" }, rows.Skip(1).Take(3).Select(r => r.RankingIcon.spriteName));
		Assert.Equal("4", rows[4].RankingNumLabel.text);
		Assert.Equal("Aki", rows[1].UserName.text);
		// Avatars load after the rows, so Until polls until the top entry's texture is named
		// p01.png.
		Assert.True(Play.Until(() => rows[1].UserIcon.mainTexture.name == "p01.png"));

		Play.Do("tap World");
		Loaded();
		string cache = DataManager.GetInstance().m_strImagePath;
		// After the world list is reloaded, the image cache folder must hold a file named like the
		// avatar texture of the top entry.
		Assert.True(Play.Until(() => Directory.Exists(cache) && Directory.GetFiles(cache).Select(Path.GetFileName).Contains(Rows()[1].UserIcon.mainTexture.name)));

		Play.Do("tap Friends");
		Loaded();
		Assert.Equal("FB", PlayerPrefs.GetString("LoginRecord"));
		// On the friends tab the login record reads "FB". The list starts and ends with "Player
		// G000001", with the four friends in alphabetical order between.
		Assert.Equal(new[] { "Player G000001", "Aki", "Dana", "Gus", "Jun", "Player G000001" }, Rows().Select(r => r.UserName.text));
	}

	[Fact]
	public void APlayerWithoutAScoreHasAnOwnRowTheOwnRowHasNoMedalAndArrowsFollowTheScrollBar()
	{
		Play.GuestInMenu();
		Play.Do("tap RankingButton");
		Play.InScene("RankingScene");
		// A tab tapped while the world ranking's pages are still loading waits for them.
		Assert.True(Play.Until(() => Play.Find("LoadingBar") == null));
		// Both clicks are sent within one frame, straight through SendMessage. The World tab still
		// ends selected, so the Person click is not acted on while the world list loads.
		Play.Find("World").SendMessage("OnClick");
		Play.Find("Person").SendMessage("OnClick");
		Loaded();
		Assert.Equal("UI_ranking_button_clicked", Play.Find("World").GetComponent<UIButton>().normalSprite);
		RankingObjectScript[] rows = Rows();
		// A new guest has no score. The world list has 13 rows, and the own row comes first with
		// score 0 and rank 13, followed by the top entry with the 1st medal.
		Assert.Equal(13, rows.Length);
		Assert.Equal(new[] { "UI_ranking_bg_self", "0", "13" }, new[] { rows[0].BGTexture.mainTexture.name, rows[0].RankingScoreLabel.text, rows[0].RankingNumLabel.text });
		Assert.Equal(new[] { "Aki", "UI_ranking_icon_1st" }, new[] { rows[1].UserName.text, rows[1].RankingIcon.spriteName });

		// A standalone row is built from the RankingObject resource. By the asserts, the second
		// value of InitializeData sets the number shown and true marks it as the own row.
		RankingObjectScript own = ((GameObject)Object.Instantiate(Resources.Load("RankingObject"))).GetComponent<RankingObjectScript>();
		own.gameObject.SendMessage("InitializeData", new object[] { 0, 2, 10, true, "nick", string.Empty });
		Assert.True(own.RankingNumLabel.enabled);
		// An own row shows its number and hides the medal icon, even at rank 2, where other rows
		// carry a medal.
		Assert.False(own.RankingIcon.enabled);
		Assert.Equal("2", own.RankingNumLabel.text);
		Assert.Equal("UI_ranking_bg_self", own.BGTexture.mainTexture.name);

		RankingManager manager = Play.Find("UI Root").GetComponent<RankingManager>();
		// Each triple holds a scroll value, the expected down-arrow alpha and the expected
		// up-arrow alpha. At 0.5 both arrows show, at 1 only the up arrow shows, and at 0 only the
		// down arrow shows.
		foreach (float[] c in new[] { new[] { 0.5f, 1, 1 }, new[] { 1f, 0, 1 }, new[] { 0f, 1, 0 } })
		{
			manager.ScrollBar.value = c[0];
			Assert.Equal(c[1], manager.DownArrow.alpha);
			Assert.Equal(c[2], manager.UPArrow.alpha);
		}
		// Once the scroll bar itself is hidden with alpha 0, both arrows stay hidden whatever its
		// value.
		manager.ScrollBar.alpha = 0;
		manager.ScrollBar.value = 0.5f;
		Assert.Equal(0f, manager.DownArrow.alpha);
		Assert.Equal(0f, manager.UPArrow.alpha);
	}
}
