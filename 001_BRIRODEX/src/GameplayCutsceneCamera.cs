/*
 * Runs a scripted boss-intro cutscene by tweening this object and two named characters with
 * iTween. PlayBossCutscene starts a chain of coroutines: WaitAndPlay shows the cutscene UI and
 * slides the letterbox bars in, MoveCharacters walks the characters and poses them, and
 * MoveCameraToBoss pauses gameplay and flies this object to the portal. iTween then calls
 * CompletedMove, which spawns the boss and starts ResetCamera, whose own tween calls
 * CompletedReset and then FixRotation to hand control back. Scene objects are looked up by name or
 * tag at each step, so they must exist when each step runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameplayCutsceneCamera : MonoBehaviour 
{
    public GameObject CutsceneUI;

    /// <summary>
    /// Captured from Camera.main in PauseGameplay; savedPosition is also the exit test of
    /// ResetCamera's look-at loop.
    /// </summary>
    private Vector3 savedPosition;
    private Quaternion savedRotation;
    private Quaternion savedWorldRotation;

    /// <summary>
    /// Holds the first two UIFilledSprite objects under LetterBoxPanel. Index 0 slides up and index
    /// 1 slides down.
    /// </summary>
    private List<GameObject> letterboxes;
    /// <summary>
    /// Recorded in Start before any tween runs, so ResetCamera can slide the bars back to where
    /// they began.
    /// </summary>
    private Vector3 savedboxPosition0;
    private Vector3 savedboxPosition1;

	void OnDestroy()
	{
		letterboxes.Clear();
		letterboxes.TrimExcess();
	}
	
	void Start() 
    {
        // The child path Camera/LetterBoxPanel must exist under CutsceneUI. The panel needs at
        // least two UIFilledSprite children, or childSprites[1] throws.
        GameObject letterboxPanel = CutsceneUI.transform.FindChild("Camera").FindChild("LetterBoxPanel").gameObject;

        letterboxes = new List<GameObject>();

        UIFilledSprite[] childSprites = letterboxPanel.GetComponentsInChildren<UIFilledSprite>();
        savedboxPosition0 = childSprites[0].gameObject.transform.position;
        savedboxPosition1 = childSprites[1].gameObject.transform.position;

        letterboxes.Add(childSprites[0].gameObject);
        letterboxes.Add(childSprites[1].gameObject);
    }

    // Freeze everything in the game
    private void PauseGameplay()
    {
        // ContinueGameplay and FixRotation set both of these back.
        Camera.main.GetComponent<CameraFollow>().enabled = false;
        Camera.main.GetComponent<CameraShake>().isFreezeRotation = false;

        // Taken before MoveCameraToBoss starts its tween, so it records the camera's pose before
        // the flight.
        savedPosition = Camera.main.gameObject.transform.localPosition;
        savedRotation = Camera.main.gameObject.transform.localRotation;
        savedWorldRotation = Camera.main.gameObject.transform.rotation;

        GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
        Camera.main.GetComponent<TerrainInput>().ToggleInput(false);

        // If no object has the HUDCamera tag, the next line throws a NullReferenceException.
        GameObject hudTemp = GameObject.FindGameObjectWithTag("HUDCamera");
        hudTemp.GetComponent<Camera>().enabled = false;
    }

    /// <summary>
    /// Undoes PauseGameplay except for TerrainInput, which stays off here.
    /// </summary>
    public void ContinueGameplay()
    {
        GameObject hudTemp = GameObject.FindGameObjectWithTag("HUDCamera");
        hudTemp.GetComponent<Camera>().enabled = true;

        Camera.main.GetComponent<CameraFollow>().enabled = true;
        Camera.main.GetComponent<CameraShake>().isFreezeRotation = true;

        GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
    }

    public void PlayBossCutscene()
    {
        // Returns at once; the cutscene then runs over later frames.
        StartCoroutine(WaitAndPlay());
    }

    private IEnumerator WaitAndPlay()
    {
        yield return new WaitForSeconds(1.0f);

        CutsceneUI.SetActive(true);
        letterboxes[0].gameObject.SetActive(true);
        letterboxes[1].gameObject.SetActive(true);
      
        // Each bar moves 0.18 units at speed 0.2, so the slide takes about 0.9 seconds.
        iTween.MoveTo(letterboxes[0], iTween.Hash("position", letterboxes[0].transform.position + new Vector3(0.0f, 0.18f, 0.0f), "speed", 0.2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(letterboxes[1], iTween.Hash("position", letterboxes[1].transform.position + new Vector3(0.0f, -0.18f, 0.0f), "speed", 0.2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));

        GameObject portal = GameObject.Find("Portal Boss");
        Vector3 tempPos = portal.GetComponent<PortalBoss>().m_Portal.transform.position;
        tempPos.y = 0.0f;

        // Enemies and input are switched off now, before the characters walk. PauseGameplay
        // switches them off again later.
        GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
        Camera.main.GetComponent<TerrainInput>().ToggleInput(false);        

        StartCoroutine(MoveCharacters());
    }

    private IEnumerator MoveCharacters()
    {
        GameObject portal = GameObject.Find("Portal Boss");
        Vector3 tempPos = portal.GetComponent<PortalBoss>().m_Portal.transform.position;
        tempPos.y = 0.0f;

        // These names must match scene objects exactly, or GetComponent below throws.
        GameObject tempNinja = GameObject.Find("Ninja");
		GameObject tempPirate = GameObject.Find("Ninja Companion 3");

        AstarAI NinjaAI = tempNinja.GetComponent<AstarAI>();
        AstarAI PirateAI = tempPirate.GetComponent<AstarAI>();

        // With canMove off, the pathfinding AI stops driving the characters while iTween moves
        // them.
        NinjaAI.canMove = false;
        PirateAI.canMove = false;

        NinjaAI.anim.Play("Walk");
        PirateAI.anim.Play("Walk");

        // Same point as the Ninja's tween target.
        Vector3 endPos = new Vector3(417.1121f, 0.0f, 166.69f);

        iTween.MoveTo(tempPirate, iTween.Hash("position", new Vector3(413.495f, 0.0f, 166.39f), "speed", 10.0f, "delay", 0.0f, "easetype", iTween.EaseType.linear, "movetopath", false, "islocal", true));
        iTween.MoveTo(tempNinja, iTween.Hash("position", new Vector3(417.1121f, 0.0f, 166.69f), "speed", 10.0f, "delay", 0.0f, "easetype", iTween.EaseType.linear, "movetopath", false, "islocal", true, "oncomplete", "CompletedNinjaMove"));

        // Waits until the Ninja is within 257.9 units of endPos. For example, starting 300 units
        // away at speed 10, it waits about 4.2 seconds. If the Ninja starts closer, the loop exits
        // on the first pass.
        while(Vector3.Distance(tempNinja.transform.position, endPos) > 257.9f)
        {
            yield return null;
        }

        NinjaAI.SetPause(true);
        PirateAI.SetPause(true);
		
        tempNinja.GetComponent<Pathfinding.RVO.RVOController>().enabled = false;
        tempPirate.GetComponent<Pathfinding.RVO.RVOController>().enabled = false;
		
        // Both directions come from the Ninja's position, on the ground plane because tempPos.y is
        // zero.
        tempNinja.transform.forward = (tempPos - tempNinja.transform.position).normalized;
        tempPirate.transform.forward = (tempPos - tempNinja.transform.position).normalized;

		NinjaAI.anim.Stop();
		PirateAI.anim.Stop();

        NinjaAI.anim.Play("AttackStill");
        PirateAI.anim.Play("AttackStill");

        StartCoroutine(MoveCameraToBoss());
    }

    public void CompletedNinjaMove()
    {

    }

    /// <summary>
    /// Stops every coroutine on this component, including MoveCameraToBoss's loop, before the
    /// return starts.
    /// </summary>
    public void MoveCameraToGameplay()
    {
        StopAllCoroutines();       
        StartCoroutine(ResetCamera());
    }

    private IEnumerator ResetCamera()
    {
        // Holds the view on the boss for seven seconds.
        yield return new WaitForSeconds(7.0f);

        GameObject cm = GameObject.Find("Ninja");
        GameObject portal = GameObject.Find("Portal Boss");
        float mod = 0.4f;

        GameObject tempNinja = GameObject.Find("Ninja");
		GameObject tempPirate = GameObject.Find("Ninja Companion 3");
		
        Vector3 tempPos = portal.GetComponent<PortalBoss>().m_Portal.transform.position;
        tempPos.y = 0.0f;

        // Each AI target is set to the character's current position before movement is re-enabled,
        // so the destination is where it already stands.
        tempNinja.GetComponent<AstarAI>().target.position = tempNinja.transform.position;
        tempNinja.GetComponent<AstarAI>().canMove = true;
        tempPirate.GetComponent<AstarAI>().target.position = tempPirate.transform.position;
        tempPirate.GetComponent<AstarAI>().canMove = true;

        tempNinja.GetComponent<AstarAI>().SetMoveToEnd(false);
        tempPirate.GetComponent<AstarAI>().SetMoveToEnd(false);

        // iTween sends CompletedReset to this object when the return tween ends.
        iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(434.5193f, 39.90018f, 121.6803f), "speed", 20.0f, "delay", 0.0f, "easetype", iTween.EaseType.linear, "movetopath", false, "islocal", true, "oncomplete", "CompletedReset"));
        iTween.MoveTo(letterboxes[0], iTween.Hash("position", savedboxPosition0, "speed", 0.2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(letterboxes[1], iTween.Hash("position", savedboxPosition1, "speed", 0.2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));

        // Unity's Vector3 inequality is approximate. The loop ends on arrival or when
        // CompletedReset stops all coroutines. mod rises from 0.4 by 0.1 per frame, and Lerp
        // clamps at 1, so from the seventh frame it looks straight at the Ninja.
        while(this.gameObject.transform.position != savedPosition)
        {
            this.gameObject.transform.LookAt(Vector3.Lerp(portal.GetComponent<PortalBoss>().m_Portal.transform.position, cm.transform.position, mod));
            mod += 0.1f;
            yield return null;
        }

        this.CutsceneUI.SetActive(false);
    }

    /// <summary>
    /// Waits one frame after CompletedReset, then restores follow and HUD, turns the tutorial page
    /// if one exists, and spawns the astral giant.
    /// </summary>
    private IEnumerator FixRotation()
    {
        yield return null;

        Camera.main.GetComponent<CameraFollow>().Reset();
        Camera.main.GetComponent<CameraFollow>().enabled = true;
        Camera.main.GetComponent<CameraShake>().isFreezeRotation = true;

        GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
        hudCam.GetComponent<Camera>().enabled = true;

		GameObject tutorialtemp = GameObject.FindGameObjectWithTag("Tutorial");
		if (tutorialtemp != null)
		{
			TutorialManager tutorial = tutorialtemp.GetComponent<TutorialManager>();
			if (tutorial != null)
			{
				tutorial.NextPage();
			}
		}

        // Requires an object named MissionController with a PickupSpawner.
        GameObject.Find("MissionController").GetComponent<PickupSpawner>().SpawnAstralGiant();
    }

    /// <summary>
    /// Called by iTween when the return tween finishes; it stops ResetCamera's loop and hides the
    /// UI.
    /// </summary>
    public void CompletedReset()
    {
        StopAllCoroutines();
        this.CutsceneUI.SetActive(false);
        StartCoroutine(FixRotation());
      
        
    }

    /// <summary>
    /// Called by iTween when the fly-in ends. It stops MoveCameraToBoss's loop, faces the portal,
    /// spawns the boss, then starts the return.
    /// </summary>
    public void CompletedMove()
    {
        StopAllCoroutines();

        GameObject portal = GameObject.Find("Portal Boss");
        this.gameObject.transform.LookAt(portal.GetComponent<PortalBoss>().m_Portal.transform.position);
		portal.GetComponent<PortalBoss>().SpawnBoss();
        MoveCameraToGameplay();
    }

    /// <summary>
    /// Reverses the pause and RVO shutdown applied in MoveCharacters.
    /// </summary>
    public void RemoveFreeze()
    {
        GameObject tempNinja = GameObject.Find("Ninja");
        GameObject tempPirate = GameObject.Find("Ninja Companion 3");

        tempNinja.GetComponent<AstarAI>().SetMoveToEnd(false);
        tempPirate.GetComponent<AstarAI>().SetMoveToEnd(false);

        tempNinja.GetComponent<Pathfinding.RVO.RVOController>().enabled = true;
        tempPirate.GetComponent<Pathfinding.RVO.RVOController>().enabled = true;

        tempNinja.GetComponent<AstarAI>().SetPause(false);
        tempPirate.GetComponent<AstarAI>().SetPause(false);

    }

    private IEnumerator MoveCameraToBoss()
    {
        yield return new WaitForSeconds(0.1f);

        // Runs 0.1 seconds after the characters have been posed.
        PauseGameplay();

        // Used only for getNextPlayer in the look-at blend below.
        GameObject cm = GameObject.Find("Combat Manager");
        float mod = 0.4f;
        Vector3 targetCamPos = new Vector3(398.81f, 3.9f, 147.3302f);

        GameObject portal = GameObject.Find("Portal Boss");
        Vector3 targetPos = portal.GetComponent<PortalBoss>().m_Portal.transform.position;

        iTween.MoveTo(this.gameObject, iTween.Hash("position", targetCamPos, "speed", 30.0f, "delay", 0.0f, "easetype", iTween.EaseType.linear, "movetopath", false, "islocal", true, "oncomplete", "CompletedMove"));

        float distance = Vector3.Distance(this.gameObject.transform.position, targetCamPos);
        bool portalSpawned = false;

        while(this.gameObject.transform.position != targetCamPos)
        {
            float deltaDistance = Vector3.Distance(this.gameObject.transform.position, targetCamPos);

            // Opens the portal on the first frame the camera is still more than 250 units from its
            // target. If the flight starts within 250 units, the portal is not opened here.
            if (deltaDistance > 250.0f && !portalSpawned)
            {
                portal.GetComponent<PortalBoss>().OpenPortal();
                portalSpawned = true;
            }

            // The look point blends from the next player toward the portal. mod is 0.4 on the
            // first frame and reaches 1.0 on the seventh, after which the view stays on the
            // portal.
            this.gameObject.transform.LookAt( Vector3.Lerp(cm.GetComponent<CombatManager>().getNextPlayer().transform.position, targetPos, mod) );
            mod += 0.1f;
            yield return null;
        }
    }
}
