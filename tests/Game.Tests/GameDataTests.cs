/*
 * These tests read the shipped resource files through GlobalManager and ReadInfo and check the
 * size and shape of what comes back. They also feed the readers bad text to check that it gives
 * null, and re-read shipped data with Windows line ends and under a culture that uses a comma for
 * decimals. Resources.Register replaces a named resource, so a later read sees the new text.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The shipped game data (src/Resources) as ReadInfo and GlobalManager read it.
/// </summary>
public class GameDataTests : GameTest
{
	[Fact]
	public void StartReadsAllData()
	{
		GlobalManager.Initialize();

		Assert.Equal(7, GlobalManager.playerAttribute.Count);
		// Every difficulty row must have four values, and the first must be at least 1.
		Assert.True(GlobalManager.difficulty.Count >= 6 && GlobalManager.difficulty.TrueForAll(d => d.Count == 4 && d[0] >= 1));
		Assert.Equal(12, GlobalManager.bonus.Count);
		Assert.True(GlobalManager.sceneMap_kitchen_bottom[0, 0] && !GlobalManager.sceneMap_kitchen_bottom[105, 66]);
		Assert.True(GlobalManager.sceneMap_kitchen_top[210, 132] && !GlobalManager.sceneMap_kitchen_top[105, 66]);
		Assert.Equal(GlobalManager.TUTORIAL_AMOUNT, GlobalManager.tutorialList.Count);
		Assert.Equal(new[] { 7, 15, 17 }, new[] { GlobalManager.characterLevelUpNeedMoney.Count, GlobalManager.gunLevelUpNeedJewel.Count, GlobalManager.meleeLevelUpNeedMoney.Count });
		Assert.True(GlobalManager.gunLevelUpNeedMoney.TrueForAll(l => l.Count == 6));
		// If quitCalled is still false, no reader asked the application to quit while loading.
		Assert.False(Application.quitCalled);
	}

	[Fact]
	public void EveryStageReads()
	{
		GlobalManager.Initialize();
		// Indices 0 to 59 are the normal stages, whose type cycles through i % 6. Indices 60 and
		// 61 are read as endless stages 0 and 1, with types i − 54. For example, 60 gives type 6
		// and 61 gives type 7.
		for (int i = 0; i < 62; i++)
		{
			bool endless = i >= 60;
			StageInfo si = GlobalManager.ReadStageInfo(endless ? i - 60 : i, endless);
			Assert.Equal((StageType)(endless ? i - 54 : i % 6), si.type);
			// Every round must list 14 amounts. The != means a stage has rounds exactly when its
			// type is not endless1.
			Assert.True(si.rounds.TrueForAll(r => r.amount.Count == 14) && (si.rounds.Count > 0) != (si.type == StageType.endless1));
			// A positive limit is required only for types up to survive and for collection.
			Assert.True(si.limit > 0 || !(si.type <= StageType.survive || si.type == StageType.collection));
			Assert.True(si.doors.Length == 2 && si.stops.Length == 2 && si.bonusMoney.Count == 3);
			foreach (string[] texts in new[] { si.missionPrepare, si.missionPause, si.missionFinish })
				Assert.True(texts.Length == 3 && System.Array.TrueForAll(texts, s => s.Contains("\n")));
		}
		Assert.Equal("Protect the \nchef for 1:00", GlobalManager.ReadStageInfo(0, false).missionPrepare[0]);
		for (int i = 0; i < 2; i++)
			Assert.True(ReadInfo.ReadEndlessRound(i).Count == 5 && ReadInfo.ReadEndlessEnemy(i).Count == 5);
		Assert.False(Application.quitCalled);
	}

	[Fact]
	public void ReadersRejectBadData()
	{
		Resources.Register("Stage001", new TextAsset("stage\ntype boss\n{\n}"));
		// This minimal stage is accepted and serves as the baseline. Each text that follows
		// differs from it in one place: a misspelt header, an unknown type, a wrong opening
		// bracket, or an empty door block. Each of them must give null.
		Assert.NotNull(ReadInfo.readStageInfo(0, false));
		foreach (string text in new[] { "stag\ntype boss\n{\n}", "stage\ntype party\n{\n}", "stage\ntype boss\n[\n}", "stage\ntype boss\n{\ndoor\n{\n}\n}" })
		{
			Resources.Register("Stage001", new TextAsset(text));
			Assert.Null(ReadInfo.readStageInfo(0, false));
		}
		foreach (string text in new[] { "100 20 0 1 5 2 5 x", "100 20 0 1 5 2 5 1\n" })
		{
			Resources.Register("Player", new TextAsset(text));
			Assert.Null(ReadInfo.readPlayerAttribute());
		}
		Resources.Register("EndlessRound0", new TextAsset("10 3 2 50"));
		// An endless round of four values is rejected.
		Assert.Null(ReadInfo.ReadEndlessRound(0));
	}

	[Fact]
	public void AStageSavedWithWindowsLineEndsAndDecimalsReadOnACommaLocaleReadAsShipped()
	{
		StageInfo shipped = ReadInfo.readStageInfo(0, false);
		// The shipped stage is re-registered with every line ending changed to CRLF, and the
		// result must read exactly as the original did.
		Resources.Register("Stage001", new TextAsset(((TextAsset)Resources.Load("Stage001")).text.Replace("\n", "\r\n")));
		StageInfo crlf = ReadInfo.readStageInfo(0, false);
		Assert.True(crlf.type == shipped.type && crlf.rounds.Count == shipped.rounds.Count);
		Assert.Equal(shipped.refreshPos, crlf.refreshPos);
		Assert.Equal(shipped.attributeIndex, crlf.attributeIndex);

		CultureInfo before = CultureInfo.CurrentCulture;
		// The culture is a clone of the invariant one with the separators swapped. Under it, a
		// reader that parsed with the current culture would not get 4.5 from "4.5".
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Assert.Equal(4.5f, ReadInfo.readPlayerAttribute()[1].speed);
			Assert.Equal(1.2f, ReadInfo.readPlayerAttribute()[1].weight);
		}
		finally
		{
			// The original culture is restored in finally, so a failed assertion does not leave
			// later tests running under the comma culture.
			CultureInfo.CurrentCulture = before;
		}
	}
}
