/*
 * Shows two paged lists of players, ten entries per page: the top players returned by the server,
 * and the player's Facebook friends as matched by the server. Start requests both lists, and the
 * server callbacks replace the stored lists and reset paging. HandleClick receives button names
 * and uses them to switch tabs, turn pages, close the panel, or start a Facebook login or invite.
 * DisplayPage works from the shared nPage and nLastPage fields, so callers set those first. Login
 * runs as a chain: login, then a read-permission reauthorization, then a friends fetch, with each
 * handler unsubscribing itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// Shape of the server callbacks: a success flag plus the player list, matched by
    /// LeaderBoardRetrieved, GetFriends and GetFriendsAndDisplay.
    /// </summary>
    public delegate void LeaderBoardEvent(bool result, List<DBPlayer> _players);

    [SerializeField]
    GameObject m_TopPlayers;

    [SerializeField]
    GameObject m_TopPlayersHighlight;

    [SerializeField]
    GameObject m_Friends;

    [SerializeField]
    GameObject m_FriendsHighlight;

    [SerializeField]
    GameObject m_NextArrow;

    [SerializeField]
    GameObject m_PrevArrow;

    /// <summary>
    /// DisplayPage fills these rows in order, starting at entry nPage*10, while its arrow tests
    /// count a page as ten entries.
    /// </summary>
    [SerializeField]
    TopPlayerInfo[] m_PlayerScripts;

    [SerializeField]
    FriendInfo[] m_FriendScripts;

    [SerializeField]
    GameObject m_Facebook;

    [SerializeField]
    UILabel m_FacebookLabel;

    private ServerController _database;
    private List<DBPlayer> _topPlayers = new List<DBPlayer>();
    private List<DBPlayer> _friends = new List<DBPlayer>();
    /// <summary>
    /// Set true in GetLeaderboards and cleared when any friends reply arrives; while true,
    /// OpenLeaderBoard will not ask for friends again.
    /// </summary>
    private bool hasMetaData;

    /// <summary>
    /// Index of the page being shown; Next and Previous change it before DisplayPage clamps it.
    /// </summary>
    int nPage;
    /// <summary>
    /// Page last drawn; -1 means nothing is drawn yet, so the next DisplayPage call always redraws.
    /// </summary>
    int nLastPage = -1;

    LeaderBoardEvent eventRef;

    void Start()
    {
        // Must come before GetLeaderboards, which calls into _database straight away.
        _database = GameObject.Find("ServerController").GetComponent<ServerController>();
        GetLeaderboards();
        ClearEntries();
        m_Facebook.SetActive(false);
    }

    void ClearEntries()
    {
        for (int i = 0; i < m_PlayerScripts.Length; ++i)
        {
            m_PlayerScripts[i].gameObject.SetActive(false);
        }
    }

    public void OpenLeaderBoard()
    {
        m_TopPlayers.SetActive(true);
        m_TopPlayersHighlight.SetActive(true);
        m_FriendsHighlight.SetActive(false);
        m_Facebook.SetActive(false);
        m_Friends.SetActive(false);

        // Asks again only if no friends are stored and no request from GetLeaderboards is still
        // waiting on a reply.
        if (_friends.Count == 0 && hasMetaData == false)
        {
            GetFacebookFriends();
        }
    }

    void GetLeaderboards()
    {
        hasMetaData = true;
        _database.GetTopPlayers(LeaderBoardRetrieved);
        GetFacebookFriends();
    }

    void GetFacebookFriends()
    {
        // With no valid session nothing is requested and no callback follows, so _friends keeps
        // whatever it held.
        if (FacebookAndroid.isSessionValid())
        {
            Facebook.instance.getFriends((ret, result) =>
            {
                // Gathers the Facebook IDs from the reply so the server can map them to stored
                // players, answering through GetFriends.
                List<string> idList = new List<string>();
                for (int i = 0; i < result.data.Count; ++i)
                {
                    idList.Add(result.data[i].id);
				}
				_database.GetFriends(GetFriends, idList);
			});

		}
	}

	void GetFacebookFriendsAndDisplay()
	{
		if (FacebookAndroid.isSessionValid())
		{
			Facebook.instance.getFriends((ret, result) =>
			{
				List<string> idList = new List<string>();
				for (int i = 0; i < result.data.Count; ++i)
				{
					idList.Add(result.data[i].id);
				}
				// Same as GetFacebookFriends, but the reply goes to GetFriendsAndDisplay, which
				// redraws the rows.
				_database.GetFriends(GetFriendsAndDisplay, idList);
			});
		}
    }

    void GetFriends(bool didSucceed, List<DBPlayer> friends)
    {
        // Cleared on failure too, so a later OpenLeaderBoard may try again if the list is still
        // empty.
        hasMetaData = false;
        if (didSucceed)
        {
            _friends.Clear();
            // nPage is reset but nLastPage is not, so no redraw happens here; the next tab switch
            // redraws.
            _friends = friends;

            nPage = 0;
        }
    }

	void GetFriendsAndDisplay(bool didSucceed, List<DBPlayer> friends)
	{
		hasMetaData = false;
		if (didSucceed)
		{
			_friends.Clear();
			_friends = friends;

			nPage = 0;
			// Forcing nLastPage to -1 makes DisplayPage(0) redraw the friends rows if that tab is
			// open.
			nLastPage = -1;
			DisplayPage(0);
			if (_friends.Count > 0)
			{
				m_Facebook.SetActive(false);
			}
		}
	}

    void LeaderBoardRetrieved(bool didSucceed, List<DBPlayer> _players)
    {
        if (didSucceed)
        {
            _topPlayers.Clear();
            _topPlayers = _players;

            nPage = 0;
            // Forces a full redraw of page 0 with the new list.
            nLastPage = -1;
            DisplayPage(0);
        }
    }

    void DisplayPage(int page)
    {
        if (m_TopPlayers.activeSelf)
        {
            // Arrows use nPage before it is clamped. With 25 players: page 0 shows Next (10 < 25)
            // and hides Prev ((0-1)*10 < 0); page 2 hides Next (30 >= 25).
            if ((nPage + 1) * 10 >= _topPlayers.Count)
            {
                m_NextArrow.SetActive(false);
            }
            else
            {
                m_NextArrow.SetActive(true);
            }

            if ((nPage - 1) * 10 < 0)
            {
                m_PrevArrow.SetActive(false);
            }
            else
            {
                m_PrevArrow.SetActive(true);
            }
        }

        if (m_Friends.activeSelf)
        {
            if ((nPage + 1) * 10 >= _friends.Count)
            {
                m_NextArrow.SetActive(false);
            }
            else
            {
                m_NextArrow.SetActive(true);
            }

            if ((nPage - 1) * 10 < 0)
            {
                m_PrevArrow.SetActive(false);
            }
            else
            {
                m_PrevArrow.SetActive(true);
            }
        }

        if (nPage < 0)
        {
            nPage = 0;
        }

        // Index of the first entry on this page.
        int currentPage = 0 + nPage * 10;

        if (m_TopPlayers.activeSelf)
        {
            // Stepping past the end drops back one page. With 25 players and nPage 3, 30 >= 25
            // gives nPage 2 and currentPage 20. With an empty list it settles on page 0 and every
            // row is hidden.
            if (currentPage >= _topPlayers.Count)
            {
                nPage -= 1;
                if (nPage < 0)
                {
                    nPage = 0;
                }

                currentPage = 0 + nPage * 10;
            }

            // Skips the redraw when the page did not change, for example on Next at the last page
            // or Previous at page 0.
            if (nLastPage == nPage)
            {
                return;
            }

            nLastPage = nPage;

            if (m_TopPlayers.activeSelf)
            {
                for (int i = 0; i < m_PlayerScripts.Length; ++i)
                {
                    // Rows past the end of the list are hidden, so a last page of 5 entries shows
                    // five rows.
                    if (currentPage >= _topPlayers.Count)
                    {
                        m_PlayerScripts[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        m_PlayerScripts[i].gameObject.SetActive(true);
                        m_PlayerScripts[i].SetPlayerInfo(currentPage, _topPlayers[currentPage]);
                    }
					
					++currentPage;
                }
            }
        }
        else if (m_Friends.activeSelf)
        {
	        if (currentPage >= _friends.Count)
            {
                nPage -= 1;
                if (nPage < 0)
                {
                    nPage = 0;
                }

                currentPage = 0 + nPage * 10;
            }

            if (nLastPage == nPage)
            {
                return;
            }

            nLastPage = nPage;

            if (m_Friends.activeSelf)
            {
                for (int i = 0; i < m_FriendScripts.Length; ++i)
                {
                    if (currentPage >= _friends.Count)
                    {
                        // Friend rows past the end are turned off through DisableFriendInfo rather
                        // than by deactivating the object.
                        m_FriendScripts[i].DisableFriendInfo();
                    }
                    else
                    {
                        m_FriendScripts[i].gameObject.SetActive(true);
                        m_FriendScripts[i].SetPlayerInfo(currentPage, _friends[currentPage]);
                    }
					
					++currentPage;
                }
            }
        }
    }

    void LoginSucceeded()
    {
        // Unsubscribes so this runs once per login, then asks for read permissions, because the
        // login itself only asked for publish permissions.
        FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
        FacebookManager.reauthorizationSucceededEvent += Reauthorized;
        FacebookAndroid.reauthorizeWithReadPermissions(new string[] { "user_friends", "user_profile" });
    }

    void Reauthorized()
    {
        // Runs once per reauthorization; it then fetches friends and shows them, and switches the
        // button to inviting.
        FacebookManager.reauthorizationSucceededEvent -= Reauthorized;
        GetFacebookFriendsAndDisplay();
        m_FacebookLabel.text = "Invite Friends";
    }

    void HandleClick(string button)
    {
        switch (button)
        {
            case "FriendsButton":
                {
                    m_Friends.SetActive(true);
                    m_FriendsHighlight.SetActive(true);
                    m_TopPlayersHighlight.SetActive(false);
                    m_TopPlayers.SetActive(false);

                    nPage = 0;
                    // Reset so DisplayPage redraws page 0 of the friends list.
                    nLastPage = -1;

                    DisplayPage(nPage);

                    // With no friends, the Facebook button is shown: it keeps its current label if
                    // there is no session, and becomes an invite button if a session exists.
                    if (_friends.Count == 0 && FacebookAndroid.isSessionValid() == false)
                    {
                        m_Facebook.SetActive(true);
                    }
                    else if (_friends.Count == 0 && FacebookAndroid.isSessionValid() == true)
                    {
                        m_FacebookLabel.text = "Invite Friends";
                        m_Facebook.SetActive(true);
                    }
                    else
                    {
                        m_Facebook.SetActive(false);
                    }
                }
                break;
            case "TopPlayersButton":
                {
                    m_TopPlayers.SetActive(true);

                    m_Friends.SetActive(false);
                    m_FriendsHighlight.SetActive(false);
                    m_TopPlayersHighlight.SetActive(true);

                    nPage = 0;
                    nLastPage = -1;

                    DisplayPage(nPage);
                }
                break;
            case "NextPage":
                {
                    // DisplayPage clamps an overshoot back to the last valid page.
                    DisplayPage(++nPage);
                }
                break;
            case "PreviousPage":
                {

                    // A result below zero is clamped back to page 0.
                    DisplayPage(--nPage);
                }
                break;
            case "Close":
                {
                    gameObject.SetActive(false);
                }
                break;
            case "Facebook":
                {
                    // Without a session it starts the login chain that ends in Reauthorized; with
                    // one, it opens an app-request dialog.
                    if (!FacebookAndroid.isSessionValid())
                    {
                        // login with publish permissions first. You can publish but only have limited read rights
                        FacebookManager.preLoginSucceededEvent += LoginSucceeded;
                        string[] permissions = new string[] { "publish_actions", "publish_stream" };

                        // use the web view login
                        FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SUPPRESS_SSO);
                        FacebookAndroid.loginWithPublishPermissions(permissions);
                    }
                    else
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("message", "Come play NinjaTimePirates!");
                        dict.Add("title", "Ninja Time Pirates");
                        FacebookAndroid.showDialog("apprequests", dict);
                    }
                }
                break;
        }
    }
}
