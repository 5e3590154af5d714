/*
 * Puts the character chosen by m_CharacterToUse into one of four party slots for a cutscene, then
 * puts the slot's own model back afterwards. StartCutscene runs the setup once: SpawnCharacter
 * either instantiates the character prefab with a rifle or adopts an object of that name already
 * in the scene. SwapCharacters then moves that character under the target slot and points the
 * slot's AstarAI at its Animation. SwapCutsceneCharacters undoes this: it returns the displaced
 * model and its Animation to the slot, and destroys the character unless it was adopted. The
 * fields holding the displaced model, its Animation and the adopted character's former slot are
 * filled by StartCutscene and read by SwapCutsceneCharacters, so that order is required.
 */
using UnityEngine;

public class CutsceneManager : MonoBehaviour
{
    /// <summary>
    /// Each value other than None is used in SpawnCharacter both as a scene object name and as a
    /// prefab name under Characters/; None matches no case there.
    /// </summary>
    public enum Character
    {
        None=0,
        BlackBeard,
        GeorgeWashington,
        PaulRevere,
        BenFranklin,
        Cleopatra,
        ErikTheRed,
        
    }

    /// <summary>
    /// None makes StartCutscene and SwapCutsceneCharacters return false at once; SlotOne to
    /// SlotFour map to the four objects found by name in Start.
    /// </summary>
    public enum CharacterSlot
    {
        None = 0,
        SlotOne,
        SlotTwo,
        SlotThree,
        SlotFour
    }

    /// <summary>
    /// Set per instance, presumably in the inspector, and read on every call; changing them between
    /// StartCutscene and SwapCutsceneCharacters makes the undo act on a different slot.
    /// </summary>
    public Character m_CharacterToUse;
    public CharacterSlot m_CharacterSlotToUse;

    /// <summary>
    /// Filled in Start by exact name; GameObject.Find returns only active objects, so these must be
    /// active when Start runs.
    /// </summary>
    GameObject m_SlotOne,m_SlotTwo,m_SlotThree,m_SlotFour;

    /// <summary>
    /// The character brought into the slot, whether spawned or adopted from the scene.
    /// </summary>
    GameObject m_CharacterUsed;
    /// <summary>
    /// The slot's model that m_CharacterUsed displaced, found by its Player or Companions tag.
    /// </summary>
    GameObject m_CharacterSwap;
    /// <summary>
    /// The slot an adopted character was parented to before the swap, where it and the displaced
    /// model are exchanged.
    /// </summary>
    GameObject m_SlotUsed;

    /// <summary>
    /// The slot's AstarAI.anim saved before it is overwritten, so SwapBackCharacters can restore
    /// it.
    /// </summary>
    Animation m_CharacterSwapAnim;
    Animation m_AnimUsed;
    /// <summary>
    /// True when SpawnCharacter adopted an existing scene object; the swap then exchanges places
    /// instead of hiding the displaced model, and DespawnCharacters keeps it.
    /// </summary>
    bool AlreadyUsed;

    /// <summary>
    /// Ensures the spawn and swap happen only on the first StartCutscene call.
    /// </summary>
    bool bStarted;
    bool isSwapping = false;

    void Start()
    {
        m_SlotOne = GameObject.Find("Ninja");
        m_SlotTwo = GameObject.Find("Ninja Companion 1");
        m_SlotThree = GameObject.Find("Ninja Companion 2");
        m_SlotFour = GameObject.Find("Ninja Companion 3");

        Debug.Log(m_CharacterToUse + " is going to slot: " + m_CharacterSlotToUse);
    }

    /// <summary>
    /// Returns true for any slot other than None, including repeat calls that do nothing new.
    /// </summary>
    public bool StartCutscene()
    {
        if (m_CharacterSlotToUse == CharacterSlot.None)
            return false;

        if (!bStarted)
        {
            bStarted = true;
            SpawnCharacter();
            SwapCharacters();
        }

        Debug.Log("Started cutscene " + m_CharacterToUse + " is going to slot: " + m_CharacterSlotToUse);
        return true;
    }

    /// <summary>
    /// SwapBackCharacters reads m_CharacterUsed, for the log and, when adopted, to return it to its
    /// slot, so it runs before DespawnCharacters.
    /// </summary>
    public bool SwapCutsceneCharacters()
    {
        if (m_CharacterSlotToUse == CharacterSlot.None)
            return false;

        SwapBackCharacters();
        DespawnCharacters();
        return true;
    }

    /// <summary>
    /// Gives the target slot back its original model and Animation; for an adopted character, it
    /// also returns that character to the slot it came from.
    /// </summary>
    void SwapBackCharacters()
    {
        Debug.Log("Swapping : " + m_CharacterUsed.gameObject.name +
                    " Slot: " + m_CharacterSlotToUse +
                        " for: " + m_CharacterSwap.gameObject.name +
                            " and isalready used is: " + AlreadyUsed
                                + " slot used is : " + m_SlotUsed);
        switch (m_CharacterSlotToUse)
        {
            case CharacterSlot.SlotOne:
                {
                    m_SlotOne.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                    m_CharacterSwap.transform.parent = m_SlotOne.transform;
                }
                break;
            case CharacterSlot.SlotTwo:
                {
                    m_SlotTwo.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                    m_CharacterSwap.transform.parent = m_SlotTwo.transform;
                }
                break;
            case CharacterSlot.SlotThree:
                {
                    m_SlotThree.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                    m_CharacterSwap.transform.parent = m_SlotThree.transform;
                }
                break;
            case CharacterSlot.SlotFour:
                {
                    m_SlotFour.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                    m_CharacterSwap.transform.parent = m_SlotFour.transform;
                }
                break;
        }

        // The restored model sits at the slot's local origin with no rotation.
        m_CharacterSwap.transform.localPosition = new Vector3(0,0,0);
        m_CharacterSwap.transform.localRotation = Quaternion.identity;

        // This undoes the SetActive(false) that SwapCharacters applies in the spawned case; in the
        // adopted case the model was never deactivated.
        m_CharacterSwap.SetActive(true);

        if (AlreadyUsed)
        {
            m_CharacterUsed.transform.parent = m_SlotUsed.transform;
            m_CharacterUsed.transform.localPosition = new Vector3(0, 0, 0);
            m_CharacterUsed.transform.localRotation = Quaternion.identity;
            // Relies on the character's first child carrying the legacy Animation component, the
            // same assumption SwapCharacters makes.
            m_SlotUsed.GetComponent<AstarAI>().anim = m_CharacterUsed.transform.GetChild(0).animation;
        }
    }

    /// <summary>
    /// Only a spawned character is destroyed; an adopted one belongs to the scene. When
    /// AttachWeapon found a WeaponSlot, the rifle is a descendant and is destroyed with it.
    /// </summary>
    void DespawnCharacters()
    {
        if (!AlreadyUsed)
            Destroy(m_CharacterUsed);
    }

    /// <summary>
    /// Moves m_CharacterUsed into the target slot in place of the child tagged Player or
    /// Companions, and hands that slot's AstarAI the new Animation. A spawned character's displaced
    /// model is detached and hidden. For an adopted character, the displaced model takes its old
    /// slot and that slot's AstarAI gets the saved Animation, so the two trade places.
    /// </summary>
    void SwapCharacters()
    {
        if (AlreadyUsed)
        {
            // Must be read before the switch, because the reparenting below replaces
            // m_CharacterUsed's parent.
            m_SlotUsed = m_CharacterUsed.transform.parent.gameObject;
            m_AnimUsed = m_CharacterUsed.transform.GetChild(0).animation;
        }
        switch (m_CharacterSlotToUse)
        {
            case CharacterSlot.SlotOne:
                {
                    for (int i = 0; i < m_SlotOne.transform.childCount; i++)
                    {
                        // A child carrying either tag is treated as the slot's current model.
                        if (m_SlotOne.transform.GetChild(i).gameObject.tag == "Player" ||
                            m_SlotOne.transform.GetChild(i).gameObject.tag == "Companions" 
                                )
                        {
                            m_CharacterSwap = m_SlotOne.transform.GetChild(i).gameObject;

                            // The new character takes the displaced model's local position and
                            // rotation, so it stands where that model stood.
                            m_CharacterUsed.transform.parent = m_SlotOne.transform;
                            m_CharacterUsed.transform.localPosition = m_CharacterSwap.transform.localPosition;
                            m_CharacterUsed.transform.localRotation = m_CharacterSwap.transform.localRotation;

                            // Saved before the overwrite on the next line; SwapBackCharacters puts
                            // this value back.
                            m_CharacterSwapAnim = m_SlotOne.GetComponent<AstarAI>().anim;
                            m_SlotOne.GetComponent<AstarAI>().anim = m_CharacterUsed.transform.GetChild(0).animation;

                            // A spawned character leaves the displaced model unparented at the
                            // scene root and inactive until SwapBackCharacters reactivates it.
                            if (!AlreadyUsed)
                            {
                                m_CharacterSwap.transform.parent = null;
                                m_CharacterSwap.SetActive(false);
                            }
                            else
                            {
                                // For an adopted character, the displaced model moves to the
                                // adopted character's former slot at its local origin.
                                m_CharacterSwap.transform.parent = m_SlotUsed.transform;
                                m_CharacterSwap.transform.localPosition = new Vector3(0, 0, 0);
                                m_CharacterSwap.transform.localRotation = Quaternion.identity;
                                m_SlotUsed.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                            }
                        }
                    }
                }
                break;
            // Same steps as SlotOne, applied to m_SlotTwo.
            case CharacterSlot.SlotTwo:
                {
                    for (int i = 0; i < m_SlotTwo.transform.childCount; i++)
                    {
                        if (m_SlotTwo.transform.GetChild(i).gameObject.tag == "Player" ||
                            m_SlotTwo.transform.GetChild(i).gameObject.tag == "Companions"
                                )
                        {
                            m_CharacterSwap = m_SlotTwo.transform.GetChild(i).gameObject;

                            m_CharacterUsed.transform.parent = m_SlotTwo.transform;
                            m_CharacterUsed.transform.localPosition = m_CharacterSwap.transform.localPosition;
                            m_CharacterUsed.transform.localRotation = m_CharacterSwap.transform.localRotation;

                            m_CharacterSwapAnim = m_SlotTwo.GetComponent<AstarAI>().anim;
                            m_SlotTwo.GetComponent<AstarAI>().anim = m_CharacterUsed.transform.GetChild(0).animation;

                            if (!AlreadyUsed)
                            {
                                m_CharacterSwap.transform.parent = null;
                                m_CharacterSwap.SetActive(false);
                            }
                            else
                            {
                                m_CharacterSwap.transform.parent = m_SlotUsed.transform;
                                m_CharacterSwap.transform.localPosition = new Vector3(0, 0, 0);
                                m_CharacterSwap.transform.localRotation = Quaternion.identity;
                                m_SlotUsed.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                            }
                        }
                    }
                }
                break;
            // Same steps as SlotOne, applied to m_SlotThree.
            case CharacterSlot.SlotThree:
                {
                    for (int i = 0; i < m_SlotThree.transform.childCount; i++)
                    {
                        if (m_SlotThree.transform.GetChild(i).gameObject.tag == "Player" || 
                            m_SlotThree.transform.GetChild(i).gameObject.tag == "Companions")
                        {
                            m_CharacterSwap = m_SlotThree.transform.GetChild(i).gameObject;

                            m_CharacterUsed.transform.parent = m_SlotThree.transform;
                            m_CharacterUsed.transform.localPosition = m_CharacterSwap.transform.localPosition;
                            m_CharacterUsed.transform.localRotation = m_CharacterSwap.transform.localRotation;

                            m_CharacterSwapAnim = m_SlotThree.GetComponent<AstarAI>().anim;
                            m_SlotThree.GetComponent<AstarAI>().anim = m_CharacterUsed.transform.GetChild(0).animation;

                            if (!AlreadyUsed)
                            {
                                m_CharacterSwap.transform.parent = null;
                                m_CharacterSwap.SetActive(false);
                            }
                            else
                            {
                                m_CharacterSwap.transform.parent = m_SlotUsed.transform;
                                m_CharacterSwap.transform.localPosition = new Vector3(0, 0, 0);
                                m_CharacterSwap.transform.localRotation = Quaternion.identity;
                                m_SlotUsed.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                            }
                        }
                    }
                }
                break;

            // Same steps as SlotOne, applied to m_SlotFour.
            case CharacterSlot.SlotFour:
                {
                    for (int i = 0; i < m_SlotFour.transform.childCount; i++)
                    {
                        if (m_SlotFour.transform.GetChild(i).gameObject.tag == "Player" ||
                            m_SlotFour.transform.GetChild(i).gameObject.tag == "Companions"
                                )
                        {
                            m_CharacterSwap = m_SlotFour.transform.GetChild(i).gameObject;

                            m_CharacterUsed.transform.parent = m_SlotFour.transform;
                            m_CharacterUsed.transform.localPosition = m_CharacterSwap.transform.localPosition;
                            m_CharacterUsed.transform.localRotation = m_CharacterSwap.transform.localRotation;

                            m_CharacterSwapAnim = m_SlotFour.GetComponent<AstarAI>().anim;
                            m_SlotFour.GetComponent<AstarAI>().anim = m_CharacterUsed.transform.GetChild(0).animation;

                            if (!AlreadyUsed)
                            {
                                m_CharacterSwap.transform.parent = null;
                                m_CharacterSwap.SetActive(false);
                            }
                            else
                            {
                                m_CharacterSwap.transform.parent = m_SlotUsed.transform;
                                m_CharacterSwap.transform.localPosition = new Vector3(0, 0, 0);
                                m_CharacterSwap.transform.localRotation = Quaternion.identity;
                                m_SlotUsed.GetComponent<AstarAI>().anim = m_CharacterSwapAnim;
                            }
                        }
                    }
                }
                break;
            // None ends up here, though StartCutscene returns before calling this for None.
            default:
                break;
        }
    }
    
    /// <summary>
    /// Searches every Transform under player, inactive ones included because of the true argument,
    /// and uses the first one tagged WeaponSlot. If none has that tag, the weapon is left where it
    /// was instantiated.
    /// </summary>
    public void AttachWeapon(Weapon newWeapon, GameObject player)
    {
        Transform weaponAttachNode;
        Component[] nodes = player.GetComponentsInChildren(typeof(Transform), true);
        foreach (Transform node in nodes)
            if (node.gameObject.tag == "WeaponSlot")
            {
                weaponAttachNode = node;

                newWeapon.transform.parent = weaponAttachNode;
                newWeapon.transform.localPosition = Vector3.zero;
                newWeapon.transform.rotation = Quaternion.identity;
                // localRotation replaces the world rotation set just above; Rotate uses Space.Self
                // by default, so the final pose is the slot's orientation turned 90 degrees about
                // the weapon's own X axis.
                newWeapon.transform.localRotation = Quaternion.identity;
                newWeapon.transform.Rotate(new Vector3(1, 0, 0), 90.0f);
                break;
            }
    }

    /// <summary>
    /// For the chosen character, looks up a scene object with exactly that name. If there is none,
    /// it instantiates the prefab and a LaserRifle and attaches the rifle. If one is found and its
    /// name lacks (Clone), it is adopted and AlreadyUsed is set.
    /// </summary>
    void SpawnCharacter()
    {
        switch (m_CharacterToUse)
        {
            case Character.BlackBeard:
                {
                    // Instantiate names its copies with a (Clone) suffix, so a copy spawned
                    // earlier is not returned by this exact-name Find.
                    GameObject placeholder = GameObject.Find("BlackBeard");
                    if (placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/BlackBeard"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        // Only spawned characters get the rifle; adopted ones keep whatever they
                        // already carry.
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if (!placeholder.gameObject.name.Contains("(Clone)"))
                    {
                        m_CharacterUsed = placeholder;
                        AlreadyUsed = true;
                    }

                }
                break;
            // Same pattern as the BlackBeard case, using the GeorgeWashington name and prefab.
            case Character.GeorgeWashington:
                {
                    GameObject placeholder = GameObject.Find("GeorgeWashington");
                    if (placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/GeorgeWashington"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if (!placeholder.gameObject.name.Contains("(Clone)"))
                    {
                        m_CharacterUsed = placeholder;
                        AlreadyUsed = true;
                    }
                }
                break;
            // Same pattern as the BlackBeard case, using the PaulRevere name and prefab.
            case Character.PaulRevere:
                {
                    GameObject placeholder = GameObject.Find("PaulRevere");
                    if ( placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/PaulRevere"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if ( !placeholder.gameObject.name.Contains("(Clone)"))
                    {
                        m_CharacterUsed = placeholder;
                        AlreadyUsed = true;
                    }
                }
                break;
            // Same pattern as the BlackBeard case, using the BenFranklin name and prefab.
            case Character.BenFranklin:
                {
                    GameObject placeholder = GameObject.Find("BenFranklin");
                    if ( placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/BenFranklin"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if ( !placeholder.gameObject.name.Contains("(Clone)"))
                    {
                        AlreadyUsed = true;
                        m_CharacterUsed = placeholder;
                    }
                }
                break;
            // Same pattern as the BlackBeard case, using the Cleopatra name and prefab.
            case Character.Cleopatra:
                {
                    GameObject placeholder = GameObject.Find("Cleopatra");
                    if ( placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/Cleopatra"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if (!placeholder.gameObject.name.Contains("(Clone)"))
                    {
                        AlreadyUsed = true;
                        m_CharacterUsed = placeholder;
                    }
                }
                break;
            // Same pattern as the BlackBeard case, using the ErikTheRed name and prefab.
            case Character.ErikTheRed:
                {
                    GameObject placeholder = GameObject.Find("ErikTheRed");
                    if ( placeholder == null)
                    {
                        m_CharacterUsed = (GameObject)Instantiate(Resources.Load("Characters/ErikTheRed"));
                        GameObject missionRifle = (GameObject)Instantiate(Resources.Load("Weapons/Mission/LaserRifle"));
                        AttachWeapon(missionRifle.GetComponent<Weapon>(), m_CharacterUsed);
                    }
                    else if (!placeholder.gameObject.name.Contains("(Clone)") )
                    {
                        AlreadyUsed = true;
                        m_CharacterUsed = placeholder;
                    }
                }
                break;
        }
    }
}
