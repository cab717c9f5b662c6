/*
 * Tests for the Store singleton, run through the Play base class. They set tickets and coins, save
 * them to store.json under Saves, then check the values by parsing the file or by restarting with
 * Start. Some tests drive the UI with Run tap commands, and others pass transactions to Buy and
 * count their outcomes.
 */
using System.IO;
using Market;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StoreTests : Play
{
	const string Cat = StoreHelper.TICKETID_EXTRACAT, Fat = StoreHelper.TICKETID_FATS, Air = StoreHelper.TICKETID_AIRSTRIKE;
	int ok, failed;

	static Store S { get { return Store.Instance; } }
	static Ticket T(string id) { return S.FindTicket(id); }
	string StoreFile { get { return Path.Combine(Saves, "store.json"); } }
	/// <summary>
	/// Reads a ticket's Quantity from the saved store.json, so the tests check what was written to
	/// disk and not just what is in memory.
	/// </summary>
	float Saved(string id) { return JSON.Parse(File.ReadAllText(StoreFile))["Tickets"][id]["Quantity"].AsFloat; }

	/// <summary>
	/// The handlers are added before S.Buy because the tests assert right after Buy returns. The ok
	/// and failed counts add up over every Buy call in a test.
	/// </summary>
	void Buy(ITransaction t)
	{
		t.Success += x => ok++;
		t.Fail += x => failed++;
		S.Buy(t);
	}

	[Fact]
	public void SavedStoreComesBackOnNextStartUnlessKeyDiffers()
	{
		T(Fat).Quantity = 5;
		S.Give(T(Air), 1);
		S.Coins = 7;
		S.Save();
		Assert.Equal(5, Saved(Fat));
		Start(Saves);
		Assert.Equal((5f, 1f, 7f), (T(Fat).Quantity, T(Cat).Quantity, S.Coins));
		Assert.Equal((false, true), (T(Fat).Equipped, T(Air).Equipped));
		Engine.Reset();
		// After this text in the file is changed, the restart gives defaults: Fat is 1 and coins
		// are 0.
		File.WriteAllText(StoreFile, File.ReadAllText(StoreFile).Replace("cat-slingshot", "other"));
		Start(Saves);
		Assert.Equal((1f, 0f), (T(Fat).Quantity, S.Coins));
	}

	[Fact]
	public void BuyingAPowerUpInTheStoreNeedsPayment()
	{
		Run("tap Buy", "tap BuyExtraCat");
		// Without payment the tap leaves the quantity at 1. After payment it goes from 1 to 16.
		Assert.Equal(1, T(Cat).Quantity);
		OnePF.OpenIAB.payNextPurchase();
		Run("tap BuyExtraCat");
		Assert.Equal(16, T(Cat).Quantity);
		Assert.Equal(16, Saved(Cat));
	}

	[Fact]
	public void AFreePowerUpFromAnAdAddsFiveAndSaves()
	{
		Run("tap Buy", "tap FreeAirstrike");
		// The ad adds 5 to the starting 1, giving 6.
		Assert.Equal(6, T(Air).Quantity);
		Assert.Equal(6, Saved(Air));
	}

	[Fact]
	public void GiftGivesAndVirtualTakesPriceTimesQuantity()
	{
		Currency coins = S.FindCurrency("coins");
		Buy(new TransactionGift(2, T(Cat), false));
		Assert.Equal(3, T(Cat).Quantity);
		coins.Stock = 15;
		// The price is 10 × 2 = 20, which is more than the 15 coins, so this fails and the stock
		// stays unchanged. With 25 coins the next buy leaves 5 and raises Fat from 1 to 3.
		Buy(new TransactionVirtual(10, 2, T(Fat), coins, false));
		Assert.Equal((1f, 15f, 1, 1), (T(Fat).Quantity, coins.Stock, ok, failed));
		coins.Stock = 25;
		Buy(new TransactionVirtual(10, 2, T(Fat), coins, false));
		Assert.Equal((3f, 5f, 2, 1), (T(Fat).Quantity, coins.Stock, ok, failed));
	}

	[Fact]
	public void MultipleSucceedsOnlyOnceAllSucceed()
	{
		Buy(new TransactionMultiple(new ITransaction[] { new TransactionGift(1, T(Cat), false), new TransactionGift(2, T(Air), false) }));
		Assert.Equal((2f, 3f, 1, 0), (T(Cat).Quantity, T(Air).Quantity, ok, failed));
		// Because one part fails, the whole purchase counts as one failure, and ok stays at 1.
		Buy(new TransactionMultiple(new ITransaction[] { new TransactionGift(1, T(Cat), false), new TransactionVirtual(1, 1, T(Fat), S.FindCurrency("coins"), false) }));
		Assert.Equal((1, 1), (ok, failed));
	}

	[Fact]
	public void VirtualPackGivesPackAndItemsForItsPriceAndBuyOnceFailsWhenBought()
	{
		Engine.Reset();
		Engine.Build(() =>
		{
			Store s = new GameObject("Store").AddComponent<Store>();
			Engine.Set(s, "m_filePath", "pack.json");
			Engine.Set(s, "m_currencies", new[] { new Currency("coins", 25, ""), new Currency("gems", 0, "") });
			Engine.Set(s, "m_items", new[] { new Ticket("cat", "", "", "", 0) });
			Engine.Set(s, "m_packs", new[] { new TicketPack("pack", "", "", "", 0, new[] { new PackItem { item = "cat", quantity = 3 }, new PackItem { item = "gems", quantity = 2 } }) });
		});
		TicketPack pack = S.FindTicket<TicketPack>("pack");
		// The pack costs 10 of the 25 coins, leaving 15. It gives 3 cat and 2 gems. With the last
		// argument true, the repeat buy fails and changes nothing.
		Buy(new TransactionVirtualPack(10, 1, pack, S.FindCurrency("coins"), true));
		Assert.Equal((1f, 3f, 2f, 15f, 1), (pack.Quantity, T("cat").Quantity, S.FindCurrency("gems").Stock, S.Coins, ok));
		Buy(new TransactionVirtualPack(10, 1, pack, S.FindCurrency("coins"), true));
		Assert.Equal((1f, 3f, 15f, 1, 1), (pack.Quantity, T("cat").Quantity, S.Coins, ok, failed));
	}
}
