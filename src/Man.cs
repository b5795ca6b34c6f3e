/*
 * Drives one physics-based character: other scripts call Walk, Jump, Dash, Shield and Attack, and
 * this class turns them into Rigidbody forces, Animator parameters and calls on the optional
 * ManSoundManager and Equipment. Jump, dash and attack each set a busy flag, then use Invoke to
 * clear it after a delay and to hold a short cooldown flag, so repeated calls are ignored until
 * both have passed. realspeed is the shared walking speed: shielding halves it, and the value is
 * passed on to the animator and the footstep sounds. Update refreshes ground and climb contact,
 * and OnCollisionEnter turns a dash into knockback and breakage on whatever it hits.
 */
using UnityEngine;

public class Man : MonoBehaviour
{
    public float speed = 3;
    public float rotationSpeed = 5;
    public float dashPower = 3;

    public float dashForce = 25;
    public float jumpForce = 7;
    public Animator anim;
    public Rigidbody rbody;

    public Transform groundCheck;
    public LayerMask groundMask;

    public Transform climbCheck;
    public LayerMask climbMask;
    /// <summary>
    /// Current movement speed, which equals speed normally and half of it while shielding, e.g. 3
    /// becomes 1.5.
    /// </summary>
    float realspeed;

    bool isJumping;
    bool isAttacking;
    bool isOnGround = false;
    bool isDashing = false;
    bool isShielding = false;
    /// <summary>
    /// The just* flags are cooldowns set when an action ends and cleared by a later Invoke, and
    /// they block a new action until then.
    /// </summary>
    bool justJumped;
    bool justAttacked;
    bool justDashed;

    bool isClimbing;
    public ManSoundManager soundcaller;
    public Equipment equip;

    // Start is called before the first frame update
    void Start()
    {
        realspeed = speed;
        // The animator plays at 1x when realspeed is 3, so speed 6 animates at 2x.
        anim.speed = realspeed / 3;
        if (soundcaller != null)
        {
            soundcaller.speed = realspeed;
        }
    }

    private void FixedUpdate()
    {
        // Each physics step keeps 95% of the horizontal velocity, so 10 units/s drops to 9.5,
        // while vertical velocity is left to gravity.
        float currentDrag = 0.05f;
        Vector3 newVelocity = rbody.velocity;
        newVelocity.x *= 1.0f - currentDrag;
        newVelocity.z *= 1.0f - currentDrag;
        rbody.velocity = newVelocity;
    }

    // Update is called once per frame
    void Update()
    {
        anim.speed = realspeed / 3;
        //groundcheck
        Collider[] groundHits = Physics.OverlapSphere(groundCheck.position, 0.3f, groundMask);

        // A 0.3-radius sphere at groundCheck on groundMask decides grounding, and the land sound
        // plays only on the frame it changes from airborne to grounded.
        if(groundHits.Length > 0)
        {
            if (!isOnGround && soundcaller != null)
            {
                soundcaller.PlayLand();
            }
            isOnGround = true;           
        }
        else
        {
            isOnGround = false;
        }

        // Climb contact only drives the climb animator flag here.
        Collider[] climbHits = Physics.OverlapSphere(climbCheck.position, 0.3f, climbMask);

        if (climbHits.Length > 0)
        {
            isClimbing = true;
            anim.SetBool("climb", true);
        }
        else
        {
            isClimbing = false;
            anim.SetBool("climb", false);
        }


        //FinishedJump
        if (isJumping)
        {
            // Checked every frame so that a jump ends on the first frame that is grounded and not
            // rising.
            FinishedJump();
        }
    }

    public void Walk(float xdir, float zdir)
    {
        Vector3 currentSpeed = rbody.velocity;

        // The walk animation and footsteps follow the measured horizontal speed (|x|+|z| over 0.1)
        // rather than the input, and footsteps are skipped in the air and while dashing.
        if(Mathf.Abs(currentSpeed.x) + Mathf.Abs(rbody.velocity.z) > 0.1f)
        {
            anim.SetBool("walk", true);
            if(soundcaller != null && isOnGround && !isDashing)
            {
                soundcaller.PlayFootsteps();
            }
        }
        else
        {
            anim.SetBool("walk", false);
        }


        // Force is added only while the |x|+|z| speed is below realspeed, which caps walking
        // speed. With realspeed 3, mass 1 and zdir 1 the push is 75 along forward, and scaling by
        // mass keeps the acceleration the same for heavier bodies.
        if (Mathf.Abs(currentSpeed.x) + Mathf.Abs(rbody.velocity.z) < realspeed)
        {
            rbody.AddForce(transform.forward * realspeed * zdir * 25 * rbody.mass + transform.right * realspeed * xdir * 25 * rbody.mass);
        }


    }

    public void Stand()
    {
        anim.SetBool("walk", false);
    }
    public void Shield()
    {
        // Shielding cannot start during a dash or an attack; while it is on, GetResistance reports
        // the shield's resistance and Attack is refused.
        if(!isDashing && !isAttacking)
        {
            isShielding = true;
            anim.SetBool("shield", true);
            realspeed = speed / 2;

            
            if(soundcaller != null)
            {
                soundcaller.speed = realspeed;
            }
        }
        
    }
    /// <summary>
    /// Restores full speed; PlayerMovement calls this every frame Fire2 is released, so repeated
    /// calls must leave the same state.
    /// </summary>
    public void FinishedShield()
    {
        isShielding = false;
        anim.SetBool("shield", false);
        realspeed = speed;

        if (soundcaller != null)
        {
            soundcaller.speed = realspeed;
        }
    }

    public void Jump()
    {
        // A jump needs isJumping cleared by FinishedJump and the 0.1 s justJumped cooldown to have
        // run out.
        if(!isJumping && !justJumped)
        {
            isJumping = true;
            //these lines exist solely to reset velocity on jump, otherwise jumping twice will apply a lesser force, for some reason
            //needed for a bug fix
            rbody.velocity = new Vector3(0,0.1f,0);

            // An impulse scaled by mass gives the same take-off speed for any mass, so jumpForce 7
            // adds about 7 units/s upward.
            rbody.AddForce(transform.up * jumpForce * rbody.mass, ForceMode.Impulse);

            if(soundcaller != null)
            {
                soundcaller.PlayJump();
            }

            
        }
    }
    void FinishedJump()
    {   
        // Ground found while the body still rises is the ground it jumps from, not a landing.
        if(isOnGround && rbody.velocity.y <= 0)
        {
            isJumping = false;
            justJumped = true;
            // Invoke finds the method by its name, so renaming RecoverJump or any other Invoke
            // target here breaks the timer without a compile error.
            Invoke("RecoverJump", 0.1f);
        }
        
    }
    void RecoverJump()
    {
        justJumped = false;
    }
    public bool Dash()
    {
        if(!isDashing && !justDashed)
        {
            // Dashing ends any shield first, which restores full speed before the dash begins.
            FinishedShield();
            //these lines exist solely to reset velocity on dash, otherwise dashing twice will apply a lesser force, for some reason
            //needed for a bug fix
            rbody.velocity = new Vector3(0, 0.1f, 0);


            // With dashForce 25 and mass 1, a grounded dash adds 30 forward, and an airborne one
            // adds 25 forward plus 2 up.
            if(isOnGround)
            {
                rbody.AddForce(transform.forward * (dashForce + 5) * rbody.mass, ForceMode.Impulse);
            }
            else
            {
                rbody.AddForce(transform.forward * dashForce * rbody.mass + transform.up * 2 * rbody.mass, ForceMode.Impulse);
            }
            isDashing = true;
            anim.SetBool("dash", true);

            if (equip != null)
            {
                equip.ActivateShield();
            }

            // The dash state lasts 1 s, then FinishedDash adds a 0.5 s cooldown, so a dash can
            // begin at most every 1.5 s.
            Invoke("FinishedDash", 1f);

            if(soundcaller != null)
            {
                soundcaller.PlayDash();
            }

            // Returns true only when a dash actually started, which PlayerMovement uses to trigger
            // its motion blur.
            return true;
        }

        return false;
    }
    void FinishedDash()
    {
        isDashing = false;
        justDashed = true;
        anim.SetBool("dash", false);

        if (equip != null)
        {
            equip.DeactivateShield();
        }

        Invoke("RecoverDash", 0.5f);
    }
    void RecoverDash()
    {
        justDashed = false;
    }

    /// <summary>
    /// Resistance exists only while dashing or shielding and with equipment present. Hitters
    /// subtract it from their force and floor the result at 0, so force 3 against resistance 5
    /// gives no push.
    /// </summary>
    public float GetResistance()
    {
        if(isDashing || isShielding)
        {
            if(equip != null)
            {
                return equip.GetShieldResistance();
            }
            
        }

        return 0;
    }

    public void Attack()
    {
        // All four flags must be clear, so an attack can't overlap shielding, dashing, another
        // attack or its cooldown.
        if (!isAttacking && !isShielding && !isDashing && !justAttacked)
        {
            
            float weaponSpeed = 1;
            if (equip != null)
            {
                weaponSpeed = equip.GetWeaponSpeed();
            }

            anim.SetFloat("attackspeed", weaponSpeed);
            anim.SetTrigger("attack");

            // Attack duration shrinks with weapon speed and base speed: weaponSpeed 2 and speed 3
            // give (1/2)*(3/3)/2 = 0.25 s. It uses speed, not realspeed.
            Invoke("FinishedAttack", (1f / weaponSpeed) * (3 / speed) / 2);
            isAttacking = true;

            if (soundcaller != null)
            {
                soundcaller.PlayAttack();
            }
        }
    }

    /// <summary>
    /// Turns on the weapon's hit detection, and FinishedAttack turns it off again, so hits count
    /// only between the two.
    /// </summary>
    public void LateWeaponActivation()
    {
        if (equip != null)
        {
            equip.ActivateWeapon();
        }
    }

    void FinishedAttack()
    {

        if (equip != null)
        {
            equip.DeactivateWeapon();
        }
        isAttacking = false;

        justAttacked = true;
        
        // The cooldown comes from the equipped weapon, or is zero without equipment.
        Invoke("RecoverAttack", equip != null ? equip.GetWeaponCooldown() : 0f);
    }

    void RecoverAttack()
    {
        justAttacked = false;
    }

    public void TurnBody(float rotation)
    {
        // Skipped while Time.timeScale is 0, so mouse input can't rotate the body while the game
        // is paused.
        if(Time.timeScale > 0)
        {
            transform.Rotate(0, rotation * rotationSpeed, 0);
        }
        
    }

    public void TurnBodyTowards(Transform target)
    {
        Vector3 targetDir = target.position - transform.position;
        // RotateTowards turns at most rotationSpeed radians per second toward the target, and
        // dropping y keeps the body upright.
        float step = rotationSpeed * Time.deltaTime;

        Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);

        transform.rotation = Quaternion.LookRotation(new Vector3(newDir.x, 0, newDir.z));
    }
    public void TurnBodyAway(Transform target)
    {
        Vector3 targetDir = target.position - transform.position;
        // Mirroring x and z gives the direction away from the target, so the same turn step points
        // the back at it.
        targetDir = new Vector3(-targetDir.x, targetDir.y, -targetDir.z);
        float step = rotationSpeed * Time.deltaTime;

        Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);

        transform.rotation = Quaternion.LookRotation(new Vector3(newDir.x, 0, newDir.z));
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only a dash collision has an effect. Knockback needs a Rigidbody on the other object,
        // but breakage applies either way.
        if (isDashing)
        {
            if(collision.rigidbody != null)
            {
                float force = dashPower;

                if(collision.gameObject.GetComponent<Man>() != null)
                {
                    force -= collision.gameObject.GetComponent<Man>().GetResistance();

                    if(force < 0)
                    {
                        force = 0;
                    }
                }

                float x1, z1, x2, z2, distanceX, distanceZ, totalDistance, xdir, zdir, xforce, zforce;
                x1 = gameObject.transform.position.x;
                z1 = gameObject.transform.position.z;
                x2 = collision.gameObject.transform.position.x;
                z2 = collision.gameObject.transform.position.z;

                distanceX = Mathf.Abs(x1 - x2);
                distanceZ = Mathf.Abs(z1 - z2);
                totalDistance = distanceX + distanceZ;
                xdir = 1;
                zdir = 1;

                if(x1 > x2)
                {
                    xdir = -1;
                }
                if(z1 > z2)
                {
                    zdir = -1;
                }
                // The push is split by each axis's share of the Manhattan distance; offsets of 3
                // and 1 put 75% of force on x and 25% on z. Identical x and z give no sideways push.
                xforce = totalDistance > 0 ? (distanceX / totalDistance) * xdir * force : 0;
                zforce = totalDistance > 0 ? (distanceZ / totalDistance) * zdir * force : 0;
                


                // The lift is a fifth of the reduced force, so dashPower 3 against no resistance
                // adds 0.6 upward.
                collision.rigidbody.AddForce(xforce, force / 5, zforce, ForceMode.Impulse);

                if(collision.gameObject.GetComponent<HitSoundManager>() != null)
                {
                    collision.gameObject.GetComponent<HitSoundManager>().PlayHit();
                }
            }

            if(collision.gameObject.GetComponentInParent<Destroyable>() != null)
            {
                // Breakage uses the full dashPower, not the resistance-reduced force.
                collision.gameObject.GetComponentInParent<Destroyable>().Break(dashPower);
            }

            
        }
        
    }

}
