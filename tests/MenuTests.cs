// The menu's options, the Facebook link and the way on to the story.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// The four language buttons in the option box. Highlighted searches them for the one that
	/// shows the clicked sprite.
	/// </summary>
	static string[] LanguageButtons = { "TChineseButton", "JapanButton", "SChineseButton", "EnglishButton" };

	static string Highlighted()
	{
		// Single throws when no button, or more than one, has "Button_sub_click" as its normal
		// sprite, so every call also checks that exactly one language is highlighted.
		return LanguageButtons.Single(b => Play.Find(b).GetComponent<UIButton>().normalSprite == "Button_sub_click");
	}

	[Fact]
	public void SoundAndLanguageAreKeptTheFacebookLinkIsRecordedAndPlayLeadsToTheStory()
	{
		// Starts from a fresh server and an empty player folder, logged in as a guest and standing
		// in the menu. The option box is not built until it is opened.
		Play.GuestInMenu();
		Assert.Null(Play.Find("OptionBox"));
		Play.Do("tap OptionButton");
		// A textured object keyed through LocalizeChangeTexture is placed under the open option
		// box. Choosing Japanese is then expected to swap its texture for the key with a "_jp"
		// suffix, which shows that objects already in the scene follow a language change.
		GameObject localized = new GameObject("LocalizedTitle");
		localized.transform.parent = Play.Find("OptionBox").transform;
		localized.AddComponent<UITexture>();
		localized.AddComponent<LocalizeChangeTexture>().key = "UI_login02_fb";
		// Sound off moves the highlight between the two sound buttons and also both pauses the
		// audio listener and sets its volume to zero.
		Play.Do("tap SoundOffButton");
		Assert.Equal("Button_sub_click", Play.SpriteName("SoundOffButton"));
		Assert.Equal("Button_sub_normal", Play.SpriteName("SoundOnButton"));
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);
		Play.Do("tap JapanButton");
		Assert.Equal("JapanButton", Highlighted());
		Assert.Equal("Japanese", Localization.language);
		// The chosen language shows up twice, as Localization's language name and as the short
		// code the data manager holds.
		Assert.Equal("ja", DataManager.GetInstance().m_strLanguage);
		Assert.Equal("UI_login02_fb_jp", localized.GetComponent<UITexture>().mainTexture.name);

		Play.Do("tap CopyrightButton");
		Assert.Null(Play.Find("OptionBox"));
		Assert.Equal(Localization.Get("CopyrightTitle"), Play.Text("TitleLabel"));
		Assert.Equal(Localization.Get("CopyrightContent"), Play.Text("MessageLabel"));
		Assert.Equal("ver 1.1.0.0", Play.Text("VersionLabel"));
		Assert.Null(Play.Find("RightButton"));
		Play.Do("tap CloseButton");
		Assert.Null(Play.Find("BigPopUpBox(Clone)"));

		Play.Do("tap FBButton");
		Assert.Null(Play.Find("Panel"));
		Play.InScene("StoryScene");
		Assert.Equal("FB", PlayerPrefs.GetString("LoginRecord"));
		JsonNode account = Play.ServerState()["accounts"][0];
		Assert.Equal(FB.AccessToken, (string)account["fb_token"]);

		// A restart that keeps the player folder keeps the paused sound and the Japanese language,
		// and no longer shows the Facebook button.
		Play.Start(false);
		Play.InScene("MenuScene");
		Assert.True(AudioListener.pause);
		Assert.Equal("Japanese", Localization.language);
		Assert.Null(Play.Find("FBButton"));
		Play.Do("tap OptionButton");
		Assert.Equal("JapanButton", Highlighted());
		// Sound on and English are chosen at the end, so the tests that run after this one, in
		// series in one process, do not start muted or in Japanese.
		Play.Do("tap SoundOnButton");
		Play.Do("tap EnglishButton");
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void ASavedLocaleHighlightsItsLanguageChineseVariantsAsTraditionalOthersAsEnglish()
	{
		Play.GuestInMenu();
		// Each pair is a saved Locale value and the button it should highlight. French is outside
		// the four languages and falls to English.
		foreach (string[] pair in new[] {
			new[] { "SimplifiedChinese", "SChineseButton" }, new[] { "TraditionalChinese", "TChineseButton" },
			new[] { "French", "EnglishButton" } })
		{
			// Save writes the pref before Start(false) reloads the game on the kept data folder,
			// so the option box reads this locale when it is opened.
			PlayerPrefs.SetString("Locale", pair[0]);
			PlayerPrefs.Save();
			Play.Start(false);
			Play.InScene("MenuScene");
			Play.Do("tap OptionButton");
			Assert.Equal(pair[1], Highlighted());
		}
		// The locale is set back to English so later tests do not inherit the last value tried.
		PlayerPrefs.SetString("Locale", "English");
		PlayerPrefs.Save();
	}
}
