// Stand-in for the Game of Whales SDK: calls are accepted and nothing is sent.
using System.Collections.Generic;

public class GameOfWhales
{
	public static GameOfWhales Instance { get; private set; } = new GameOfWhales();

	public static void Init(string store)
	{
	}

	public void UpdateToken(string token, string provider)
	{
	}

	public void Profile(IDictionary<string, object> changes)
	{
	}

	public void InAppPurchased(string sku, float price, string currency, string transactionId, string receipt)
	{
	}
}
