/*
 * Plain data record for one player's level, name, ranked skill and ranked match counts.
 */
using UnityEngine;

public class DBPlayer
{
	public DBPlayer()
	{
	}
	
	public int _level;
	public string _name;
	public int _rankedSkill;
	public string _facebookID;
	public int _rankedMatchesWon;
	public int _rankedMatchesDefended;
}
