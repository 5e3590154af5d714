/*
 * A burst weapon that spawns a new projectile for each shot. Fire starts ShootGun repeating every
 * 2 / fireRate seconds. Each call aims ahead of the target's motion with a random sideways spread.
 * The burst ends once the shot count passes fireRate or the target is gone.
 */
using UnityEngine;

public class Pistol : Weapon 
{
   public AudioSource gunShotAudio;
   private Vector3 lastPosition;

    public GameObject muzzleFlash_GO;
    public GameObject weaponProjectile;
    private int bulletsFired;

    public float projectileSpeed = 5.0f;
   
    
    protected void Start()
    {
        base.Start();
        // Runs after base.Start, so this accuracy of 0.65 replaces any value set there.
        accuracy = 0.65f;
    }
    protected void Update()
    {
        base.Update();
    }



    public override void Fire()
    {
        if (target != null && isFiring == false)
        {
            float bulletsPerSecond = 2 /fireRate;
            InvokeRepeating("ShootGun", 0.01f, bulletsPerSecond);
            isFiring = true;
        }
        if (isFiring == true)
        {
            bulletsFired = 0;
        }
    }
    private void ShootGun()
    {
        if (target != null)
        {
            Vector3 targetPosition = target.transform.position;
            targetPosition.y = targetPosition.y + 2;
            // The first shot of a burst has no lead, because the previous position equals the
            // current one.
            if (bulletsFired == 0)
            {
                lastPosition = targetPosition;
            }

            GameObject spawnedProjectile = Object.Instantiate(weaponProjectile, muzzleJoint.transform.position, Quaternion.identity) as GameObject;
            Projectiles projectile = spawnedProjectile.AddComponent(typeof(Projectiles)) as Projectiles;

            //Determine the Position the target had before and now calculate where they might position themselves on shooting
            float x = targetPosition.x - lastPosition.x;
            float y = targetPosition.y - lastPosition.y;
            float z = targetPosition.z - lastPosition.z;
            // Leads the target by twice its movement since the last shot.
            Vector3 nextTarget = targetPosition + new Vector3(x, y, z) * 2;
            lastPosition = targetPosition;
        
            //combined code from using EnemyBullets with Projectiles
            gunShotAudio.Play();
            MuzzleFlash();
            Vector3 t1 = Vector3.Normalize(nextTarget - transform.position);
            Vector3 shoot = Vector3.Cross(t1, new Vector3(0, 1, 0)).normalized; //wieghts off to the right
            int r = Random.Range(0, 1);

            float remAccur = 1.0f - accuracy;


            // At the default accuracy the Lerp weight falls between 0.65 and 1, so shots can drift
            // sideways along the perpendicular.
            float pubAccur = Random.Range(0f, remAccur);


            if (r == 0)
            {
                projectile.direction = t1 + Vector3.Lerp(shoot, t1, accuracy + pubAccur);
            }
            else
            {
                projectile.direction = t1 - Vector3.Lerp(shoot, t1, accuracy + pubAccur);
            }
            projectile.projectileSpeed = projectileSpeed;
            projectile.damage = damage;
            projectile.isActive = true;
            bulletsFired++;
            // The test is strictly greater than: with fireRate 4 the count reaches 5 before the
            // burst stops, which gives five shots.
            if (bulletsFired > fireRate)
            {
                CancelInvoke("ShootGun");
                isFiring = false;
                bulletsFired = 0;
            }
        }
        else
        {
            // Having no target ends the burst and resets the count.
            CancelInvoke("ShootGun");
            isFiring = false;
            bulletsFired = 0;
        }
    }
}
