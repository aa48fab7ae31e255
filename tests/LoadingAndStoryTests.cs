// Issue 9: the loading screen between the menu and the next scene, and the story of a first play.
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
		int before = DataManager.GetInstance().m_iPressLoading;
		Play.Do("tap TipsButton");
		Play.InScene("LoadingScene");
		string[] hints = Enumerable.Range(1, 5).Select(i => Localization.Get("Hint" + i)).ToArray();
		Assert.Contains(Play.Text("HintLabel"), hints);
		for (int i = 0; i < 5; i++) Play.Do("tap LoadingButton");
		Assert.True(Play.Until(() => Play.Text("PreLabel").Length > 0));
		StringBuilder tips = new StringBuilder();
		for (int i = 1; i <= 16; i++) tips.Append(Localization.Get("Tip" + i));
		Assert.Equal(tips.ToString(), Play.Text("PreLabel"));
		Play.InScene("TipsScene");
		Assert.Equal(13, DataManager.GetInstance().m_DictEnemyData.Count);
		Assert.Equal(before + 5, DataManager.GetInstance().m_iPressLoading);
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
		Program.Frames(5 * 30);
		Play.StartServer(false);
		Play.Do("tap RightButton");
		Play.InScene("TipsScene");
	}

	[Fact]
	public void AFirstPlayRunsTheStoryByItselfThroughLoadingToTheTips()
	{
		Play.GuestInMenu();
		Play.Do("tap PlayButton");
		Play.InScene("StoryScene");
		Play.InScene("LoadingScene", 60);
		Assert.True(DataManager.GetInstance().m_bIsFromStory);
		Play.InScene("TipsScene");
	}
}
