using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying crystals: a purchase from the shop goes to Google billing (its stand-in answers unpaid unless
/// the test grants the purchase), a bought one is sent for checking in CS_PAYCHECK, and only a paid
/// SC_PAYCHECK for a trade the game sent grants crystals, with the first-purchase gifts. The game sends
/// a trade only over a connected socket, so the server's end of the connection is the test's: it reads
/// what the game writes and answers nothing; the answers come through TestGame.Receive.
/// </summary>
[Collection("Engine")]
public class PayJobTests
{
	/// <summary>
	/// The server's end of the game's connection, on CommonSettings.Port: the messages the game writes,
	/// with their keys long again.
	/// </summary>
	sealed class ServerEnd : IDisposable
	{
		readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, CommonSettings.Port);
		readonly List<byte> mBytes = new List<byte>();
		TcpClient mClient;

		public ServerEnd()
		{
			mListener.Start();
		}

		/// <summary>The messages written since the last call.</summary>
		public List<XTable> Read()
		{
			List<XTable> messages = new List<XTable>();
			if (mClient == null && mListener.Pending())
			{
				mClient = mListener.AcceptTcpClient();
			}
			if (mClient == null)
			{
				return messages;
			}
			while (mClient.Available > 0)
			{
				byte[] buffer = new byte[mClient.Available];
				mBytes.AddRange(new ArraySegment<byte>(buffer, 0, mClient.GetStream().Read(buffer, 0, buffer.Length)));
			}
			while (mBytes.Count >= NetworkSeparatorHeader.HeaderSize && mBytes.Count >= NetworkSeparatorHeader.HeaderSize + BitConverter.ToInt32(mBytes.ToArray(), 0))
			{
				byte[] pack = mBytes.GetRange(0, NetworkSeparatorHeader.HeaderSize + BitConverter.ToInt32(mBytes.ToArray(), 0)).ToArray();
				mBytes.RemoveRange(0, pack.Length);
				messages.AddRange(TestGame.Messages(pack));
			}
			return messages;
		}

		public void Dispose()
		{
			// The game's client goes first, so that it reports no dropped connection.
			GameApp.ClientSocket.Dispose();
			mClient?.Close();
			mListener.Stop();
		}
	}

	static GameObject sWaiting;
	static WindowProductbackController sProductback;

	/// <summary>
	/// The game started with the server's end listening and connected, the main scene's UI as far as
	/// paying reaches (the crystal shop, the waiting cover and the purchase result window, all closed),
	/// a new account made by the server, and the player's town loaded from SC_TOWN: castle level 3 (a
	/// level-3 palace, so the guide is done) and a stair, 100 crystals, the given PrivateInfo.
	/// </summary>
	static Town Login(string privateInfo)
	{
		TestGame.Start();
		LocalSaved.Instance.NG = 1000;
		TestGame.Panel<ShopCrystalController>(EUiPanel.ShopCrystal);
		sWaiting = TestGame.Panel<BoxColliderWaittingController>(EUiPanel.BoxColliderWaitting).gameObject;
		sProductback = TestGame.Panel<WindowProductbackController>(EUiPanel.WindowProductback);

		// The client takes one queued packet a frame: its connect's result comes first.
		TestGame.WaitFor(() => GameApp.ClientSocket.Connected && ShareBuffer.ReceiveList(ShareBuffer.Operate.GetFirst, null) == null);
		TestGame.Receive(TestGame.Message("SC_NEWACCOUNT", "ReturnCode", 0, "AccountId", 7, "CheckString", "c7", "RegionName", "r1"));
		return TestGame.Login(TestGame.Message("SC_TOWN", "Level", 1, "NickName", "player", "CastleLevel", 3, "CastleStyle", "0,1",
			"CrystalNumber", 100, "PrivateInfo", privateInfo,
			"Facilities", TestGame.Facility(1, 4, 0, 0, "3/1000*4/1000") + "+" + TestGame.Facility(2, 466, 0, 4, state: 0)));
	}

	/// <summary>Runs the game for that many seconds and gives back the CS_PAYCHECKs it wrote.</summary>
	static List<XTable> PayChecks(ServerEnd server, float seconds)
	{
		List<XTable> checks = new List<XTable>();
		for (int i = 0; i < seconds * 30; i++)
		{
			PlayerLoop.Frame();
			Thread.Sleep(1);
			checks.AddRange(server.Read().FindAll(m => m.String("ProtoName") == "CS_PAYCHECK"));
		}
		// What the last frames wrote is on its way.
		Thread.Sleep(50);
		checks.AddRange(server.Read().FindAll(m => m.String("ProtoName") == "CS_PAYCHECK"));
		return checks;
	}

	/// <summary>A shop icon's purchase on Android: the product chosen, then Google Play.</summary>
	static void Buy(PayTemplate product)
	{
		Pay.PurchaseProduct = product;
		GameApp.Pay.Purchase(EPaymentType.GooglePlay);
		PlayerLoop.Frame();
	}

	[Fact]
	public void PurchaseIsSentForCheckingUntilAnsweredAndAnUnpaidAnswerGrantsNothing()
	{
		using (ServerEnd server = new ServerEnd())
		{
			Town town = Login("");
			PayTemplate product = PayTemplate.PayListByType().Find(p => p.ProductId == "mc_store_1.99");
			// On Android the crystal shop's icon buys through Google Play.
			Application.platform = RuntimePlatform.Android;
			GameApp.GameGui.OpenUI(EUiPanel.ShopCrystal);
			PlayerLoop.Run(2);
			UIButton icon = TestGame.Panel<ShopCrystalController>(EUiPanel.ShopCrystal).GetComponentsInChildren<ShopCrystalIcon>().Single(i => i.Name.text == product.Name).ButtonIcon;
			try
			{
				// Nothing is owned at login, and billing fails a purchase the test did not grant.
				Assert.Empty(PayChecks(server, 2));
				icon.OnClick();
				Assert.Empty(PayChecks(server, 2));
				Assert.False(sWaiting.activeSelf);

				GoogleIAB.TestGrantPurchase(product.ProductId);
				icon.OnClick();
				List<XTable> checks = PayChecks(server, 4);
				Assert.Equal(2, checks.Count);
				Assert.True(sWaiting.activeSelf);
				XTable check = checks[0];
				Assert.Equal(7, check.Int("AccountId"));
				Assert.Equal((int)EPaymentType.GooglePlay, check.Int("Type"));
				Assert.Equal(product.TemplateID, check.Int("ProductId"));
				Assert.Contains(product.ProductId, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(check.String("TradeInfo"))));
				Assert.Equal(check.String("TradeInfo"), checks[1].String("TradeInfo"));

				// The server stand-in's answer: unpaid.
				TestGame.Receive(TestGame.Message("SC_PAYCHECK", "Result", 0, "TradeInfo", check.String("TradeInfo"), "ProductId", product.TemplateID, "Type", check.Int("Type")));
				Assert.Empty(PayChecks(server, 4));
				Assert.Equal(100, (int)town.CrystalNumber);
				Assert.False(sWaiting.activeSelf);
				Assert.True(sProductback.ObjPurchaseFail.activeSelf);
				Assert.Empty(PlayerLoop.Errors);
			}
			finally
			{
				// The store keeps an unpaid purchase; it is used up so that later tests own nothing.
				GoogleIAB.consumeProduct(product.ProductId);
			}
		}
	}

	[Fact]
	public void PaidAnswerToASentTradeGrantsCrystalsAndTheFirstPurchaseGiftsOnce()
	{
		using (ServerEnd server = new ServerEnd())
		{
			// PrivateInfo: the first purchase of template 2 (mc_store_1.99) was made before.
			Town town = Login("0;0;0;0;2");
			PayTemplate firstPay = PayTemplate.ProductIdDic[GameApp.ActivitiesSystem.FirstPay.PayId];
			PayTemplate product = PayTemplate.PayListByType().Find(p => p.ProductId == "mc_store_1.99");
			GoogleIAB.TestGrantPurchase(firstPay.ProductId);
			GoogleIAB.TestGrantPurchase(product.ProductId);
			// The first-purchase offer runs (Config.dat's FirstPay Time): on Android its panel's Get buys
			// the offer's product through Google Play.
			Assert.Equal(86400f, GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft);
			Application.platform = RuntimePlatform.Android;
			FirstPayController offer = TestGame.Panel<FirstPayController>(EUiPanel.FirstPay);
			GameApp.GameGui.OpenUI(EUiPanel.FirstPay);
			PlayerLoop.Frame();
			offer.ButtonGet.OnClick();
			PlayerLoop.Frame();
			Buy(product);
			List<XTable> checks = PayChecks(server, 2);
			string firstPayTrade = checks.Find(m => m.Int("ProductId") == firstPay.TemplateID).String("TradeInfo");
			string productTrade = checks.Find(m => m.Int("ProductId") == product.TemplateID).String("TradeInfo");

			XTable paid = TestGame.Message("SC_PAYCHECK", "Result", 1, "TradeInfo", firstPayTrade, "CrystalNumber", firstPay.Crystal, "ProductId", firstPay.TemplateID, "Type", (int)EPaymentType.GooglePlay);
			// A paid answer for a trade the game never sent is ignored.
			TestGame.Receive(TestGame.Message("SC_PAYCHECK", "Result", 1, "TradeInfo", "dW5rbm93bg==", "CrystalNumber", 1000, "ProductId", firstPay.TemplateID, "Type", (int)EPaymentType.GooglePlay));
			Assert.Equal(100, (int)town.CrystalNumber);
			TestGame.Receive(paid);
			// 50 bought, the product's first gift 5, the first-purchase offer's 50; the offer ends.
			Assert.Equal(205, (int)town.CrystalNumber);
			Assert.Equal(0f, GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft);
			Assert.True(sProductback.ObjPurchaseSuccess.activeSelf);
			// The same answer again finds its trade done; the product whose first purchase PrivateInfo
			// records gets no first gift.
			TestGame.Receive(paid);
			Assert.Equal(205, (int)town.CrystalNumber);
			TestGame.Receive(TestGame.Message("SC_PAYCHECK", "Result", 1, "TradeInfo", productTrade, "CrystalNumber", product.Crystal, "ProductId", product.TemplateID, "Type", (int)EPaymentType.GooglePlay));
			Assert.Equal(315, (int)town.CrystalNumber);

			// The town saves that follow carry the crystals and the first-purchase record.
			List<XTable> saves = new List<XTable>();
			for (int i = 0; i < 6 * 30; i++)
			{
				PlayerLoop.Frame();
				Thread.Sleep(1);
				saves.AddRange(server.Read().FindAll(m => m.String("ProtoName") == "CS_TOWN"));
			}
			Assert.Equal(315, saves.FindLast(m => m.Contains("CrystalNumber")).Int("CrystalNumber"));
			Assert.Contains(saves, m => m.String("RecordAction").Contains((int)ERecordAction.FirstPay + ",50," + (int)EPaymentType.GooglePlay));
			Assert.Empty(PlayerLoop.Errors);
		}
	}
}
