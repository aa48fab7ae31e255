// The loading screen between the menu and the next scene, and the story of a first play.
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LoadingAndStoryTests
{
	[Fact]
	public void LoadingShowsAHintLoadsEveryEnemyPageCountsPressesAndOpensTheNextScene()
	{
		Play.GuestInMenu();
		// The press counter is read first, because an earlier run may already have stored a value.
		int before = DataManager.GetInstance().m_iPressLoading;
		Play.Do("tap TipsButton");
		Play.InScene("LoadingScene");
		// The hint shown must be one of Hint1 to Hint5.
		string[] hints = Enumerable.Range(1, 5).Select(i => Localization.Get("Hint" + i)).ToArray();
		Assert.Contains(Play.Text("HintLabel"), hints);
		// Each of the five taps on the loading button is counted.
		for (int i = 0; i < 5; i++) Play.Do("tap LoadingButton");
		Assert.True(Play.Until(() => Play.Text("PreLabel").Length > 0));
		StringBuilder tips = new StringBuilder();
		for (int i = 1; i <= 16; i++) tips.Append(Localization.Get("Tip" + i));
		// PreLabel holds Tip1 to Tip16 joined with no separator.
		Assert.Equal(tips.ToString(), Play.Text("PreLabel"));
		Play.InScene("TipsScene");
		// Loading fills thirteen enemy entries.
		Assert.Equal(13, DataManager.GetInstance().m_DictEnemyData.Count);
		Assert.Equal(before + 5, DataManager.GetInstance().m_iPressLoading);
		// The counter rises by exactly the five taps and is also saved under PressLoading.
		Assert.Equal(before + 5, PlayerPrefs.GetInt("PressLoading"));
	}

	[Fact]
	public void ARetryAnsweredAfterLoadingTimeStillOpensTheNextScene()
	{
		Play.GuestInMenu();
		Play.StopServer();
		Play.Do("tap TipsButton");
		Play.InScene("LoadingScene");
		Assert.True(Play.Until(() => Play.Find("RightButton") != null));
		// With the server down, 150 frames pass before it returns, so the retry is answered only
		// after the loading time has run out.
		Program.Frames(5 * 30);
		Play.StartServer(false);
		Play.Do("tap RightButton");
		Play.InScene("TipsScene");
	}

	[Fact]
	public void AFirstPlayRunsTheStoryStepByStepThroughLoadingToTheTips()
	{
		Play.GuestInMenu();
		Play.Do("tap PlayButton");
		Play.InScene("StoryScene");
		StoryController story = Play.All<StoryController>().Single();
		foreach (string step in new[] { "S1Talk2", "S2", "S3Focus", "S4Focus", "S5Gate1", "S5Gate4", "S6", "S7" })
			Assert.True(Play.Until(() => Play.Find(step) != null, 30), step);
		// Gives the texture on the named object, or null while that object does not exist.
		System.Func<string, Texture> shown = name => Play.Find(name) == null ? null : Play.Find(name).GetComponent<UITexture>().mainTexture;
		Assert.True(Play.Until(() => shown("S7Omi2") == story.S7OmiDamange));
		Assert.True(Play.Until(() => shown("S8Omi") == story.S8Img));
		// The S8 picture is replaced by its gun version, and the plain one is removed.
		Assert.True(Play.Until(() => Play.Find("S8Omi") == null && Play.Find("S8OmiGun") != null));
		Assert.True(Play.Until(() => Play.Find("baseWhite") != null && shown("BG") == story.BGTexture));
		Play.InScene("LoadingScene", 30);
		// Coming from the story sets m_bIsFromStory before the loader moves on to the tips.
		Assert.True(DataManager.GetInstance().m_bIsFromStory);
		Play.InScene("TipsScene");
	}
}
