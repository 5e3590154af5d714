/*
 * Debug panel that reacts to named button clicks: it switches shadow and bloom quality by sending
 * ChangeQuality to the main camera, cycles weapons, body materials and camera labels, spawns
 * enemies and damages every Enemy in the scene. Start must run first, because it counts the
 * existing enemies into numEnemies and caches the combat manager that AddEnemy uses.
 * UpdateEnemyCount then keeps the enemies label in step with each spawn. RenderQuality is the
 * state that the Shadows, Bloom and DebugQuality paths share, reading and writing it.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour {
	
	public CameraFollow camera_follow;
	public Landscape landscape;
	public bool shadows;
	public bool bloom;
	public UILabel enemiesLabel;
	public GameObject flash;
	public GameObject en;
	public GameObject enhigh;
	public Player player;
	public Weapon[] weapons;
	int index;
	public UILabel weaponLabel;
	CombatManager c_manager;
	public GameObject[] m_Cameras;
	int cameraindex;
	int curWeapon;
	int numEnemies;
	int RenderQuality;
	public Material[] mats;
		
	void HandleClick(string name)
	{
		switch(name)
		{
			// RenderQuality packs two flags: 3 means shadows and bloom, 2 means bloom only, 1
			// means shadows only, 0 means neither. Each toggle steps between the two states that
			// differ only in its own flag.
			case "Shadows":
				if(shadows)
				{
					if(RenderQuality == 3) //Full - Medium
					{
						Camera.main.gameObject.SendMessage("ChangeQuality", 2);
						RenderQuality = 2;
					} else if(RenderQuality == 1) //Low - Lowest
					{
						// The neither state is stored as 0 but sent as ChangeQuality 4, and the
						// Bloom branch below does the same.
						Camera.main.gameObject.SendMessage("ChangeQuality", 4);
						RenderQuality = 0; 
					}
				} else
				{
					if(RenderQuality == 2) //Medium - Full
					{
						Camera.main.gameObject.SendMessage("ChangeQuality", 3);
						RenderQuality = 3;
					} else if(RenderQuality == 0) //None - Low
					{
						Camera.main.gameObject.SendMessage("ChangeQuality", 1);
						RenderQuality = 1;
					}
				}
					// The flag flips even when RenderQuality matched neither branch, so a value
					// outside the expected pair changes the flag but not the quality.
					shadows = !shadows;
				break;
			case "Bloom":
				if(bloom)
				{
					if(RenderQuality == 3)//Full - Medium
					{
						RenderQuality = 1;
						Camera.main.gameObject.SendMessage("ChangeQuality", 1);
					} else if(RenderQuality == 2)
					{
						RenderQuality = 0;
						Camera.main.gameObject.SendMessage("ChangeQuality", 4);
					}
				} else
				{
					if(RenderQuality == 1) //Medium - Full
					{
						RenderQuality = 3;
						Camera.main.gameObject.SendMessage("ChangeQuality", 3);
					} else if(RenderQuality == 0) //None - Low
					{
						RenderQuality = 2;
						Camera.main.gameObject.SendMessage("ChangeQuality", 2);
					}
				}
				
				bloom = !bloom;
				break;
			case "Add High Poly":
				ChangeShader();
				break;
			case "Change Camera":
				ChangeCameraAngles();
				break;
			case "Add Enemy":
				AddEnemy();
				break;
			case "Toggle Weapon":
				GameObject temp = GameObject.FindGameObjectWithTag("Player");
				player = temp.GetComponent<Player>();
				Weapon currentWeapon = player.weapon;
				// The replaced weapon goes back under the object named Weapons at its local
				// origin, while the new one is parented to the player one unit above its pivot.
				currentWeapon.transform.parent = GameObject.Find("Weapons").transform;
				currentWeapon.transform.localPosition = Vector3.zero;
				// The index is advanced before use, so element 0 is only reached after wrapping,
				// and after the last weapon is equipped the index is reset so the next press reaches 0.
				curWeapon++;
				player.weapon = weapons[curWeapon];
				player.weapon.transform.parent = player.transform;
				weaponLabel.text = player.weapon.name;
				player.weapon.transform.localPosition = new Vector3(0,1,0);
				if(curWeapon == weapons.Length-1)
				{
					curWeapon = -1;
				}
				break;
			case "KillAllEnemies":
				// Each enemy receives 100 damage by message, and the enemies label is not changed
				// here.
				Enemy[] enemies = GameObject.FindObjectsOfType(typeof(Enemy)) as Enemy[];
				foreach(Enemy enemy in enemies)
				{
					enemy.gameObject.SendMessage("TakeDamage", 100);
				}
				break;
		}
	}
	
	// Use this for initialization
	void Start () {
		Camera.mainCamera.gameObject.SendMessage("GetQuality");
		landscape = GameObject.FindGameObjectWithTag("Landscape").GetComponent<Landscape>();
		Enemy[] enemies = GameObject.FindObjectsOfType(typeof(Enemy)) as Enemy[];
		// Seeds the counter that UpdateEnemyCount later adds to.
		numEnemies = enemies.Length;
		c_manager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
	}
	
	void ChangeCameraAngles()
	{
		// The index wraps to 0 once it passes the end, so with three cameras successive presses
		// give 1, 2, 0. Only the label text changes, and no camera in m_Cameras is switched here.
		cameraindex++;
		if(m_Cameras.Length <= cameraindex)
		{
			cameraindex = 0;
		}
		
		GameObject.Find("CameraLabel").GetComponent<UILabel>().text = m_Cameras[cameraindex].name;
	}
	
	void ChangeShader()
	{
		// The index wraps like the camera index, so the first press picks mats[1].
		index++;
		if(index >= mats.Length)
		{
			index = 0;
		}
		
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		// Each Find must match a child name exactly, because a missing child returns null and the
		// next step then throws.
		player.transform
		.Find("PF_GeorgeWashingtonTest03")
		.Find("GW_walk")
		.Find("GW_rig_v1_5:MO_GeorgeWashingtonV01")
		.Find("GW_Body")
		.gameObject.renderer.material = mats[index];
		
		GameObject.Find("MaterialLabel").GetComponent<UILabel>().text = mats[index].name.Replace("MT_GeorgeWashingtonTest-", string.Empty);
		
	}
	
	/// <summary>
	/// Overwrites RenderQuality with no range check, and a value outside 0 to 3 leaves both toggles
	/// flipping their bool without sending any quality change.
	/// </summary>
	void DebugQuality(int quality)
	{
		RenderQuality = quality;
	}
	
	public void AddEnemy()
	{
		Transform ufoTransform = GameObject.Find("UFO").transform;
		float spawnHeight = 15;
		// Spawns within 5 units of the UFO on x and z at a fixed height of 15, with the flash
		// effect 2 units above.
		float spawnX = ufoTransform.position.x + Random.Range(-5.0f, 5.0f);
		float spawnZ = ufoTransform.position.z + Random.Range(-5.0f, 5.0f);
		Vector3 SpawnPoint = new Vector3(spawnX, spawnHeight, spawnZ);
		flash.transform.position = SpawnPoint+new Vector3(0f,2f,0f);
		flash.particleSystem.Play();
		GameObject spawned = (GameObject)Instantiate(en, SpawnPoint, Quaternion.identity);
		UpdateEnemyCount(1);
		// Unlike in AddHigh, the spawned enemy is registered with the combat manager.
		c_manager.AddEnemy(spawned);
	}
	
	public void AddHigh()
	{
		Transform playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		float spawnX = Random.Range(-20.0f, 20.0f) + playerTransform.position.x;
		float spawnHeight = 15;
		float spawnZ = Random.Range(-20.0f, 20.0f) + playerTransform.position.z;
		// Clamps x and z to 2..98. For example, a player at x 95 with a roll of +10 gives 105,
		// which becomes 98.
		if(spawnX < 2)
		{
			spawnX = 2;
		} else if (spawnX > 98)
		{
			spawnX = 98;
		}
		if(spawnZ < 2)
		{
			spawnZ = 2;
		} else if (spawnZ > 98)
		{
			spawnZ = 98;
		} 
		Vector3 SpawnPoint = new Vector3(spawnX, spawnHeight, spawnZ);
		flash.transform.position = SpawnPoint+new Vector3(0f,2f,0f);
		flash.particleSystem.Play();
		Instantiate(enhigh, SpawnPoint, Quaternion.identity);
		UpdateEnemyCount(1);
	}
	
	public void UpdateEnemyCount(int enemyChange)
	{
		numEnemies+=enemyChange;
		enemiesLabel.text = "Enemies: "+numEnemies;
	}
	
	public void ToggleDebug(bool isActive)
	{
		gameObject.SetActive(isActive);
	}
	
	// Update is called once per frame
	void Update () {
		
	} 
}
