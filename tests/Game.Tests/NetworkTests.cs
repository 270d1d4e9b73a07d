extern alias server;

using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own NetClient against the server stand-in on loopback: messages go out through
/// GameApp.SendServerXtable and come back as GameApp.Update reads them (ShareBuffer.ReceiveMessage,
/// then the key expansion). The game reaches its server only through GAME_SERVER_HOST and
/// CommonSettings.Port, so the stand-in listens on 127.0.0.1 at CommonSettings.Port.
/// </summary>
[Collection("Engine")]
public class NetworkTests
{
	static NetClient Connect()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
		GameApp.msNewKeyCS = new Dictionary<string, string>();
		GameApp.msNewKeySC = new Dictionary<string, string>();
		GameApp.SetNewKeyCS();
		GameApp.SetNewKeySC();
		while (ShareBuffer.ReceiveMessage() != null)
		{
		}
		GameApp.ClientSocket = new NetClient();
		GameApp.ClientSocket.Connect();
		return GameApp.ClientSocket;
	}

	/// <summary>The next message, one packet per call as in GameApp.Update, with its keys expanded.</summary>
	static XTable Receive()
	{
		for (int i = 0; i < 500; i++)
		{
			GameApp.ClientSocket.Send(false);
			List<string> messages = ShareBuffer.ReceiveMessage();
			if (messages != null)
			{
				XTable table = new XTable();
				GameApp.ModifyNetKeySC(ref table, XDataExchange.Lua.GetTable(messages[0]));
				return table;
			}
			Thread.Sleep(10);
		}
		return new XTable();
	}

	static XTable Request(string protoName, params object[] keysAndValues)
	{
		GameApp.SendServerXtable(TestGame.Message(protoName, keysAndValues));
		return Receive();
	}

	[Fact]
	public void VersionCheckGoesThroughTheGamesClientAndDisposeReportsNothing()
	{
		PlayerLoop.Reset();
		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			NetClient client = Connect();
			Assert.Equal("CC_CLIENTCONNECTSUCCESS", Receive().String("ProtoName"));
			Assert.Equal(ENetworkState.Connected, client.State);

			XTable reply = Request("CS_VERDESC", "Platform", 3, "VerDesc", CommonSettings.ClientVer);
			Assert.Equal("SC_VERDESC", reply.String("ProtoName"));
			Assert.Equal(0, reply.Int("ReturnCode"));
			Assert.Equal("", reply.String("DConfig"));
			// A client of another version is refused and sent for the new one.
			reply = Request("CS_VERDESC", "Platform", 3, "VerDesc", "0.0.1");
			Assert.NotEqual(0, reply.Int("ReturnCode"));
			Assert.StartsWith("http://127.0.0.1:", reply.String("NewClientUrl"));

			client.Dispose();
			client.Dispose();
			Thread.Sleep(200);
			Assert.False(client.Connected);
			Assert.Null(ShareBuffer.ReceiveMessage());
		}
	}

	[Fact]
	public void FailedConnectAndDroppedConnectionReportConnectFail()
	{
		PlayerLoop.Reset();
		NetClient client = Connect();
		Assert.Equal("CC_CLIENTCONNECTFAIL", Receive().String("ProtoName"));
		Assert.Equal(ENetworkState.Closed, client.State);

		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			client = Connect();
			Assert.Equal("CC_CLIENTCONNECTSUCCESS", Receive().String("ProtoName"));
		}
		Assert.Equal("CC_CLIENTCONNECTFAIL", Receive().String("ProtoName"));
		Assert.False(client.Connected);
	}

	[Fact]
	public void NewAccountLogsInAndGetsBackWhatItsTownSaveStored()
	{
		PlayerLoop.Reset();
		using (server::GameServer.Server gameServer = TestGame.StartServer())
		{
			NetClient client = Connect();
			Receive();
			XTable account = Request("CS_NEWACCOUNT", "Identifer", "", "FBUserId", "");
			int accountId = account.Int("AccountId");
			string checkString = account.String("CheckString");
			Assert.Equal(-3, Request("CS_LOGIN", "AccountId", accountId, "CheckString", checkString + "x").Int("ReturnCode"));

			Assert.Equal(0, Request("CS_LOGIN", "AccountId", accountId, "CheckString", checkString).Int("ReturnCode"));
			XTable town = Receive();
			Assert.Equal("SC_TOWN", town.String("ProtoName"));
			Assert.StartsWith("*", town.String("NickName"));
			int facilityCount = Town.GetSCTownByXTable(town).Facilities.Count;

			// A partial save, as AccountSystem.SavePlayerInfoToServer sends it: the changed fields, the
			// changed facilities only (7 moved, 11 new), and building 10 cancelled in RecordAction.
			XTable save = new XTable();
			save["ProtoName"] = "CS_TOWN";
			save["Level"] = 2;
			save["Facilities"] = "0~7~107~2~1~0~~~1~0~~~0~0~0~0~+0~11~23~2~3~0~~~3~0~~~0~0~0~0~";
			save["RecordAction"] = (int)ERecordAction.CancelBuild + ",44,10";
			save["SystemTime"] = 100;
			GameApp.SendServerXtable(save);

			Request("CS_LOGIN", "AccountId", accountId, "CheckString", checkString);
			CS_Town back = Town.GetSCTownByXTable(Receive());
			Assert.Equal(2, back.Level);
			Assert.Equal(facilityCount, back.Facilities.Count);
			Assert.Equal(2, back.Facilities.Find(f => f.Id == 7).RowPosition);
			Assert.Equal(3, back.Facilities.Find(f => f.Id == 11).State);
			Assert.Null(back.Facilities.Find(f => f.Id == 10));
			client.Dispose();
		}
	}
}
