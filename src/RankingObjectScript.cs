/*
 * Fills one ranking-list row from an array of boxed values: odd rows get a striped background,
 * ranks 1 to 3 get a medal sprite instead of a number, and the score is printed. InitializeData
 * does the same and adds a highlight for the player's own row, the nickname and an avatar loaded
 * asynchronously.
 */
using UnityEngine;

public class RankingObjectScript : MonoBehaviour {

	public UITexture BGTexture;
	
	public Texture	Texture2;
	public Texture	TextureSelf;
	
	public UISprite RankingIcon;
	public UILabel RankingNumLabel;
	public UILabel RankingScoreLabel;
	
	public UITexture UserIcon;
	public UILabel UserName;

	// Use this for initialization
	void InitializeUserData (object[] passObject) {

		// The casts throw unless entries 0 to 2 are boxed ints, in the order row index, rank,
		// score.
		int rowIndex = (int)passObject[0];
		int ranking = (int)passObject[1];
		int score = (int)passObject[2];
		
		// Row 3 gives 3 % 2 = 1, so it takes Texture2; even rows keep their current texture.
		if( 0 != rowIndex % 2 ) { BGTexture.mainTexture = Texture2; }
		
		if(ranking < 4)
		{
			if(ranking == 1) { RankingIcon.spriteName = "UI_ranking_icon_1st"; }
			else if(ranking == 2) { RankingIcon.spriteName = "UI_ranking_icon_2nd"; }
			else if(ranking == 3) { RankingIcon.spriteName = "UI_ranking_icon_3rd"; }
			
			RankingNumLabel.enabled = false;
		}
		else
		{
			RankingIcon.enabled = false;
			RankingNumLabel.text = ranking.ToString();
		}
		
		RankingScoreLabel.text = score.ToString();
	}
	
	void InitializeData(object[] passObject)
	{
		int		rowIndex = (int)passObject[0];
		int		ranking = (int)passObject[1];
		int		score = (int)passObject[2];
		bool	isSelf = (bool)passObject[3];
		string	nick = (string)passObject[4];
		string	url = (string)passObject[5];
		
		if(isSelf) { BGTexture.mainTexture = TextureSelf; }
		else if( 0 != rowIndex % 2 ) { BGTexture.mainTexture = Texture2; }
		
		// The player's own row always shows a numeric rank, even for ranks 1 to 3, and its texture
		// also overrides the odd-row stripe.
		if(ranking < 4 && false == isSelf)
		{
			if(ranking == 1) { RankingIcon.spriteName = "UI_ranking_icon_1st"; }
			else if(ranking == 2) { RankingIcon.spriteName = "UI_ranking_icon_2nd"; }
			else if(ranking == 3) { RankingIcon.spriteName = "UI_ranking_icon_3rd"; }
			
			RankingNumLabel.enabled = false;
		}
		else
		{
			RankingIcon.enabled = false;
			RankingNumLabel.text = ranking.ToString();
		}
		
		RankingScoreLabel.text = score.ToString();
		
		UserName.text = nick;
		
		// An empty URL leaves UserIcon unchanged.
		if(url.Length > 0) { AsyncImageDownload.Instance.SetAsyncImage(url, UserIcon); }
	}
}
