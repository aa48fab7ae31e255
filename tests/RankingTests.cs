// Issue 14: the ranking screen: personal, world and friends lists, medals, the own row, avatars.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class RankingTests
{
	static RankingObjectScript[] Rows()
	{
		return Host.Objects.Select(o => o.GetComponent<RankingObjectScript>()).Where(r => r != null).ToArray();
	}

	static void Loaded()
	{
		Assert.True(Play.Until(() => Play.Find("LoadingBar") == null && Rows().Length > 0));
	}

	[Fact]
	public void PersonalWorldAndFriendsListsShowTheRecordedScoresMedalsTheOwnRowAndAvatars()
	{
		Play.GuestInMenu();
		Play.EditServerState(state => state["scores"] = new JsonArray(new[] { 500, 2500, 1200 }.Select(s => (JsonNode)new JsonObject { ["member_id"] = 1, ["score"] = s, ["date"] = "2026-12-01" }).ToArray()));

		Play.Do("tap RankingButton");
		Play.InScene("RankingScene");
		Loaded();
		Assert.Equal("UI_ranking_button_clicked", Play.Find("Person").GetComponent<UIButton>().normalSprite);
		RankingObjectScript[] rows = Rows();
		Assert.All(rows, r => Assert.Equal("RankingUserObject(Clone)", r.name));
		Assert.Equal(new[] { "2500", "1200", "500" }, rows.Select(r => r.RankingScoreLabel.text));
		Assert.Equal(new[] { "UI_ranking_bg1", "UI_ranking_bg2", "UI_ranking_bg1" }, rows.Select(r => r.BGTexture.mainTexture.name));

		Play.Do("tap World");
		Loaded();
		rows = Rows();
		Assert.Equal(14, rows.Length);
		Assert.Equal("UI_ranking_bg_self", rows[0].BGTexture.mainTexture.name);
		Assert.Equal("11", rows[0].RankingNumLabel.text);
		Assert.Equal(new[] { "UI_ranking_icon_1st", "UI_ranking_icon_2nd", "UI_ranking_icon_3rd" }, rows.Skip(1).Take(3).Select(r => r.RankingIcon.spriteName));
		Assert.Equal("4", rows[4].RankingNumLabel.text);
		Assert.Equal("Aki", rows[1].UserName.text);
		Assert.True(Play.Until(() => rows[1].UserIcon.mainTexture.name == "p01.png"));
		string cache = DataManager.GetInstance().m_strImagePath;
		Assert.True(Play.Until(() => Directory.Exists(cache) && Directory.GetFiles(cache).Length == 12));

		Play.Do("tap World");
		Loaded();
		Assert.True(Play.Until(() => Directory.GetFiles(cache).Select(Path.GetFileName).Contains(Rows()[1].UserIcon.mainTexture.name)));

		Play.Do("tap Friends");
		Loaded();
		Assert.Equal("FB", PlayerPrefs.GetString("LoginRecord"));
		Assert.Equal(new[] { "Player G000001", "Aki", "Dana", "Gus", "Jun", "Player G000001" }, Rows().Select(r => r.UserName.text));

		Play.Start(false);
		Assert.False(Directory.Exists(cache));
	}

	[Fact]
	public void RowsShowMedalsForTheTopThreeExceptTheOwnRowAndArrowsFollowTheScrollBar()
	{
		Play.GuestInMenu();
		Play.Do("tap RankingButton");
		Play.InScene("RankingScene");
		Play.Do("tap World");
		Loaded();
		RankingObjectScript[] rows = Rows();
		Assert.Equal(13, rows.Length);
		Assert.Equal(new[] { "UI_ranking_bg_self", "0", "13" }, new[] { rows[0].BGTexture.mainTexture.name, rows[0].RankingScoreLabel.text, rows[0].RankingNumLabel.text });
		Assert.Equal(new[] { "Aki", "UI_ranking_icon_1st" }, new[] { rows[1].UserName.text, rows[1].RankingIcon.spriteName });

		object[][] cases = { new object[] { 0, 2, 10, true }, new object[] { 1, 1, 9, false }, new object[] { 2, 3, 8, false }, new object[] { 3, 4, 7, false } };
		foreach (object[] c in cases)
		{
			RankingObjectScript row = ((GameObject)Object.Instantiate(Resources.Load("RankingObject"))).GetComponent<RankingObjectScript>();
			row.gameObject.SendMessage("InitializeData", new object[] { c[0], c[1], c[2], c[3], "nick", string.Empty });
			int rank = (int)c[1];
			bool medal = rank < 4 && !(bool)c[3];
			Assert.Equal(!medal, row.RankingNumLabel.enabled);
			Assert.Equal(medal, row.RankingIcon.enabled);
			if (medal) Assert.Equal(new[] { "", "UI_ranking_icon_1st", "UI_ranking_icon_2nd", "UI_ranking_icon_3rd" }[rank], row.RankingIcon.spriteName);
			else Assert.Equal(rank.ToString(), row.RankingNumLabel.text);
			string bg = (bool)c[3] ? "UI_ranking_bg_self" : (int)c[0] % 2 == 1 ? "UI_ranking_bg2" : "UI_ranking_bg1";
			Assert.Equal(bg, row.BGTexture.mainTexture.name);
		}

		RankingManager manager = Play.Find("UI Root").GetComponent<RankingManager>();
		foreach (float[] c in new[] { new[] { 0.5f, 1, 1 }, new[] { 1f, 0, 1 }, new[] { 0f, 1, 0 } })
		{
			manager.ScrollBar.value = c[0];
			Assert.Equal(c[1], manager.DownArrow.alpha);
			Assert.Equal(c[2], manager.UPArrow.alpha);
		}
		manager.ScrollBar.alpha = 0;
		manager.ScrollBar.value = 0.5f;
		Assert.Equal(0f, manager.DownArrow.alpha);
		Assert.Equal(0f, manager.UPArrow.alpha);
	}
}
