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

	[Fact]
	public void AFreeNameIsSavedATakenOrEmptyOneIsRefused()
	{
		Connect();
		DatabaseObject other = new DatabaseObject();
		other.Set("UserName", "Taken");
		new BigDB().CreateObject("PlayerLevel", "other", other, delegate(DatabaseObject r) { });
		GameObject go = Inactive("NameInput");
		NameInputManager names = BaseTests.Wire(go.AddComponent<NameInputManager>());
		go.SetActive(true);
		Host.Step(1);

		Click(names, "Done");
		Host.FinishKeyboard("Taken", false);
		Host.Step(1);
		Click(names, "Done");
		Assert.False(PlayerPrefs.HasKey("UserName"));
		Assert.Null(Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier));

		Click(names, "Input");
		Host.FinishKeyboard("Ace Pilot!", false);
		Host.Step(1);
		Click(names, "Done");
		Host.Step(1);
		Assert.Equal("AcePilot", PlayerPrefs.GetString("UserName"));
		Assert.Equal("AcePilot", Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetString("UserName"));
		Assert.Null(GameObject.Find("NameInput"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ASupportMessageIsStoredOnTheServer()
	{
		Connect();
		GameObject go = Inactive("SupportEmail");
		SupportEmailManager mail = BaseTests.Wire(go.AddComponent<SupportEmailManager>());
		go.SetActive(true);
		Click(mail, "Send");
		mail.m_EmailFrom.text = "me@mail.example";
		mail.m_Subject.text = "Base";
		mail.m_Body.text = "My tower vanished";
		Click(mail, "Send");
		Host.Step(1);
		DatabaseObject[] rows = null;
		new BigDB().LoadRange("PlayerSupport", "userID", null, null, null, 10, delegate(DatabaseObject[] r) { rows = r; });
		Assert.Single(rows);
		Assert.Equal("My tower vanished", rows[0].GetString("emailBody"));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, rows[0].GetString("userID"));
		Assert.True(go.activeSelf);
		Assert.Contains("Error sending email", Host.Errors[0]);

		Host.Online = true;
		Click(mail, "Send");
		Host.Step(1);
		Assert.False(go.activeSelf);
	}
}
