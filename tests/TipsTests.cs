// The tutorial from its first alien to its end, its skip button and the trap and prop
// rules of tips mode.
using System.Linq;
using UnityEngine;
using Xunit;

public class TipsTests
{
	/// <summary>
	/// Every test starts here: it enters tips mode from the menu as a guest and waits for the tips
	/// scene.
	/// </summary>
	static void ToTips()
	{
		Play.GuestInMenu();
		Play.Do("tap TipsButton");
		Play.InScene("TipsScene");
	}

	static void WaitTip(int n)
	{
		// The expected text comes from Localization, so the check holds in any language; on
		// failure the message shows the tip that was on screen instead.
		string tip = Localization.Get("Tip" + n);
		Assert.True(Play.Until(() => Play.Text("TipContent") == tip), "Tip" + n + ", showing " + Play.Text("TipContent"));
	}

	static void Next(int tip)
	{
		WaitTip(tip);
		Assert.True(Play.Until(() => Play.Find("TipNext") != null), "no Next after Tip" + tip);
		Play.Do("tap TipNext");
	}

	/// <summary>Walks on the strip until the player stands under x, then fires until the object is gone.</summary>
	static bool KillAt(float x, string alien)
	{
		// Each poll walks to x, then swipes a 380-pixel horizontal stroke centred on every Ink
		// object; 40 is passed as the Until limit.
		return Play.Until(() =>
		{
			Play.WalkTo(x, 40);
			foreach (GameObject ink in GameObject.FindGameObjectsWithTag("Ink"))
			{
				// Dividing by Build.PixelToWorld turns a world position into the pixel coordinates
				// that swipe takes.
				Vector3 p = ink.transform.position / Build.PixelToWorld;
				Play.Do("swipe " + (int)(p.x - 190) + " " + (int)p.y + " " + (int)(p.x + 190) + " " + (int)p.y);
			}
			return Play.Find(alien) == null;
		}, 40);
	}

	static void BreakTrap(string block)
	{
		Assert.True(Play.Until(() => Play.Find(block) != null));
		// Single throws unless the block's parent has exactly one child named TimeBar.
		Transform bar = Play.Find(block).transform.parent.Cast<Transform>().Single(t => t.name == "TimeBar");
		Program.Frames(30);
		// After 30 frames the bar must still be full, so the trap's timer has not run down before
		// the first tap.
		Assert.Equal(1f, bar.localScale.x);
		Play.Do("tap " + block);
		// One tap shrinks the bar from 1 to 0.8, compared to three decimals, and must not yet
		// bring up TipNext.
		Assert.Equal(0.8f, bar.localScale.x, 3);
		Assert.Null(Play.Find("TipNext"));
		Assert.True(Play.Until(() => { Play.Do("tap " + block); return Play.Find("TipNext") != null; }, 10));
	}

	[Fact]
	public void TheTutorialPlaysThroughToItsEndAndReturnsToTheMenu()
	{
		ToTips();
		Assert.Equal(DataManager.EnemyState.STATE_TIPS, DataManager.GetInstance().m_eEnemyState);
		WaitTip(1);
		Assert.NotNull(Play.Find("TipHand"));
		// On Tip1 the hand's fifth animation component is enabled; Tip14 checks the sixth.
		Assert.True(Play.Find("TipHand").GetComponents<UI2DSpriteAnimationCustom>()[4].enabled);
		Assert.True(KillAt(177, "en001(Clone)"));
		Next(2);
		Next(3);
		Next(4);
		WaitTip(5);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Ink"));
		// One crossing is half a stroke; the way back completes it.
		GameObject blot = GameObject.FindGameObjectsWithTag("Ink")[0];
		Vector3 at = blot.transform.position / Build.PixelToWorld;
		Play.Do("swipe " + (int)(at.x + 190) + " " + (int)at.y + " " + (int)(at.x - 190) + " " + (int)at.y);
		Assert.Equal(1f, blot.GetComponent<UISprite>().alpha);
		Play.Do("swipe " + (int)(at.x - 190) + " " + (int)at.y + " " + (int)(at.x + 190) + " " + (int)at.y);
		Assert.Equal(0.7f, blot.GetComponent<UISprite>().alpha);
		Next(5);
		WaitTip(6);
		BreakTrap("IceObject");
		Play.Do("tap TipNext");
		WaitTip(7);
		BreakTrap("DizzyObject");
		Play.Do("tap TipNext");
		Next(8);
		Assert.True(KillAt(-178, "en010(Clone)"));
		Next(9);
		Next(10);
		Next(11);
		Next(12);
		Assert.True(Play.Until(() => Play.SpriteName("MissileItem1") == "Object_missile_noempty"));
		Next(13);
		WaitTip(14);
		Assert.True(Play.Find("TipHand").GetComponents<UI2DSpriteAnimationCustom>()[5].enabled);
		// Aliens are counted before the touch, so the check after Tip15 proves the blast removed
		// more than one.
		int aliens = Play.All<EnemyController>().Length;
		Play.Do("touch 177 357");
		WaitTip(15);
		Assert.True(aliens - Play.All<EnemyController>().Length > 1, aliens + " aliens before the blast");
		Next(15);
		Next(16);
		Play.InScene("MenuScene");
	}

	[Fact]
	public void SkipLeavesForTheMenuAndLogsIt()
	{
		ToTips();
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		System.Action<string> was = Host.Log;
		// The wrapper records each line and still forwards it; the old logger is restored right
		// after the tap, so only lines from that tap are captured.
		Host.Log = line => { log.Add(line); was(line); };
		Play.Do("tap SkipButton");
		Host.Log = was;
		Play.InScene("MenuScene");
		Assert.Contains("[analytics] screen 略過新手教學", log);
	}
}
