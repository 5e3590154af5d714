using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// G1, G9–G11: the account on the server (the PlayerIO stand-in), leaderboards, names, support mail.
/// </summary>
public class ServerTests : GameTest
{
	internal static DatabaseObject Row(string table, string key)
	{
		DatabaseObject row = null;
		new BigDB().Load(table, key, delegate(DatabaseObject r) { row = r; });
		return row;
	}

	/// <summary>The server object of the first scene, connected, and the story's MissionController.</summary>
	internal static ServerController Connect()
	{
		BigDB.ResetAll();
		new GameObject("MissionController").AddComponent<MissionController>();
		GameObject go = Inactive("ServerController");
		ServerController server = BaseTests.Wire(go.AddComponent<ServerController>());
		go.SetActive(true);
		Host.Step(2);
		return server;
	}

	[Fact]
	public void ConnectCreatesTheAccountSyncsCurrenciesAndAddsAServerGrantOnce()
	{
		ItemManager.Instance.AddGold(300);
		ServerController server = Connect();
		Host.Step(31, 1f);
		DatabaseObject account = Row("PlayerAccount", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(300, account.GetInt("GoldCount"));
		Assert.Equal(50, account.GetInt("TimeGemCount"));
		Assert.False(account.GetBool("NewTimeGem"));

		account.Set("NewTimeGem", true);
		account.Set("FreeTimeGem", 25);
		account.Save();
		server.UpdateDatabase();
		Host.Step(31, 1f);
		server.UpdateDatabase();
		Host.Step(31, 1f);
		Assert.Equal(75, ItemManager.Instance.GetTimeGems());
		account = Row("PlayerAccount", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(75, account.GetInt("TimeGemCount"));
		Assert.Equal(0, account.GetInt("FreeTimeGem"));
		Assert.Empty(Host.Errors);
	}
}
