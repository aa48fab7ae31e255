// The collection screen: every alien with its collected flag, the share collected, the
// description, and NEW marks shown once.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class CollectionTests
{
	static CollectionOMIScript[] Entries() { return Play.All<CollectionOMIScript>(); }

	/// <summary>
	/// Reads the private m_EnemyKey field by reflection. This id is what every assertion below
	/// matches against DataManager keys and sprite names.
	/// </summary>
	static string Id(CollectionOMIScript entry) { return (string)typeof(CollectionOMIScript).GetField("m_EnemyKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entry); }

	internal static void Open()
	{
		Play.Do("tap CollectButton");
		Play.InScene("CollectionScene");
		// Entries existing is not enough: the loading bar must also be gone before the grid counts
		// as ready.
		Assert.True(Play.Until(() => Entries().Length > 0 && Play.Find("LoadingBar") == null));
	}

	[Fact]
	public void TheGridShowsCollectedAndMissingAliensTheShareAndNewMarksOnce()
	{
		Play.ToRound();
		RoundTests.Hunt();
		// Snapshot of the ids the hunt marked as newly collected. It is taken before the screen
		// opens, since opening the screen clears the stored list (see the NewCollected check
		// below).
		string[] fresh = DataManager.GetInstance().m_ListNewCollected.ToArray();
		Assert.NotEmpty(fresh);
		Open();
		CollectionOMIScript[] entries = Entries();
		Assert.Equal(12, entries.Length);
		// Twelve entries are shown and en000 is never one of them. The parents of the entries
		// group them into four rows.
		Assert.DoesNotContain("en000", entries.Select(Id));
		GameObject[] rows = entries.Select(e => e.transform.parent.gameObject).Distinct().ToArray();
		Assert.Equal(4, rows.Length);
		foreach (CollectionOMIScript entry in entries)
		{
			// A collected entry shows the "getted" board and its NEW mark, hides the wanted label,
			// and carries one child model whose panel depth is 2. A missing entry instead shows
			// the silhouette sprite named after its own id.
			bool collected = fresh.Contains(Id(entry));
			Assert.Equal(collected ? "UI_collection_board_getted" : "UI_collection_board_not get", entry.GetComponent<UIButton>().normalSprite);
			Assert.Equal(!collected, entry.WantedLabel.activeSelf);
			Assert.Equal(collected, entry.NewObject.activeSelf);
			Assert.Equal(collected, entry.OMIObject.transform.childCount == 1);
			if (collected) Assert.Equal(2, entry.OMIObject.GetComponentInChildren<UIPanel>().depth);
			else Assert.Equal("UI_collection_badomi_" + Id(entry), entry.OMIObject.GetComponent<UISprite>().spriteName);
		}
		// Integer division, with num3 showing the ones digit: for example 5 collected gives 500 /
		// 12 = 41, so num3 shows UI_number_01.
		int share = fresh.Length * 100 / 12;
		Assert.Equal("UI_number_0" + share % 10, Play.SpriteName("num3"));
		// Opening the screen leaves the stored NewCollected value empty, which is why the marks
		// should not return.
		Assert.Equal("", PlayerPrefs.GetString("NewCollected"));

		CollectionOMIScript missing = entries.First(e => !fresh.Contains(Id(e)));
		// Clicking a missing alien shows its unobtained description one frame later; closing
		// removes the whole description object.
		missing.gameObject.SendMessage("OnClick");
		Program.Frames(1);
		Assert.Equal(DataManager.GetInstance().m_DictEnemyData[Id(missing)].m_strUnobtainedDesp, Play.Text("OMIDesp"));
		Play.Do("tap CloseDespButton");
		Assert.Null(Play.Find("DescriptionObject"));

		Play.Do("tap MenuButton");
		Play.InScene("MenuScene");
		Open();
		// After a round trip through the menu no NEW mark is active, so each mark is shown only
		// once.
		Assert.DoesNotContain(Entries(), e => e.NewObject.activeSelf);
	}

	[Fact]
	public void TheShareIsTruncatedToOneTwoOrThreeDigits()
	{
		Play.GuestInMenu();
		// Builds en001 to en012, since the "000" format pads to three digits.
		string[] ids = Enumerable.Range(1, 12).Select(i => "en" + i.ToString("000")).ToArray();
		foreach (int n in new[] { 1, 6, 12 })
		{
			// Overwrites the first account's collected list on the server with the first n ids
			// before each opening.
			Play.EditServerState(state => state["accounts"][0]["collected"] = new JsonArray(ids.Take(n).Select(id => (JsonNode)id).ToArray()));
			Open();
			// Keeps only the digit sprites that are enabled, in num1, num2, num3 order.
			string[] shown = new[] { "num1", "num2", "num3" }.Where(d => Play.Find(d).GetComponent<UISprite>().enabled).Select(Play.SpriteName).ToArray();
			// 1 of 12 gives 100 / 12 = 8 (one digit), 6 gives 50 (two digits), and 12 gives 100
			// (three digits).
			string[] expected = n == 1 ? new[] { "UI_number_08" } : n == 6 ? new[] { "UI_number_05", "UI_number_00" } : new[] { "UI_number_01", "UI_number_00", "UI_number_00" };
			Assert.Equal(expected, shown);
			Play.Do("tap MenuButton");
			Play.InScene("MenuScene");
		}
	}

	[Fact]
	public void AMissingAlienShowsItsOwnSilhouetteUpToNumber24ElseTheFirst()
	{
		Play.GuestInMenu();
		Open();
		// en024 still has its own silhouette; en025, and an id that does not parse as a number,
		// both fall back to en001's.
		foreach (string[] pair in new[] { new[] { "en024", "UI_collection_badomi_en024" }, new[] { "en025", "UI_collection_badomi_en001" }, new[] { "enx7", "UI_collection_badomi_en001" } })
		{
			CollectionData data = new CollectionData();
			data.m_strEnemyId = pair[0];
			// Registers collection data under the id so that InitializeData and ShowDesp can find
			// an entry for it.
			DataManager.GetInstance().m_DictCollectionData[pair[0]] = data;
			GameObject entry = (GameObject)Object.Instantiate(Resources.Load("CollectionOMIObject"));
			entry.SendMessage("InitializeData", pair[0]);
			Assert.Equal(pair[1], entry.GetComponent<CollectionOMIScript>().OMIObject.GetComponent<UISprite>().spriteName);
			// The description panel must pick the same silhouette as the grid entry.
			Play.Find("CollectionManager").SendMessage("ShowDesp", pair[0]);
			Assert.Equal(pair[1], Play.SpriteName("OMISprite"));
		}
	}
}
