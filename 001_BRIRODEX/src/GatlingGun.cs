using UnityEngine;

/// <summary>
/// Fires a pool of projectiles built once in Start, one per shot in a burst; bursts are driven by
/// InvokeRepeating on ShootGun.
/// </summary>
public class GatlingGun : Weapon
{
    public AudioSource gunShotAudio;
    protected Vector3 lastPosition;
    public GameObject weaponProjectile;
    protected int bulletsFired;

    public float projectileSpeed = 5.0f;
    private float bulletsPerSecond = 0.35f;

    protected void Start()
    {
        base.Start();

        //For X amount of max bullets build that many projectiles
        for (int i = (int)fireRate; i > 0; i--)
        {
            // Pooled shots are parked at y = 1000 and disabled until ShootGun moves them to the
            // muzzle.
            GameObject spawnedProjectile = Object.Instantiate(weaponProjectile, new Vector3(0f, 1000f, 0f), Quaternion.identity) as GameObject;
            Rigidbody rigid = spawnedProjectile.AddComponent(typeof(Rigidbody)) as Rigidbody;
            rigid.useGravity = false;
            SphereCollider sphere = spawnedProjectile.AddComponent(typeof(SphereCollider)) as SphereCollider;
            sphere.isTrigger = true;
            sphere.radius = 0.5f;
            Projectiles proj = spawnedProjectile.AddComponent(typeof(Projectiles)) as Projectiles;
            spawnedProjectile.SetActive(false);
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
            projectileSpeed = 25;
            damage = _damage;
            range = 14.0f;
            bulletsPerSecond = 0.35f;
        }
    }
    //Set the player base weapon stats
    public override void SetForPlayer()
    {
        accuracy = 0.65f;
        damage = 10.0f;
        fireRate = 4.0f;
        projectileSpeed = 25.0f;
        range = 14.0f;

       // These values replace the defaults set just above, so only weaponInfo decides the player
       // stats; accuracy is stored as a percentage, e.g. 65 becomes 0.65.
       accuracy = weaponInfo.accuracy / 100;
       damage = weaponInfo.damage;
       // fireRate 40 in weaponInfo gives 4 shots per burst; a value under 5 rounds to 0, and the
       // division on the next line then gives infinity.
       fireRate = Mathf.Round(weaponInfo.fireRate / 10);
       range = weaponInfo.range;

       // Despite the name this is the seconds between shots, e.g. fireRate 4 gives 0.5 s.
       bulletsPerSecond = 2 /fireRate;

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
        // A new burst starts only when not already firing, so repeated Fire calls do not stack
        // InvokeRepeating.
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

                lastPosition = target.transform.position;
                InvokeRepeating("ShootGun", 0.01f, bulletsPerSecond);
                isFiring = true;
            }
        }
        if (isFiring == true)
        {
            // The count resets on every Fire call while firing, so a burst keeps going as long as
            // Fire keeps being called.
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


            //Turn on and fire the new projectile
            Projectiles activeProjectile = m_Projectiles[bulletsFired].GetComponent<Projectiles>();
            activeProjectile.gameObject.name = "LaserProj" + bulletsFired;
            activeProjectile.gameObject.SetActive(true);
            activeProjectile.life = Time.time;
            activeProjectile.isActive = true;

            //Retrieve and reset the LaserAnimation.
            Animation animator = activeProjectile.transform.Find("MODifyer").Find("Animator").GetComponent<Animation>();
            animator.Stop();
            animator.Play();


            activeProjectile.isActive = true;

            //Move the bullet to the shooting mechanism's muzzle
            activeProjectile.gameObject.transform.position = muzzleJoint.transform.position;
            
            //Update the range we haev to travel before this projectile regresses
            activeProjectile.projectileLife = range / projectileSpeed;
            
         
            //Set up where the target is last so that the projectile will head in the correct direction, set it 2 more for a head-on hit
            float x = target.transform.position.x - lastPosition.x;
            float y = target.transform.position.y - lastPosition.y;
            float z = target.transform.position.z - lastPosition.z;
            Vector3 lastTarget = targetPosition + new Vector3(x, y, z) * 2;
            // Remember where the target was on this shot so the next shot can lead its motion.
            lastPosition = target.transform.position;

            //audio
            gunShotAudio.Play();

            //combined code from using EnemyBullets with Projectiles
            Vector3 t1 = Vector3.Normalize(lastTarget - transform.position);
            Vector3 shoot = Vector3.Cross(t1, new Vector3(0, 1, 0)).normalized; //wieghts off to the right
            // The int overload of Random.Range excludes the maximum, so r is always 0 and only the
            // first branch runs.
            int r = Random.Range(0, 1);

            // Spread blends the aim with a sideways vector; accuracy 0.65 gives a lerp factor
            // between 0.65 and 1.0, and 1.0 means straight at the target.
            float remAccur = 1.0f - accuracy;


            float pubAccur = Random.Range(0f, remAccur);


            if (r == 0)
            {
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
            // A burst ends after (int)fireRate shots, which matches the pool size only if fireRate
            // is unchanged since Start.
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
