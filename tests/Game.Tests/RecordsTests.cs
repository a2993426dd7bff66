/*
 * Plays levels through the GameManager, then checks what a fresh GameManager reads back:
 * completion, high score and best time.
 */
using UnityEngine;
using Xunit;

public class RecordsTests : GameTest {
	[Fact]
	public void CompletedLevelKeepsScoreTimeAndCompletion() {
		Disassemble lid = Part("Lid", 8), screw = Part("Screw", 4), sticker = Part("Sticker", 2);
		// Because the Sticker is optional, it counts as the one bonus part, so only the Lid and
		// the Screw are needed to complete the level.
		sticker.isOptional = true;
		Host.RunFrames(1);
		GameManager gm = GameManager.GetInstance();
		gm.OnLoadLevel(3);
		Assert.Equal(2, gm.GetParts());
		Assert.Equal(1, gm.GetBonusParts());

		Host.RunSeconds(61f, 0.5f);
		TakeOff(lid);
		Assert.Equal(1, gm.GetParts());
		Assert.False(gm.IsLevelCompleted());
		TakeOff(screw);
		Assert.True(gm.IsLevelCompleted());
		// The score of 12 is the Lid's 8 plus the Screw's 4; the optional Sticker adds nothing.
		Assert.Equal(12, gm.GetScore());

		GameManager fresh = FreshGameManager();
		Assert.True(fresh.HasLevelBeenCompleted(3));
		Assert.False(fresh.HasLevelBeenCompleted(2));
		fresh.OnLoadLevel(3);
		Assert.Equal(12, fresh.GetHiScore());
		Assert.InRange(fresh.GetBestTime(), 61f, 62f);
	}

	[Fact]
	public void TimerPausedMidLevelKeepsTheTimeBeforeThePause() {
		Disassemble lid = Part("Lid", 8);
		Host.RunFrames(1);
		GameManager gm = GameManager.GetInstance();
		gm.OnLoadLevel(5);
		gm.EnableTimer(true);
		Host.RunSeconds(40f, 0.5f);
		gm.EnableTimer(false);
		// These 30 paused seconds are not counted, so the 40 and 30 timed seconds give the 70 to
		// 71 range below.
		Host.RunSeconds(30f, 0.5f);
		gm.EnableTimer(true);
		Host.RunSeconds(30f, 0.5f);
		TakeOff(lid);
		GameManager fresh = FreshGameManager();
		fresh.OnLoadLevel(5);
		Assert.InRange(fresh.GetBestTime(), 70f, 71f);
	}

	[Fact]
	public void LevelWithBombUsedKeepsNoRecord() {
		Disassemble lid = Part("Lid", 8);
		Host.RunFrames(1);
		GameManager gm = GameManager.GetInstance();
		gm.OnLoadLevel(4);
		Host.RunSeconds(61f, 0.5f);
		// An exploded part still completes the level, but it scores 0 and saves neither completion
		// nor records.
		lid.isExploded = true;
		TakeOff(lid);
		Assert.True(gm.IsLevelCompleted());
		Assert.Equal(0, gm.GetScore());

		GameManager fresh = FreshGameManager();
		Assert.False(fresh.HasLevelBeenCompleted(4));
		fresh.OnLoadLevel(4);
		Assert.Equal(0, fresh.GetHiScore());
		Assert.Equal(Mathf.Infinity, fresh.GetBestTime());
	}
}
