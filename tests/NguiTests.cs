/*
 * Tests for the UI scripts. The tutorial hand is checked for its sprite swap on real time while
 * the game clock is paused, and for its circle offset. Localization is checked for its shipped
 * strings, CSV loading that merges or replaces, and switching language. A source scan checks that
 * every STR_ key quoted in the scripts has text.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NguiTests
{
	[Fact]
	public void TutorialHandAlternatesEveryQuarterSecondOfRealTimeWhilePaused()
	{
		TestEnv.Fresh();
		GameObject go = new GameObject("Tutorial Hand");
		UISprite sprite = go.AddComponent<UISprite>();
		TutorialHand hand = go.AddComponent<TutorialHand>();
		GameObject circle = new GameObject("Circle");
		circle.transform.parent = go.transform;
		hand.oCircle = circle.AddComponent<UISprite>();
		// With timeScale at 0, game time stops, so the hand can only alternate on real time; the
		// final check that Time.time is still 0 confirms the clock never moved.
		Time.timeScale = 0f;

		Engine.Tick(0.1f);
		Assert.Equal("hand_down_icon", sprite.spriteName);
		Engine.Tick(0.2f);
		Assert.Equal("hand_down_icon", sprite.spriteName);
		Engine.Tick(0.1f);
		Assert.Equal("hand_icon", sprite.spriteName);
		Engine.Tick(0.3f);
		Assert.Equal("hand_down_icon", sprite.spriteName);
		Assert.Equal(0f, Time.time);

		// The circle's y of 20 set here is still there afterwards, so SetCircleOffset with the
		// default moves x to -50 and leaves y alone.
		circle.transform.localPosition = new Vector3(10f, 20f, 0f);
		hand.SetCircleOffset(TutorialHand.DefaultCircleOffset);
		Assert.Equal(-50f, hand.oCircle.transform.localPosition.x);
		Assert.Equal(20f, hand.oCircle.transform.localPosition.y);
	}

	[Fact]
	public void LocalizationReadsTheShippedTableThenALoadedOne()
	{
		TestEnv.Fresh();
		Assert.Equal("Yes", Localization.Get("STR_YES"));
		Assert.Equal("English", Localization.language);

		// The header row names the languages per column. Rows end in both \n and \r\n. The quoted
		// field holds a comma and doubled quotes, which must come back as one cell reading Hi,
		// "you".
		byte[] csv = Encoding.UTF8.GetBytes("KEY,English,French\nSTR_YES,Sure,Oui\r\nSTR_HELLO,\"Hi, \"\"you\"\"\",Salut\n");
		// Loading with true keeps the shipped table, so STR_NO still reads "No" below. Loading
		// with false drops it, so STR_NO then comes back as its own key.
		Localization.LoadCSV(csv, true);
		Assert.Equal("Sure", Localization.Get("STR_YES"));
		Assert.Equal("Hi, \"you\"", Localization.Get("STR_HELLO"));
		Assert.Equal("No", Localization.Get("STR_NO"));
		Localization.language = "French";
		Assert.Equal("Oui", Localization.Get("STR_YES"));

		Localization.LoadCSV(csv, false);
		Localization.language = "English";
		Assert.Equal("STR_NO", Localization.Get("STR_NO"));
		Assert.Equal("STR_MISSING", Localization.Get("STR_MISSING", true));
	}

	// Every key the scripts name has its text in the shipped table, and the texts they format keep
	// the places they fill.
	[Fact]
	public void ShippedTableHoldsEveryKeyTheScriptsName()
	{
		TestEnv.Fresh();
		// Here() yields this source file's path, so src is found next to the tests folder whatever
		// the working directory is.
		string src = Path.Combine(Path.GetDirectoryName(Here()), "..", "src");
		HashSet<string> keys = new HashSet<string>();
		foreach (string file in Directory.GetFiles(src, "*.cs"))
		{
			// The pattern must end in a letter or digit, so bare prefixes such as "STR_" or
			// "STR_LEVEL_" are not collected.
			foreach (Match m in Regex.Matches(File.ReadAllText(file), "\"(STR_[A-Z0-9_]*[A-Z0-9])\""))
			{
				keys.Add(m.Groups[1].Value);
			}
		}
		// Without this, a wrong src path would give an empty set and the loop below would pass
		// vacuously.
		Assert.Contains("STR_BLACKLIST_TITLE", keys);
		foreach (string key in keys)
		{
			// A key with no text comes back unchanged, so inequality means the table has it.
			Assert.NotEqual(key, Localization.Get(key, false));
		}
		Assert.Contains("{1}", Localization.Get("STR_ARE_YOU_SURE_UNLOCK_REGION"));
		Assert.Contains("{0}", Localization.Get("STR_NOT_ENOUGH_CURRENCY"));
		Assert.Contains("{0}", Localization.Get("STR_RESULTS_BEST_KILLS_LOCAL"));
	}

	static string Here([CallerFilePath] string path = "")
	{
		return path;
	}
}
