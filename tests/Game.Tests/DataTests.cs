/*
 * Checks the data layer through round trips and loads. An XTable is written to Lua text and read
 * back, and config-style Lua literals are parsed or rejected with null. A tab-separated facility
 * sheet is built from a 64-cell row and loaded, and Lua config functions and tables are read
 * through XLuaHolder. The sheet and config tests change global state, the template table and the
 * Lua globals, which later loads replace.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The data layer every job reads through: Lua table text (network messages, saves, replays),
/// datasheets into templates, and the Lua config.
/// </summary>
[Collection("Engine")]
public class DataTests
{
	[Fact]
	public void MessageSurvivesLuaTextWithoutReplaySeparators()
	{
		// Mixes a string key with an integer key; both are read back below, the integer one
		// through the two-key indexer.
		XTable nested = new XTable();
		nested["Level"] = 3;
		nested[1] = "first";
		XTable table = new XTable();
		table["ProtoName"] = "CS_TOWN";
		table["ReturnCode"] = -1;
		// Carries the separators facility strings use, which must come back unchanged.
		table["Facilities"] = "1~2+3*4/5,6;7-8";
		table["NickName"] = "a \"quoted\" name";
		table["Type"] = ECurrencyType.Gold;
		table["CrystalNumber"] = (SecureInt)250;
		table["DefencePro"] = 0.25f;
		// A null value is dropped in writing, so the read-back table does not contain the key.
		table["GraveStone"] = null;
		table["Nested"] = nested;

		string text = XDataExchange.Lua.GetString(table);
		XTable back = XDataExchange.Lua.GetTable(text);

		// The written text must hold none of these characters, which would clash with the replay's
		// separators.
		Assert.Equal(-1, text.IndexOfAny("^@#$%&()!`|.>:?]\\<".ToCharArray()));
		Assert.Equal("CS_TOWN", back.String("ProtoName"));
		Assert.Equal(-1, back.Int("ReturnCode"));
		Assert.Equal("1~2+3*4/5,6;7-8", back.String("Facilities"));
		Assert.Equal("a \"quoted\" name", back.String("NickName"));
		Assert.Equal((int)ECurrencyType.Gold, back.Int("Type"));
		Assert.Equal("250", back.String("CrystalNumber"));
		Assert.Equal(0.25f, back.Float("DefencePro"));
		Assert.False(back.Contains("GraveStone"));
		Assert.Equal(3, ((XTable)back["Nested"]).Int("Level"));
		Assert.Equal("first", back["Nested", 1]);
		Assert.Equal(0, back.Int("Missing"));
		Assert.Equal(string.Empty, back.String("Missing"));
		// Writing the parsed table again gives the same text, so output is stable across a round
		// trip.
		Assert.Equal(text, back.ToString());
	}

	[Fact]
	public void LuaTextReadsConfigFormsAndRejectsBadText()
	{
		// Uses both field separators, bracketed keys, single quotes with escapes, a nil field and
		// a trailing comma.
		XTable table = XDataExchange.Lua.GetTable(" { Speed = 12.5, [\"Turn Back\"]=true; [3]='it\\'s \"x\"\\n', Off=false, Gone=nil,\n List={ 10, -2, 1e3, }, } ");

		Assert.Equal(12.5f, table.Float("Speed"));
		Assert.True(table.Bool("Turn Back"));
		Assert.Equal("it's \"x\"\n", table[3]);
		Assert.Equal("it's \"x\"\n", XDataExchange.Lua.GetTable(table.ToString())[3]);
		Assert.False(table.Bool("Off"));
		Assert.False(table.Contains("Gone"));
		// 1e3 is read as an int, so its text is "1000".
		Assert.IsType<int>(table["List", 3]);
		Assert.Equal("1000", table.String("List", 3));
		Assert.Equal(-2, table.Int("List", 2));
		// Each malformed input, from null to unbalanced braces and a bare identifier as a value,
		// yields null rather than an exception.
		foreach (string bad in new[] { null, "", "  ", "{a=", "{a=b}", "Speed=1", "{a=1}}", "{1 2}" })
		{
			Assert.Null(XDataExchange.Lua.GetTable(bad));
		}
	}

	[Fact]
	public void FacilitySheetLoadsTwoRowsAndABadNumberThrows()
	{
		// The blank line and the mixed line endings must not add a row; the header is skipped,
		// leaving a count of two.
		string sheet = "TemplateID\tName1\t...\r\n" + FacilityRow("101", "Palace") + "\r\n\r\n" + FacilityRow("102", "Mine") + "\n";

		FacilityTemplate.msInstance.LoadDataSheet(sheet);

		Assert.Equal(2, FacilityTemplate.msTemplates.Count);
		FacilityTemplate palace = FacilityTemplate.GetTemplate(101);
		Assert.Equal("Palace", palace.Names[0]);
		Assert.Equal(EFacilityCase.Building, palace.FacilityCase);
		Assert.True(palace.PlacementCeiling);
		Assert.False(palace.PlacementWall);
		Assert.Equal(0.5f, palace.Reload);
		Assert.Equal("Mine", FacilityTemplate.GetTemplate(102).Names[0]);
		// The only "\t7\t" is the row's cell 5, so replacing it puts a non-number where one is
		// parsed.
		Assert.Throws<FormatException>(() => FacilityTemplate.msInstance.LoadDataSheet(sheet.Replace("\t7\t", "\tx\t")));
	}

	private static string FacilityRow(string id, string name)
	{
		// Every cell defaults to "0" so each column parses; only the cells set below differ.
		string[] cells = new string[64];
		for (int i = 0; i < cells.Length; i++)
		{
			cells[i] = "0";
		}
		cells[0] = id;
		cells[1] = name;
		cells[3] = "1";
		cells[5] = "7";
		cells[12] = "True";
		cells[13] = "true";
		cells[40] = "0.5";
		return string.Join("\t", cells);
	}

	[Fact]
	public void ConfigLuaGivesNumbersStringsAndTables()
	{
		XLuaHolder.ImportString(
			"function WorkerHurtCrystal(count, price) return count * price // 2 end\n" +
			"function GetRateUrl(n) return 'http://127.0.0.1:5500/rate/' .. n end\n" +
			"MineEfficiency = { {Floor=1, Efficiency=80}, {Floor=2, Efficiency=55} }\n" +
			"BoostPrice = { DoubleExp = {price=10, time=3600} }\n");

		// Lua's // is floor division: 3 * 100 // 2 gives 150, returned as a double.
		Assert.Equal(150.0, (double)XLuaHolder.Invoke("WorkerHurtCrystal", 3, 100));
		Assert.Equal("http://127.0.0.1:5500/rate/2", (string)XLuaHolder.Invoke("GetRateUrl", 2));
		List<CommonSettings.MineEfficiency> floors = new List<CommonSettings.MineEfficiency>();
		foreach (XTable row in XLuaHolder.Execute("MineEfficiency").Values)
		{
			floors.Add(row.ToObject<CommonSettings.MineEfficiency>());
		}
		Assert.Equal(2, floors[1].Floor);
		Assert.Equal(55, floors[1].Efficiency);
		object boost = XLuaHolder.Execute("BoostPrice")["DoubleExp"];
		Assert.Equal(3600, XTable.ParseString(boost.ToString()).ToObject<CommonSettings.BosstProperty>().time);

		// Importing again redefines only this function; BoostPrice from the earlier import is
		// still read below.
		XLuaHolder.ImportString("function WorkerHurtCrystal(count, price) return 1.5 end");
		Assert.Equal(1.5, (double)XLuaHolder.Invoke("WorkerHurtCrystal", 3, 100));
		Assert.Equal(10, XLuaHolder.Execute("BoostPrice").Int("DoubleExp", "price"));
	}
}
