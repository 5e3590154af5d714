/*
 * A continuous beam weapon whose state is shared by Fire, Update and ApplyDamage. Fire records
 * startFire, shows the line renderers, starts the sound and schedules ApplyDamage once a second.
 * Update keeps the beam going only while isFiring holds, fireTime has not run out since startFire,
 * a forward raycast hits within weaponDistance and a target exists. In that case it picks the
 * beam's end point, moves the hit effect there, redraws the noisy lines and switches to the ending
 * clips near the end of fireTime. Otherwise it resets every flag and hides the effects. Clips are
 * played by index 0 to 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlasmaBeam : Weapon
{
    //Effect Distances and Lengths n' shit
    public float speed = 1f;
    public float scale = 3f;
    public float fireTime = 1.5f;
    public int weaponDistance = 100;

    public LineRenderer lineRend;
    public Animation lineRendAnimator;

    private float dist;
    public AudioSource m_PlasmaBeamEffect;
    private float startFire;
    private RaycastHit hit;
    private Perlin noise;
  
    private Vector3 posOffset;
    private bool playOnceBeam;
    private bool playOnceHit;
    private float switchTimer;
    private GameObject plasmaHit;
    private Vector3 heightModifier = new Vector3(0, 1.0f, 0);
    private Vector3 beamPosition = Vector3.zero;
    private bool endBeam;
    private float endBeamTimer;
    private bool calcOnce;
    public LineRenderer[] lineRenderGroup;
    private int lineRendPoints = 10;
    private List<string> muzzleClips;
    private List<string> hitClips;

	// Use this for initialization
	protected override void Start () 
    {
        // Clip names are collected in animation order so they can be played by index. The first
        // clip starts the beam, the second runs during it and the third ends it.
        base.Start();
        muzzleClips = new List<string>();
        hitClips = new List<string>();
        foreach (AnimationState state in muzzleFlashAnim.animation)
        {
            muzzleClips.Add(state.name);
        }

        // A random sideways offset between -0.5 and 0.5, which the second and third line renderers
        // apply in opposite directions.
        posOffset = new Vector3(Random.Range(-0.5f,0.5f), 0.0f,0.0f);
        // One hit effect is created here, hidden, and reused for every beam.
        plasmaHit = GameObject.Instantiate(hitEffect, transform.position, Quaternion.identity) as GameObject;
        Animation hitanim = plasmaHit.GetComponentInChildren<Animation>();
        foreach (AnimationState state in hitanim)
        {
            hitClips.Add(state.name);
        }
        plasmaHit.SetActive(false);
        
	}
	
    
	// Update is called once per frame
	protected override void Update () 
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);

        if (weaponDistance <= 0)
        {
            weaponDistance = 100;
        }

        // The raycast result only decides whether the beam runs; the end point comes from the
        // target.
        if (isFiring == true && Time.time < startFire + fireTime && Physics.Raycast(transform.position, forward, out hit, weaponDistance) && target != null)
        {
            if (target != null)
            {
                if (target.gameObject.GetComponent<PrisonEvents>() != null)
                {
                    PrisonEvents temp = target.gameObject.GetComponent<PrisonEvents>();
                    int index = 0;
                    float minDistance = 999.9f;

                    // Picks the blocker nearest to this weapon. index starts at 0, so if no
                    // blocker is nearer than 999.9 the first one is used.
                    for (int i = 0; i < temp.blocker.Count; i++)
                    {
                        float distance = Vector3.Distance(transform.position, temp.blocker[i].transform.position);

                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            index = i;
                        }
                    }
                    Vector3 delta = Vector3.Normalize(temp.blocker[index].transform.position - transform.position);
                    // With several blockers the beam ends at the nearest one's centre. With one
                    // blocker it ends short of the target by the collider's extents minus 4 along
                    // the direction to it; direction (1,0,0) and extent 10 stop it 6 units short
                    // on x.
                    if (temp.blocker.Count > 1)
                    {
                        beamPosition = temp.blocker[index].transform.position;
                    }
                    else
                    {
                        Vector3 a = new Vector3(delta.x * (temp.blocker[index].collider.bounds.extents.x - 4), 0, delta.z * (temp.blocker[index].collider.bounds.extents.z - 4));
                        beamPosition = target.position - a;
                    }
                }
                else if (target.gameObject.GetComponent<EnemyMonkey>() != null)
                {

                    // For this enemy the beam ends at the neck joint, found under the chest joint
                    // of its model.
                    beamPosition = target.gameObject.GetComponent<EnemyMonkey>().modelRoot.transform.FindChild("c_chest_jt").transform.FindChild("c_neck_jt").transform.position;
                }
                else
                {
                    // Vector3.zero means there is no special end point, and later steps then use
                    // target.position instead.
                    beamPosition = Vector3.zero;
                }
                if (plasmaHit.activeSelf == true && isFiring == true)
                {
                    if (beamPosition != Vector3.zero)
                    {
                        plasmaHit.transform.position = beamPosition;

                    }
                    else
                    {
                        plasmaHit.transform.position = target.position;
                    }
                }
                // The opening muzzle clip plays only when the muzzle turns on during a shot, and
                // playOnceBeam keeps it from playing again.
                if (muzzleJoint.activeSelf == false)
                {
                    muzzleJoint.SetActive(true);
                    if (playOnceBeam == false)
                    {
                        muzzleFlashAnim.Play(muzzleClips[0]);
                        playOnceBeam = true;
                    }
                }



                if (playOnceBeam == true)
                {
                    // endBeamTimer counts the seconds since the beam opened. At fireTime - 0.2
                    // (1.3 s by default) damage stops, the hit and muzzle effects switch from
                    // their second clip to their third, and the lines are hidden.
                    endBeamTimer += Time.deltaTime;
                    if (endBeamTimer >= fireTime -.2f)
                    {
                        CancelInvoke("ApplyDamage");
                        plasmaHit.GetComponentInChildren<Animation>().Stop(hitClips[1]);
                        plasmaHit.GetComponentInChildren<Animation>().Play(hitClips[2]);
                        muzzleFlashAnim.Stop(muzzleClips[1]);
                        muzzleFlashAnim.Play(muzzleClips[2]);
                        ToggleLineRenderers(false);
                        endBeam = true;
                    }
                }
                if (beamPosition != Vector3.zero)
                {
                    dist = Vector3.Distance(transform.position, beamPosition);
                }
                else
                {
                    dist = Vector3.Distance(transform.position, target.position);
                }
                // Uses about one line point per unit of distance, with at least 2; a distance of
                // 12.7 gives 12 points.
                lineRendPoints = (int)dist;
                if (lineRendPoints < 2)
                {
                    lineRendPoints = 2;
                }

                float realTime = Time.time * speed * 0.1365143f;
                float realTime2 = Time.time * speed * 1.21688f;
                float realTime3 = Time.time * speed * 2.5564f;

                if (noise == null)
                {
                    noise = new Perlin();
                }

                for (int j = 0; j < lineRenderGroup.Length; j++)
                {
                    lineRenderGroup[j].SetVertexCount(lineRendPoints);
                    realTime = Time.time * speed * 0.1365143f;
                    realTime2 = Time.time * speed * 1.21688f;
                    realTime3 = Time.time * speed * 2.5564f;
                    for (int i = 0; i < lineRendPoints; i++)
                    {
                        Vector3 point;
                        if (beamPosition != Vector3.zero)
                        {
                            // Point i sits at fraction i / lineRendPoints of the way, lifted by
                            // heightModifier. With 10 points the last one is at 0.9 of the way to
                            // the end point.
                            point = Vector3.Lerp(muzzleJoint.transform.position, beamPosition + heightModifier, (1.0f / lineRendPoints) * i);
                        }
                        else
                        {
                            point = Vector3.Lerp(muzzleJoint.transform.position, target.position + heightModifier, (1.0f / lineRendPoints) * i);
                        }
                        Vector3 noisePos = new Vector3(noise.Noise(realTime + point.x, realTime + point.y, realTime + point.z),
                                                       noise.Noise(realTime2 + point.x, realTime2 + point.y, realTime2 + point.z),
                                                       noise.Noise(realTime3 + point.x, realTime3 + point.y, realTime3 + point.z)
                                                       ) / 6;

                        // The noise is divided by 6 and scaled by scale and by the same fraction.
                        // The muzzle end therefore stays still, and the wobble grows toward the
                        // target.
                        point += noisePos * scale * (i * 1.0f / lineRendPoints);
                        // Renderer 0 stays centred, while renderers 1 and 2 are pushed forward and
                        // to opposite sides by posOffset.
                        if (j == 1)
                        {
                            point += transform.forward + posOffset;
                        }
                        if (j == 2)
                        {
                            point += transform.forward + posOffset * -1.0f;
                        }
                        lineRenderGroup[j].SetPosition(i, point);
                    }
                }


            }
        }
        else
        {
            // Any failed condition resets the whole beam state, so the next Fire starts with the
            // timers at zero and the hit effect hidden.
            muzzleJoint.SetActive(false);
            muzzleFlashAnim.Stop();
            plasmaHit.SetActive(false);
            ToggleLineRenderers(false);
            isFiring = false;
            endBeam = false;
            calcOnce = false;
            beamPosition = Vector3.zero;
            CancelInvoke("ApplyDamage");
            m_PlasmaBeamEffect.Stop();
            playOnceBeam = false;
            playOnceHit = false;
            switchTimer = 0;
            endBeamTimer = 0.0f;
        }
    }

    //Cancels firing the weapon
    public override void CeaseFire()
    {
        // Only clears the flag; the next Update takes the reset path.
        isFiring = false;
    }

    //Turns on the GameObject and starts firing the weapon
    public override void Fire()
    {
        isFiring = true;
        startFire = Time.time;
        ToggleLineRenderers(true);
        m_PlasmaBeamEffect.Play();
        // With the default fireTime of 1.5, damage ticks come at about 0.1 s and 1.1 s, before the
        // cancel near 1.3 s.
        InvokeRepeating("ApplyDamage", 0.1f, 1.0f);
        endBeamTimer = 0;
 
    }
    private void ToggleLineRenderers(bool isActive)
    {
        foreach (LineRenderer rend in lineRenderGroup)
        {
            rend.enabled = isActive;
        }
    }
    private void ApplyDamage()
    {
        if (target != null)
        {
            if (endBeam == false)
            {
                muzzleFlashAnim.Blend(muzzleClips[1]);
               
            }
            // A sphere of radius 0.01 catches only colliders at the target's own position.
            Collider[] hitColliders = Physics.OverlapSphere(target.position, 0.01f);
            plasmaHit.SetActive(true);

            if (playOnceHit == false)
            {
                plasmaHit.GetComponentInChildren<Animation>().Play(hitClips[0]);
                plasmaHit.GetComponentInChildren<Animation>().PlayQueued(hitClips[1]);
                playOnceHit = true;


            }
            else if (endBeam == false)
            {
                plasmaHit.GetComponentInChildren<Animation>().Blend(hitClips[1]);
            }


            // Damage comes from weaponInfo when it is set, and from the damage field otherwise.
            // Colliders with an EnemyInput pass the damage to their rootObject, and others receive
            // it directly. DontRequireReceiver avoids an error when nothing handles TakeDamage.
            foreach (Collider col in hitColliders)
            {
                EnemyInput enemyMonkey = col.GetComponent<EnemyInput>();
                if (weaponInfo != null)
                {
                    if (enemyMonkey != null)
                    {
                        col.GetComponent<EnemyInput>().rootObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        col.gameObject.SendMessage("TakeDamage", weaponInfo.damage, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (enemyMonkey != null)
                    {
                        col.GetComponent<EnemyInput>().rootObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        col.gameObject.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }

        }
        else
        {
            // Without a target, the hit effect is moved far away and hidden.
            plasmaHit.transform.position = new Vector3(999, 999, 999);
            plasmaHit.SetActive(false);
        }
    }

}
