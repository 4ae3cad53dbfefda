// Stand-in for the Game of Whales SDK: the start and the push token go to the log, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GameOfWhales
{
	public static GameOfWhales Instance { get; private set; } = new GameOfWhales();

	public static void Init(string store)
	{
		Debug.Log("GameOfWhales started: " + store);
	}

	public void UpdateToken(string token, string provider)
	{
		Debug.Log("GameOfWhales token " + provider + ": " + token);
	}

	public void Profile(IDictionary<string, object> changes)
	{
	}

	public void InAppPurchased(string sku, float price, string currency, string transactionId, string receipt)
	{
	}
}
