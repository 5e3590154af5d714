/*
 * A burst weapon that reuses a fixed pool of projectiles. Start fills m_Projectiles with
 * (int)fireRate inactive trigger projectiles, and SetForEnemy or SetForPlayer set the stats. Fire
 * starts ShootGun on a repeating invoke. Each ShootGun call takes the pooled projectile at index
 * bulletsFired, restarts its effect, places it at the muzzle and aims it ahead of the target's
 * motion with a random sideways spread. When the count reaches (int)fireRate or the target is
 * lost, the burst stops and isFiring and bulletsFired are reset.
 */
using UnityEngine;

public class LaserRifle : Weapon
{
    public AudioSource gunShotAudio;
    public AudioSource gunHitAudio;
    protected Vector3 lastPosition;
    public GameObject weaponProjectile;
    protected int bulletsFired;

    public float projectileSpeed = 5.0f;

     
    protected void Start()
    {
        base.Start();

        //For X amount of max bullets build that many projectiles
        for (int i = (int)fireRate; i > 0; i--)
        {
            // The pool size is fixed here from fireRate, so ShootGun's m_Projectiles[bulletsFired]
            // stays in range only while bulletsFired is below that size; projectiles wait inactive
            // at a point 1000 units up.
            GameObject spawnedProjectile = Object.Instantiate(weaponProjectile, new Vector3(0f, 1000f, 0f), Quaternion.identity) as GameObject;
            Rigidbody rigid = spawnedProjectile.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rigid.useGravity = false;
            SphereCollider sphere = spawnedProjectile.AddComponent(typeof(SphereCollider)) as SphereCollider;
            sphere.isTrigger = true;
            sphere.radius = 0.25f;
            Projectiles proj = spawnedProjectile.AddComponent(typeof(Projectiles)) as Projectiles;
            spawnedProjectile.SetActive(false);
            // The hit sound is handed to each projectile only when one is assigned.
            if (gunHitAudio != null)
            {
                proj.SetAudio(gunHitAudio);
            }
            proj.explosion = hitEffect;
            m_Projectiles.Add(spawnedProjectile);
        }

    }
    protected void Update()
    {
        base.Update();

    }

    //Set the enemy base weapon stats
    public override void SetForEnemy(bool isTower, float _damage, float rate)
    {
        // Towers get a range of 1000 and other enemies 14. Both fire with accuracy 1, which makes
        // the spread in ShootGun zero.
        if (isTower == true)
        {
            accuracy = 1.0f;
            fireRate = rate;
            damage = _damage;
            range = 1000;
        }
        else
        {   
            accuracy = 1.0f;
            fireRate = rate;
            damage = _damage;
            range = 14.0f;
        }
    }
    //Set the player base weapon stats
    public override void SetForPlayer()
    {
        accuracy = 0.8f;
        damage = 10.0f;
        fireRate = 4.0f;
        range = 10.0f;
        
       accuracy = weaponInfo.accuracy / 100;
       damage = weaponInfo.damage;
       // fireRate becomes a tenth of weaponInfo.fireRate, rounded to a whole number. For example,
       // 40 gives 4, which is also the number of shots in a burst.
       fireRate = Mathf.Round(weaponInfo.fireRate / 10);
       range = weaponInfo.range;
    }

    //Cancels firing the weapon
    public override void CeaseFire()
    {
        CancelInvoke("ShootGun");
        isFiring = false;
        bulletsFired = 0;
    }

    //Turns on the GameObject and starts firing the weapon
    public override void Fire()
    {
        if (muzzleJoint.activeSelf == false)
        {
            muzzleJoint.SetActive(true);
        }
        if (target != null && isFiring == false)
        {
            if (bulletsFired >= (int)fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
            else
            {
                // The value is the number of seconds between ShootGun calls: fireRate 4 gives 0.5
                // s.
                float bulletsPerSecond = 2 /fireRate;
                InvokeRepeating("ShootGun", 0.01f, bulletsPerSecond);
                isFiring = true;
            }
        }
        if (isFiring == true)
        {
            bulletsFired = 0;
        }
    }

    protected void ShootGun()
    {
        if (target != null)
        {
            isTrueFiring = true;
            Vector3 targetPosition = target.transform.position;
            targetPosition.y = targetPosition.y + 2;
            // On the first shot of a burst the previous position is set to the current one, so
            // that shot has no lead.
            if (bulletsFired == 0)
            {
                lastPosition = targetPosition;
            }


            //Turn on and fire the new projectile
            Projectiles activeProjectile = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
            activeProjectile.gameObject.name = "LaserProj" + bulletsFired;
            activeProjectile.gameObject.SetActive(true);
            activeProjectile.life = Time.time;
            activeProjectile.isActive = true;


            // Pooled projectiles are reused, so their effect is restarted: particle projectiles
            // are stopped, cleared and replayed, and others have the Animation under
            // MODifyer/Animator stopped and replayed.
            if (activeProjectile.gameObject.tag == "ParticleWeapon")
            {
                ParticleSystem particleEffect = activeProjectile.transform.GetComponentInChildren<ParticleSystem>();
                particleEffect.Stop();
                particleEffect.Clear();
                particleEffect.Play();
                
            }
            else
            {

                //Retrieve and reset the LaserAnimation.
                Animation animator = activeProjectile.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
                animator.Stop();
                animator.Play();

            }

            // The next lines put the projectile at the muzzle and give it a life of range /
            // projectileSpeed; range 14 at speed 5 gives 2.8.
            activeProjectile.isActive = true;

            //Move the bullet to the shooting mechanism's muzzle
            activeProjectile.gameObject.transform.position = muzzleJoint.transform.position;
            
            //Update the range we haev to travel before this projectile regresses
            activeProjectile.projectileLife = range / projectileSpeed;
            
         
            //Set up where the target is last so that the projectile will head in the correct direction, set it 2 more for a head-on hit
            float x = target.transform.position.x - lastPosition.x;
            // Unlike GatlingGun, the +2 here matches the raised lastPosition.
            float y = target.transform.position.y +2 - lastPosition.y;
            float z = target.transform.position.z - lastPosition.z;
            // Aims ahead by twice the target's movement since the last shot. If it moved 1 unit
            // along x, the aim point is 2 units past its raised position.
            Vector3 lastTarget = targetPosition + new Vector3(x, y, z) * 2;
            // Stores the raised position, so that the next shot's difference compares raised
            // positions with each other.
            lastPosition = targetPosition;

            //audio
            if (gunShotAudio != null)
            {
                gunShotAudio.Play();
            }

            //combined code from using EnemyBullets with Projectiles
            Vector3 t1 = Vector3.Normalize(lastTarget - transform.position);
            Vector3 shoot = Vector3.Cross(t1, new Vector3(0, 1, 0)).normalized; //wieghts off to the right
            int r = Random.Range(0, 1);

            float remAccur = 1.0f - accuracy;


            // The Lerp weight runs from accuracy to 1. Accuracy 0.8 gives 0.8 to 1.0, and accuracy
            // 1 gives exactly 1 and no spread.
            float pubAccur = Random.Range(0f, remAccur);


            if (r == 0)
            {
                // At weight 1 the Lerp returns t1 and the direction is 2*t1. At weight 0.8 it is
                // 1.8*t1 + 0.2*shoot, tilted sideways.
                activeProjectile.direction = t1 + Vector3.Lerp(shoot, t1, accuracy + pubAccur);
            }
            else
            {
                activeProjectile.direction = t1 - Vector3.Lerp(shoot, t1, accuracy + pubAccur);
            }

            activeProjectile.projectileSpeed = projectileSpeed;
            activeProjectile.damage = damage;
            activeProjectile.m_isEnemy = isEnemy;
            activeProjectile.gameObject.transform.forward = activeProjectile.direction;

            //Flash the gun
            MuzzleFlash();

            bulletsFired++;
            // A burst ends after (int)fireRate shots; with fireRate 4, the shots use pool entries
            // 0 to 3.
            if (bulletsFired >= (int)fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
        }
        else
        {
            CancelInvoke("ShootGun");
            isFiring = false;
            bulletsFired = 0;
        }
    }
}
