using UnityEngine;

public class EyeLaser : MonoBehaviour
{
    //Effect Distances and Lengths n' shit
    public float speed = 1f;
    public float scale = 3f;
    public float fireTime = 1.5f;
    public int weaponDistance = 100;

    //Model Animations for the Laser effects
    Animation anim;
    Animation hitAnim;
    public LineRenderer lineRend;

    public GameObject target;
    private float dist;
    public AudioSource m_PlasmaBeamEffect;
    private float startFire;
    private RaycastHit hit;
    private Perlin noise;


    private Vector3 posOffset;
    private Vector3 heightModifier = new Vector3(0, 1.0f, 0);

    public GameObject hitEffect;
    private GameObject hitfx;
    public LineRenderer[] lineRenderGroup;
    private int lineRendPoints = 10;


	// Use this for initialization
	void Start () 
    {
        //assign the animation components
        anim = transform.GetComponentInChildren<Animation>();
        // The hit effect is created once here and reused for every target; Disable and Update only
        // move, show or hide it.
        hitfx = (GameObject)GameObject.Instantiate(hitEffect);
        hitAnim = hitfx.transform.GetComponentInChildren<Animation>();

        hitfx.SetActive(false);
        // The laser starts hidden, so Start runs only once the object is first activated, and
        // something outside must enable it to fire.
        gameObject.SetActive(false);
	}

    //Disable this weapon
    public void Disable()
    {
        anim.Stop();
        hitAnim.Stop();
        hitfx.SetActive(false);
        gameObject.SetActive(false);
    }
	
    
	// Update is called once per frame
	void Update () 
    {
      

        // A zero or negative distance is reset to 100 each frame, so the field is never left at or
        // below zero.
        if (weaponDistance <= 0)
        {
            weaponDistance = 100;
        }

        // With no target nothing is stopped or hidden here; effects keep their last state until
        // Disable is called.
        if (target != null )
        {
            //move the hit effect next to the target
            hitfx.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 2, target.transform.position.z);
            hitfx.SetActive(true);
            //fire and Hit animation is constant, once this should is hit and becomes the target, the animation will play
            anim.Play("ANM_MonkeyLaserMZL_L0_01");
            hitAnim.Play("ANM_MonkeyLaserHIT_L01_01");
            
            

        }
    }
}
