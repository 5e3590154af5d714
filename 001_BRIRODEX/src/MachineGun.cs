/*
 * Each Fire call spawns one new projectile, with no burst or spread. The projectile starts at the
 * muzzle, is aimed at a point two units above the target, and takes this weapon's speed and
 * damage.
 */
using UnityEngine;

public class MachineGun : Weapon 
{
    public AudioSource gunShotAudio;
    private Vector3 lastPosition;

    public GameObject muzzleFlash_GO;
    public GameObject weaponProjectile;

    public float projectileSpeed = 5.0f;
   
    
    protected void Start()
    {
        base.Start();
        
    }
    protected void Update()
    {
        base.Update();

    }



    public override void Fire()
    {
        Vector3 targetPosition = target.transform.position;
        targetPosition.y = targetPosition.y + 2;
        lastPosition = targetPosition;

            // Each shot instantiates a new object and adds a Projectiles component to it; nothing
            // is pooled.
            GameObject spawnedProjectile = Object.Instantiate(weaponProjectile, muzzleJoint.transform.position, Quaternion.identity) as GameObject;
            Projectiles projectile = spawnedProjectile.AddComponent(typeof(Projectiles)) as Projectiles;

        //Determine the Position the target had before and now calculate where they might position themselves on shooting
            float x = targetPosition.x - lastPosition.x;
            float y = targetPosition.y - lastPosition.y;
            float z = targetPosition.z - lastPosition.z;
            Vector3 nextTarget = targetPosition + new Vector3(x, y, z) * 2;
        
            //Set the spawned prokectile to it's modifier for other args
            gunShotAudio.Play();
            // The direction is measured from this transform, not from the muzzle, and normalized
            // to unit length.
            projectile.direction = Vector3.Normalize(nextTarget - transform.position);
            projectile.projectileSpeed = projectileSpeed;
            projectile.damage = damage;
            projectile.isActive = true;

          
    }

    public void MuzzleFlash()
    {
        // Only switches the flash object on.
        muzzleFlash_GO.SetActive(true);
    }
}
