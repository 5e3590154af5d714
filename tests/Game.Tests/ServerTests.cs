/*
 * Checks the game's server account, name, support-mail and leaderboard flows against the
 * PlayerIOClient BigDB API. Row reads one stored object, and Connect builds a connected
 * ServerController with the MissionController the story needs. Each test first fills BigDB rows or
 * local state. It then drives the component through clicks, keyboard results or direct calls,
 * steps frames so that callbacks and coroutines run, and finally reads the rows and UI back. Every
 * test ends by requiring that Host logged no errors, except the support test, which expects one.
 */
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The account on the server (the PlayerIO stand-in), leaderboards, names, support mail.
/// </summary>
public class ServerTests : GameTest
{
	/// <summary>
	/// Reads one BigDB object by table and key, or returns null when the row is absent or no answer
	/// came within one extra frame.
	/// </summary>
	internal static DatabaseObject Row(string table, string key)
	{
		DatabaseObject row = null;
		bool answered = false;
		// The load callback may run at once, inside this call, so the flag is checked before any
		// frame is stepped.
		new BigDB().Load(table, key, delegate(DatabaseObject r) { row = r; answered = true; });
		// A load that answers later gets exactly one frame. A slower answer leaves row null, and
		// the assertion that follows fails.
		if (!answered)
		{
			Host.Step(1);
		}
		return row;
	}

	/// <summary>The server object of the first scene, connected, and the story's MissionController.</summary>
	internal static ServerController Connect()
	{
		// Clears every BigDB table so that each test starts with no accounts, names or support
		// rows from a previous test.
		BigDB.ResetAll();
		new GameObject("MissionController").AddComponent<MissionController>();
		GameObject go = Inactive("ServerController");
		// Wire runs while the object is still inactive, so the references are set before Unity
		// calls the component's activation methods on SetActive.
		ServerController server = Wire(go.AddComponent<ServerController>());
		go.SetActive(true);
		// Two frames let the connection and the first account load finish before the caller uses
		// the server.
		Host.Step(2);
		return server;
	}

	[Fact]
	public void ConnectCreatesTheAccountSyncsCurrenciesAndAddsAServerGrantOnce()
	{
		// Gold is granted before connecting, and the new account is expected to copy it: GoldCount
		// 300. TimeGemCount is 50, the starting time gems.
		ItemManager.Instance.AddGold(300);
		ServerController server = Connect();
		Host.Step(31, 1f);
		DatabaseObject account = Row("PlayerAccount", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(300, account.GetInt("GoldCount"));
		Assert.Equal(50, account.GetInt("TimeGemCount"));
		Assert.False(account.GetBool("NewTimeGem"));

		// A server-side grant: NewTimeGem flags it and FreeTimeGem holds the amount.
		account.Set("NewTimeGem", true);
		account.Set("FreeTimeGem", 25);
		account.Save();
		server.UpdateDatabase();
		Host.Step(31, 1f);
		// A second update must not pay out again. The total stays 50 + 25 = 75 both locally and on
		// the account, and FreeTimeGem is reset to 0.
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
		NameInputManager names = Wire(go.AddComponent<NameInputManager>());
		go.SetActive(true);
		Host.Step(1);

		// An empty name and then a name that another PlayerLevel row already uses are both
		// refused: no pref is written and no row is created for this device.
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
		// "Ace Pilot!" is stored as "AcePilot", with the space and the "!" dropped, both in
		// PlayerPrefs and in this device's PlayerLevel row. The input object is then removed.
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
		SupportEmailManager mail = Wire(go.AddComponent<SupportEmailManager>());
		go.SetActive(true);
		// The first Send has empty fields. Assert.Single below shows that it stored nothing.
		Click(mail, "Send");
		mail.m_EmailFrom.text = "me@mail.example";
		mail.m_Subject.text = "Base";
		mail.m_Body.text = "My tower vanished";
		Click(mail, "Send");
		Host.Step(1);
		DatabaseObject[] rows = null;
		// The row is found by its userID index, which is set to this device's identifier.
		new BigDB().LoadRange("PlayerSupport", "userID", null, null, null, 10, delegate(DatabaseObject[] r) { rows = r; });
		Host.Step(1);
		Assert.Single(rows);
		Assert.Equal("My tower vanished", rows[0].GetString("emailBody"));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, rows[0].GetString("userID"));
		Assert.True(go.activeSelf);
		// While offline, the message is still saved to the server, but "Error sending email" is
		// logged and the panel stays open.
		Assert.Contains("Error sending email", Host.Errors[0]);

		// Once online, Send closes the panel.
		Host.Online = true;
		Click(mail, "Send");
		Host.Step(1);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void LeaderboardsShowTopPlayersByTrophiesInPagesAndFriends()
	{
		Host.Online = true;
		Connect();
		// Twelve players with RankedSkill 0, 10, ..., 110, levels "0" to "11" and Facebook ids fb0
		// to fb11.
		for (int i = 0; i < 12; i++)
		{
			DatabaseObject p = new DatabaseObject();
			p.Set("UserName", "P" + i);
			p.Set("RankedSkill", 10 * i);
			p.Set("FacebookID", "fb" + i);
			DatabaseObject stat = new DatabaseObject();
			stat.Set("xpLevel", i.ToString());
			p.Set("PlayerStat", stat);
			new BigDB().CreateObject("PlayerLevel", "k" + i, p, delegate(DatabaseObject r) { });
		}
		// Only fb3 and fb7 match stored players. No row has fb99.
		FacebookAndroid.SignInUser("fb3", "fb7", "fb99");
		GameObject go = Inactive("Leaderboard");
		LeaderboardManager board = Wire(go.AddComponent<LeaderboardManager>());
		TopPlayerInfo[] rows = new TopPlayerInfo[10];
		FriendInfo[] friends = new FriendInfo[10];
		for (int i = 0; i < 10; i++)
		{
			rows[i] = Wire(Inactive("Top" + i, go).AddComponent<TopPlayerInfo>());
			GameObject f = Inactive("Friend" + i, go);
			new GameObject("XP").transform.parent = f.transform;
			new GameObject("Trophies").transform.parent = f.transform;
			friends[i] = Wire(f.AddComponent<FriendInfo>());
			Get<UITexture>(friends[i], "m_ProfilePic").material = f.AddComponent<MeshRenderer>().material;
		}
		// The panel holds ten row scripts for each list, so pages hold ten players.
		Set(board, "m_PlayerScripts", rows);
		Set(board, "m_FriendScripts", friends);
		go.SetActive(true);
		Host.Step(3);

		Click(board, "TopPlayersButton");
		// The best player comes first: P11, with 110. The level label shows "12" for the stored
		// xpLevel "11".
		Assert.Equal("P11", Get<UILabel>(rows[0], "m_Username").text);
		Assert.Equal("110", Get<UILabel>(rows[0], "m_RankedSkill").text);
		Assert.Equal("12", Get<UILabel>(rows[0], "m_Level").text);
		Assert.True(Get<GameObject>(board, "m_NextArrow").activeSelf);
		Click(board, "NextPage");
		// The second page holds the two remaining players: its first row counts "11.", its second
		// shows P0, and the rest are hidden. The next arrow goes away.
		Assert.Equal("11.", Get<UILabel>(rows[0], "m_Counter").text);
		Assert.Equal("P0", Get<UILabel>(rows[1], "m_Username").text);
		Assert.False(rows[2].gameObject.activeSelf);
		Assert.False(Get<GameObject>(board, "m_NextArrow").activeSelf);

		Click(board, "FriendsButton");
		Assert.Equal("P3", Get<UILabel>(friends[0], "m_UserName").text);
		Assert.Equal("P7", Get<UILabel>(friends[1], "m_UserName").text);
		// The friend slot left over for fb99 shows an empty name.
		Assert.Equal(string.Empty, Get<UILabel>(friends[2], "m_UserName").text);
		Host.Step(2);
		Assert.Empty(Host.Errors);
	}
}
