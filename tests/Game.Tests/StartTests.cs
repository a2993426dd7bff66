/*
 * Plays the scripted level 1 walkthrough with its output discarded, then checks the completion
 * panel's texts and that a fresh GameManager reads the saved score of 32 and a best time of about
 * a minute.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {
	[Fact]
	public void WalkthroughCompletesTheLevelAndSavesItsRecords() {
		LevelUI level = Walkthrough.Play(TextWriter.Null);

		Assert.True(level.completePanel.activeSelf);
		Assert.Equal("Disassembled!", level.completeTitleText.text);
		Assert.Equal("32", level.completeScoreText.text);
		Assert.Equal("32  New!", level.completeHighScoreText.text);
		Assert.StartsWith("01:0", level.completeTimeText.text);
		GameManager fresh = FreshGameManager();
		Assert.True(fresh.HasLevelBeenCompleted(1));
		fresh.OnLoadLevel(1);
		Assert.Equal(32, fresh.GetHiScore());
		Assert.InRange(fresh.GetBestTime(), 60f, 70f);
	}
}
