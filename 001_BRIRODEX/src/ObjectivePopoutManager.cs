/*
 * Builds and places objective banners under parentAnchor from a prefab loaded from Resources, and
 * ends a mission with a result banner that leads to the post-mission panel. Callers queue
 * objectives with AddObjectiveToShow, may sort them with ReorderObjectives, then call
 * DisplayMissionStatus, which turns each queued entry into a banner stacked 180 units apart and
 * empties the queue. DisplayObjectiveUpdate and DisplayMissionComplete instead clear the anchor
 * and show a single banner. Each banner's PopoutUpdater slides it in and fades it out; after
 * DisplayMissionComplete it calls back SpawnPostMission. displayObjectives keeps the banners made
 * so far, which SwitchToObjectiveLayer and the cleanup pass in DisplayMissionStatus read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectivePopoutManager : MonoBehaviour
{
	public Transform parentAnchor;
	public Color completeColor;
	public Color incompleteColor;
	public GameObject postMission;
	public UIFont labelFont;

	private ObjectiveManager objManager;
	/// <summary>
	/// Set only by DisplayMissionComplete; SpawnPostMission does nothing until it is true.
	/// </summary>
	private bool missionFinished;
	/// <summary>
	/// Result of the last DisplayMissionComplete call, passed to the post-mission panel's
	/// ShowPanel.
	/// </summary>
	private bool completedMissions;

	public int yOffset = -100;
	/// <summary>
	/// Banners created by DisplayMissionStatus, appended in creation order; only ResetObjects and
	/// OnDestroy empty it, so it can still hold banners that were destroyed in a cleanup pass.
	/// </summary>
	public List<GameObject> displayObjectives = new List<GameObject>();
	/// <summary>
	/// Queue filled by AddObjectiveToShow and emptied at the end of a full DisplayMissionStatus
	/// pass, or by ResetObjects.
	/// </summary>
	private List<Objective> objectivesToShow = new List<Objective>();
	/// <summary>
	/// Gap in local units between sprite and text, also added into the background width.
	/// </summary>
	private float padding = 10f;
	private bool fadingObjects;
	private float timer;
	private float fadeAmount = 1f;
	private bool displayUpdates = true;

	void OnDestroy()
	{
		displayObjectives.Clear();
		displayObjectives.TrimExcess();
		objectivesToShow.Clear();
		objectivesToShow.TrimExcess();
	}

	void Start ()
	{
		// The manager object is looked up by name; if none exists this component destroys its own
		// object, so no banners can be shown in that scene.
		GameObject objManagerObj = GameObject.Find("ObjManager");
		if (objManagerObj != null)
		{
			objManager = objManagerObj.GetComponent<ObjectiveManager>();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Update ()
	{
	}

	private void ResetObjects()
	{
		// Destroy is deferred to the end of the frame, so parentAnchor.childCount still counts
		// these children for the rest of the frame, while the two lists are cleared at once.
		foreach (Transform child in parentAnchor)
		{
			if (child != null)
			{
				Destroy(child.gameObject);
			}
		}
		objectivesToShow.Clear();
		displayObjectives.Clear();
	}

	public void SpawnPostMission()
	{
		// Can be reached several times for one banner, since PopoutUpdater calls it from a timer,
		// a sequence callback and the end of its fade; the lookup by name, which works because the
		// clone is renamed below, keeps a second panel from being made.
		if (missionFinished && GameObject.Find("PostMissionPanel") == null)
		{
			GameObject postObj = Resources.Load("HUD/PostMissionPanel") as GameObject;
			GameObject missionPanel = Instantiate(postObj, Vector3.zero, Quaternion.identity) as GameObject;
			missionPanel.gameObject.name = "PostMissionPanel";
			missionPanel.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
			missionPanel.transform.localScale = Vector3.one;

			// RequireReceiver makes Unity log an error if the panel has no ShowPanel method; the
			// bool tells it whether the mission succeeded.
			missionPanel.SendMessage("ShowPanel", completedMissions, SendMessageOptions.RequireReceiver);
		}
	}

	public void AddObjectiveToShow(Objective obj)
	{
		objectivesToShow.Add(obj);
	}

	public void ReorderObjectives()
	{
		Debug.Log("Objective Count Pre" + objectivesToShow.Count);
		// Moves every required objective to the front. Removing at i and inserting at 0 shifts the
		// earlier items right by one, so each item is still visited once, but required ones end up
		// in reverse of their queued order: [A optional, B required, C required] becomes [B, A, C]
		// at i=1 and [C, B, A] at i=2.
		for (int i = 0; i < objectivesToShow.Count; i++)
		{
			if (!objectivesToShow[i].IsOptional())
			{
				Objective temp = objectivesToShow[i];
				objectivesToShow.RemoveAt(i);
				objectivesToShow.Insert(0, temp);
			}
		}
		Debug.Log("Objective Count Post" + objectivesToShow.Count);
	}

	public void DisplayObjectiveUpdate(int numKilled, int totalCount, bool isPrimary, string type)
	{
		// Replaces everything under the anchor with one progress banner at the anchor origin.
		if (displayUpdates)
		{
			ResetObjects();
			GameObject baseObj = Resources.Load("HUD/ObjectivePopout") as GameObject;
			GameObject popoutObj = Instantiate(baseObj, Vector3.zero, Quaternion.identity) as GameObject;
			popoutObj.transform.parent = parentAnchor;
			popoutObj.transform.localPosition = Vector3.zero;
			popoutObj.transform.localScale = new Vector3(1, 1, 1);
			popoutObj.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

			UILabel objectiveType = popoutObj.transform.Find("ObjectiveType").gameObject.GetComponent<UILabel>();
			UILabel objectiveText = popoutObj.transform.Find("ObjectiveText").gameObject.GetComponent<UILabel>();
			UISprite missionSprite = popoutObj.transform.Find("missionSprite").GetComponent<UISprite>();
			GameObject darkBackground = popoutObj.transform.Find("darkBackground").gameObject;
			// Both branches put the banner's parts 190 units below its origin; only the bonus
			// branch sets text and sprite scales, so a primary banner keeps the prefab's.
			if (isPrimary)
			{
				Vector3 offsetPosition = new Vector3(0f, -190f, 0f);
				objectiveType.GetComponent<UILabel>().color = completeColor;
				objectiveType.transform.localScale = new Vector3(42f, 42f, 0);
				objectiveType.text = "PRIMARY OBJECTIVE";
				missionSprite.spriteName = "mainMission";
				missionSprite.transform.localPosition -= new Vector3(0f, 5f, 0f);
				objectiveText.transform.localPosition = new Vector3(missionSprite.transform.localScale.x + padding, offsetPosition.y, 0f);
				missionSprite.transform.localPosition = offsetPosition + new Vector3(15f, -15f, 0f);
				darkBackground.transform.localPosition = offsetPosition;
			}
			else
			{
				Vector3 offsetPosition = new Vector3(0f, -190f, 0f);
				objectiveType.GetComponent<UILabel>().color = incompleteColor;
				objectiveType.text = "BONUS OBJECTIVE";
				objectiveType.transform.localScale = new Vector3(42f, 42f, 0);
				objectiveText.transform.localScale = new Vector3(36f, 36f, 0);
				missionSprite.transform.localScale = new Vector3(26f, 26f, 0);
				missionSprite.spriteName = "bonusMission";
				objectiveText.transform.localPosition = new Vector3(missionSprite.transform.localScale.x + padding, offsetPosition.y, 0f);
				missionSprite.transform.localPosition = offsetPosition + new Vector3(15f, -15f, 0f);
				darkBackground.transform.localPosition = offsetPosition;
			}
			// For example 3, 10 and "ships" give "3 of 10 ships".
			objectiveText.text = numKilled + " of " + totalCount + " " + type;
			// The font must be set before CalculatePrintedSize below reads it.
			if(objectiveText.font == null)
			{
				objectiveText.font = labelFont;
			}
			// Printed size is in font units, so it is multiplied by the label's transform scale to
			// get local width and height.
			Vector2 size = objectiveText.font.CalculatePrintedSize(objectiveText.processedText, true, UIFont.SymbolStyle.Colored);
			Vector2 buttonSize = new Vector2(size.x * objectiveText.transform.localScale.x, size.y * objectiveText.transform.localScale.y);
			// Background width covers the text, the sprite and three paddings: a printed width of
			// 4 at text scale 36 with a bonus sprite of 26 gives 144 + 30 + 26 = 200 units; the
			// height matches the text.
			darkBackground.transform.localScale = new Vector3(buttonSize.x + padding * 3 + missionSprite.transform.localScale.x, buttonSize.y, 0f);
		}
	}

	public IEnumerator WaitForWindowClose()
	{
		// Polls every 0.4 seconds while the clone exists, then calls DisplayMissionStatus, which
		// checks again before building banners.
		while (GameObject.Find("ChronoFactPanel(Clone)") != null) {
			yield return new WaitForSeconds(0.4f);
		}
		DisplayMissionStatus();
	}

	public void DisplayMissionStatus()
	{
		int i = 0;
		Debug.Log(objectivesToShow.Count);

		// While that panel is open, banners are deferred and the queue is kept for the later call.
		if (GameObject.Find("ChronoFactPanel(Clone)") != null) {
			StartCoroutine(WaitForWindowClose());
			return;
		}

		int childCount = 0;
		// Banners added later in this call get indices from firstShown upward in
		// displayObjectives.
		int firstShown = displayObjectives.Count;
		foreach (Objective obj in objectivesToShow)
		{
			// i starts each pass as the live child count, which includes banners destroyed earlier
			// this frame, since Destroy is deferred, and banners made earlier in this call.
			i = parentAnchor.childCount;
			Debug.Log("NumObjective: "+i + " | ObjectiveName: "+obj.objectiveName);

			// This return ends the whole call, so later queued objectives are not shown and the
			// queue is not cleared, leaving them for the next call.
			if (obj.IsComplete() && obj.endObjective)
			{
				return;
			}

			// Same early return for an incomplete objective whose name contains "Artifact".
			if (obj.objectiveName.Contains("Artifact") && !obj.IsComplete())
			{
				return;
			}

			//Cleanup old objectives
			if (obj.IsComplete() && parentAnchor.transform.childCount > 0)
			{
				// Completed older banners, found by their OBJECTIVE MET title, have their tween
				// stopped through KillSequence before being destroyed.
				foreach (Transform transform in parentAnchor)
				{
					// Banners made earlier in this call stay and are not counted, so each queued
					// completion is shown.
					if (displayObjectives.IndexOf(transform.gameObject) >= firstShown)
						continue;
					Debug.Log("I'm in foreach loop "+i);
					UILabel childType = transform.Find("ObjectiveType").GetComponent<UILabel>();
					if (childType.text == "OBJECTIVE MET")
					{
						transform.SendMessage("KillSequence");
						Destroy(transform.gameObject);
					}
					// childCount adds up over all objectives in the loop and counts every older
					// child it visits, not only the destroyed ones.
					childCount++;
				}
			}

			Debug.Log(i + " | " + childCount);
			// Slot index is the child count minus the counted older children, clamped at zero. Two
			// older banners and a completed objective give i = 2, childCount = 2, slot 0; a
			// following incomplete objective in the same call sees 3 children, because the old two
			// remain until frame end, and childCount 2, so slot 1.
			i -= childCount;
			if (i < 0)
				i = 0;
			
			Debug.Log("NumObjective: "+i + " | ObjectiveName: "+obj.objectiveName);

			GameObject baseObj = Resources.Load("HUD/ObjectivePopout") as GameObject;
			GameObject popoutObj = Instantiate(baseObj, Vector3.zero, Quaternion.identity) as GameObject;
			popoutObj.transform.parent = parentAnchor;
			popoutObj.transform.localPosition = new Vector3(0, -180 * i, 0f);
			popoutObj.transform.localScale = new Vector3(1, 1, 1);
			popoutObj.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			// Added here, the banner sits at or after firstShown, so later cleanup passes in this
			// call skip it.
			displayObjectives.Add(popoutObj);

			UILabel objectiveType = popoutObj.transform.Find("ObjectiveType").gameObject.GetComponent<UILabel>();
			UILabel objectiveText = popoutObj.transform.Find("ObjectiveText").gameObject.GetComponent<UILabel>();

			if(objectiveText.font == null)
			{
				objectiveText.font = labelFont;
			}

			if(objectiveType.font == null)
			{
				objectiveType.font = labelFont;
			}

			UISprite missionSprite = popoutObj.transform.Find("missionSprite").GetComponent<UISprite>();
			GameObject darkBackground = popoutObj.transform.Find("darkBackground").gameObject;
			// Starts from incompleteColor; required non-end objectives switch to completeColor,
			// and end objectives get no title text.
			objectiveType.GetComponent<UILabel>().color = incompleteColor;
			if(!obj.IsOptional())
			{
				if(obj.endObjective)
				{
					objectiveType.text = string.Empty;
				}
				else
				{
					objectiveType.GetComponent<UILabel>().color = completeColor;
					// Required banners get title scale 72 and keep most of the prefab layout; the
					// complete and failed branches below overwrite scale and layout.
					objectiveType.transform.localScale = new Vector3(72f, 72f, 0);
					objectiveType.text = "PRIMARY OBJECTIVE";
				}
				missionSprite.spriteName = "mainMission";
				missionSprite.transform.localPosition -= new Vector3(0f, 5f, 0f);
			}
			else
			{
				Vector3 offsetPosition = new Vector3(0f, -190f, 0f);
				objectiveType.text = "BONUS OBJECTIVE";
				objectiveType.transform.localScale = new Vector3(42f, 42f, 0);
				objectiveText.transform.localScale = new Vector3(36f, 36f, 0);
				missionSprite.transform.localScale = new Vector3(26f, 26f, 0);
				missionSprite.spriteName = "bonusMission";
				objectiveText.transform.localPosition = new Vector3(missionSprite.transform.localScale.x + padding, offsetPosition.y, 0f);
				missionSprite.transform.localPosition = offsetPosition + new Vector3(15f, -15f, 0f);
				darkBackground.transform.localPosition = offsetPosition;
			}

			// The status branches run after the kind branch and override its colour, scale, title
			// and sprite; complete wins over failed if both are true.
			if (obj.IsComplete())
			{
				if(obj.IsOptional())
					objectiveType.color = incompleteColor;
				else
					objectiveType.color = completeColor;
				Vector3 offsetPosition = new Vector3(0f, -190f, 0f);
				objectiveType.transform.localScale = new Vector3(42f, 42f, 0);
				objectiveText.transform.localScale = new Vector3(36f, 36f, 0);
				objectiveType.text = "OBJECTIVE MET";
				missionSprite.spriteName = "complete";
				// Uses a literal 10 where the other layouts use padding, which holds the same
				// value.
				objectiveText.transform.localPosition = new Vector3(missionSprite.transform.localScale.x + 10f, offsetPosition.y, 0f);
				missionSprite.transform.localPosition = offsetPosition + new Vector3(15f, -15f, 0f);
				darkBackground.transform.localPosition = offsetPosition;
				missionSprite.transform.localRotation = Quaternion.identity;
			}
			else if (obj.IsFailed())
			{
				objectiveType.color = Color.red;
				Vector3 offsetPosition = new Vector3(0f, -190f, 0f);
				objectiveType.transform.localScale = new Vector3(42f, 42f, 0);
				objectiveText.transform.localScale = new Vector3(36f, 36f, 0);
				objectiveType.text = "OBJECTIVE FAILED";
				missionSprite.spriteName = "inComplete";
				objectiveText.transform.localPosition = new Vector3(missionSprite.transform.localScale.x + 10f, offsetPosition.y, 0f);
				missionSprite.transform.localPosition = offsetPosition + new Vector3(15f, -15f, 0f);
				darkBackground.transform.localPosition = offsetPosition;
				missionSprite.transform.localRotation = Quaternion.identity;

			}
			// The text is set only after all scales and is measured right after, so the background
			// fits the upper-cased name.
			objectiveText.text = obj.objectiveName.ToUpper();
			Vector2 size = objectiveText.font.CalculatePrintedSize(objectiveText.processedText, true, UIFont.SymbolStyle.Colored);
			Vector2 buttonSize = new Vector2(size.x * objectiveText.transform.localScale.x, size.y * objectiveText.transform.localScale.y);
			darkBackground.transform.localScale = new Vector3(buttonSize.x + padding * 3 + missionSprite.transform.localScale.x, buttonSize.y, 0f);

			Debug.Log("Creating Objective");
			// AnimateIn slides this banner in and starts fading any revive panels under the same
			// anchor.
			popoutObj.GetComponent<PopoutUpdater>().AnimateIn();
		}
		// Reached only when no early return fired.
		objectivesToShow.Clear(); 
	}

	public void SwitchToObjectiveLayer()
	{
		Debug.Log("Display Objectives: "+displayObjectives.Count);
		// Sets the Objectives layer on each banner and its direct children; deeper descendants
		// keep their layer.
		foreach (GameObject popoutObj in displayObjectives)
		{
			popoutObj.layer = LayerMask.NameToLayer("Objectives");
			foreach (Transform child in popoutObj.transform)
			{
				child.gameObject.layer = LayerMask.NameToLayer("Objectives");
			}
		}
	}

	IEnumerator CheckForObjects()
	{
		bool notReady = true;
		// Checks once per second and ends one wait after the anchor is first found empty.
		while (notReady)
		{
			Debug.Log("Checking ParentAnchor: "+Time.time);
			if(parentAnchor.childCount == 0)
			{
				notReady = false;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public void DisplayMissionComplete(bool isComplete)
	{
		// Clears the anchor and shows one result banner with the title label hidden.
		ResetObjects();
		GameObject baseObj = Resources.Load("HUD/ObjectivePopout") as GameObject;
		GameObject popoutObj = Instantiate(baseObj, Vector3.zero, Quaternion.identity) as GameObject;
		popoutObj.transform.parent = parentAnchor;
		popoutObj.transform.localPosition = Vector3.zero;
		popoutObj.transform.localScale = new Vector3(1, 1, 1);
		popoutObj.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

		popoutObj.transform.Find("ObjectiveType").gameObject.SetActive(false);
		UILabel objectiveText = popoutObj.transform.Find("ObjectiveText").gameObject.GetComponent<UILabel>();
		UISprite missionSprite = popoutObj.transform.Find("missionSprite").GetComponent<UISprite>();
		GameObject darkBackground = popoutObj.transform.Find("darkBackground").gameObject;

		string result = "Mission Complete";
		objectiveText.color = Color.green;
		missionSprite.spriteName = "complete";
		// Set true first and reset in the failure branch, so it matches isComplete when
		// SpawnPostMission reads it.
		completedMissions = true;

		if (!isComplete)
		{
			// Failure and success each log one analytics event to both services.
			GA.API.Design.NewEvent("Mission Info: Mission Failed");
			FlurryBinding.logEvent ("Mission Info: Mission Failed", false);
			result = "Mission Failed";
			objectiveText.color = Color.red;
			missionSprite.spriteName = "inComplete";
			missionSprite.transform.localPosition += new Vector3(0f, -5f, 0f);
			completedMissions = false;
		}
		else
		{
			GA.API.Design.NewEvent("Mission Info: Mission Success");
			FlurryBinding.logEvent ("Mission Info: Mission Success", false);
		}

		objectiveText.transform.localPosition = new Vector3(94f, -222f, 0f);
		objectiveText.text = result;
		missionSprite.transform.localRotation = Quaternion.identity;
		if(objectiveText.font == null)
		{
			objectiveText.font = labelFont;
		}
		// Measures result directly, and the background width below uses one padding instead of
		// three.
		Vector2 size = objectiveText.font.CalculatePrintedSize(result, true, UIFont.SymbolStyle.Colored);
		Vector2 buttonSize = new Vector2(size.x * objectiveText.transform.localScale.x, size.y * objectiveText.transform.localScale.y);
		darkBackground.transform.localScale = new Vector3(buttonSize.x + padding + missionSprite.transform.localScale.x, buttonSize.y, 0f);
		// Must be set before the animation starts, because SpawnPostMission, reached from the
		// PopoutUpdater callbacks, does nothing while this is false.
		missionFinished = true;
		popoutObj.GetComponent<PopoutUpdater>().AnimateInShowPostMission(this);
	}
}
