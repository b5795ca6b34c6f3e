/*
 * Reads keyboard and mouse input each frame and passes it to one Man, unless a PauseGame message
 * has set paused. It also drives camera image effects: motion blur ramps up and down after each
 * dash that starts, a blur turns on below a set height, and the screen overlay tracks damage from
 * the Destroyable.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public Man man;
    public UnityStandardAssets.ImageEffects.MotionBlur mblur;
    public UnityStandardAssets.ImageEffects.Blur blur;
    public UnityStandardAssets.ImageEffects.ScreenOverlay screeno;
    public Destroyable destroyable;

    bool paused = false;
    float prevMouseX = 0;
    // Start is called before the first frame update
    void Start()
    {
        DisableBlur();
        DisableMotionBlur();
    }

    // Update is called once per frame
    void Update()
    {
        if(!paused)
        {
            // Walk is called only while a WASD key is held, so releasing them runs Stand even if
            // axis smoothing hasn't yet returned to zero.
            if(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                man.Walk(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            }   
            else
            {
                man.Stand();
            }

            // The yaw is the Mouse X axis minus prevMouseX, scaled by Man's rotationSpeed.
            if (Input.GetAxis("Mouse X") != prevMouseX)
            {
                man.TurnBody(Input.GetAxis("Mouse X") - prevMouseX);
            }

            //jump
            if (Input.GetAxis("Jump") != 0)
            {
                man.Jump();
            }
            if (Input.GetAxis("Fire1") != 0)
            {
                man.Attack();
            }
            // Fire2 is checked every frame, so releasing it ends shielding and restores walking
            // speed.
            if(Input.GetAxis("Fire2") != 0)
            {
                man.Shield();
            }
            else
            {
                man.FinishedShield();
            }

            if(Input.GetAxis("Fire3") != 0)
            {
                if(man.Dash())
                {
                    EnableMotionBlur();
                }
                
            }
            // Below y -0.5 the blur is on, and above it the blur is off.
            if(man.transform.position.y <= -0.5f)
            {
                EnableBlur();
            }

            else
            {
                DisableBlur();
            }

            DamageEffect();


            if(Input.GetKey(KeyCode.Q))
            {
                // Holding Q or E calls the drop on every frame the key is held, with false as the
                // argument.
                man.equip.DropShield(false);
            }

            if(Input.GetKey(KeyCode.E))
            {
                man.equip.DropWeapon(false);
            }
        }
        
    }

    public void EnableBlur()
    {
        if(blur != null)
        {
            blur.enabled = true;
        }
        
    }
    public void DisableBlur()
    {
        if(blur != null)
        {
            blur.enabled = false;
        }
    }

    public void EnableMotionBlur()
    {
        if(mblur != null)
        {
            mblur.enabled = true;

            MotionBlurStart();
        }
    }

    public void DisableMotionBlur()
    {
        if (mblur != null)
        {
            mblur.enabled = false;
        }
    }

    void MotionBlurStart()
    {
        // Raises blurAmount by 0.05 every 0.01 s until it reaches 0.8, then hands over to
        // MotionBlurEnd.
        if (mblur.blurAmount < .8f)
        {
            mblur.blurAmount += 0.05f;

            Invoke("MotionBlurStart", 0.01f);

        }
        else
        {
            Invoke("MotionBlurEnd", .01f);
        }
    }

    void MotionBlurEnd()
    {
        // Lowers the amount by 0.02 every 0.01 s; once it is at or below 0.1 it is set to zero and
        // the effect is disabled, which ends the chain.
        if (mblur.blurAmount > .1f)
        {
            mblur.blurAmount -= 0.02f;

            Invoke("MotionBlurEnd", 0.01f);
        }
        else
        {
            mblur.blurAmount = 0;
            mblur.enabled = false;
        }
    }

    void DamageEffect()
    {
        if(screeno != null && destroyable != null)
        {
            // Overlay intensity is the share of endurance taken as damage, so damage 5 against
            // endurance 20 gives 0.25.
            screeno.intensity = destroyable.CheckDamage() / destroyable.endurance;
        }
    }

    /// <summary>
    /// Receives the PauseGame message that PAGameManager sends to every object.
    /// </summary>
    void PauseGame()
    {
        paused = true;
    }

    void PlayGame()
    {
        paused = false;
    }
}
