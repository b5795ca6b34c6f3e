/*
 * Steers one Man as a computer-controlled character. Each unpaused frame, CheckTarget picks the
 * nearest collider on the targets layer within detectionRange. With no target the character
 * wanders or stands; with one it flees, chases or faces it, then chooses by distance between
 * attacking, dashing or keeping its shield up. The target is held until it leaves detection range
 * or a timer five seconds later clears it for a new search.
 */
using UnityEngine;

public class PremanAI : MonoBehaviour
{
    public bool willFlee;
    public bool willDash;
    public bool useShield;
    public LayerMask targets;


    int openShieldCounter;
    bool paused = false;
    float wanderCounter;
    GameObject target;
    public Man man;

    public bool canWander = true;
    public float wanderRange = 10;
    public float wanderRandomness = 10;
    public bool willChase = true;
    public float detectionRange = 10, attackRange = 1, fleeRange = 5, dashRange = 3;
    string command = "move";
    // Start is called before the first frame update
    void Start()
    {
        // Frames until the first wander decision, which is 10 * 10 = 100 with the default values.
        wanderCounter = wanderRandomness * wanderRange;
    }

    // Update is called once per frame
    void Update()
    {
        if(!paused)
        {
            CheckTarget();

            if (target == null)
            {
                if (canWander == true)
                {
                    Wander();
                }
                else
                {
                    man.Stand();
                    if (useShield == true)
                    {
                        man.FinishedShield();
                    }
                }
            }
            else
            {
                float distance = Vector3.Distance(transform.position, target.transform.position);

                // While within fleeRange the character turns away and walks; farther out it acts
                // like one that doesn't flee.
                if (willFlee)
                {
                    if (distance <= fleeRange)
                    {
                        man.TurnBodyAway(target.transform);
                        man.Walk(0, 1);
                    }
                    else
                    {
                        man.TurnBodyTowards(target.transform);
                        if (willChase == true)
                        {
                            man.Walk(0, 1);
                        }
                        else
                        {
                            man.Stand();
                        }
                    }
                }
                else
                {
                    man.TurnBodyTowards(target.transform);
                    if (willChase == true)
                    {
                        man.Walk(0, 1);
                    }
                    else
                    {
                        man.Stand();
                    }
                }

                // The shield is raised every frame a target exists, and the counter below is what
                // lets it drop so the character can attack.
                if (useShield == true)
                {
                    man.Shield();
                }

                //check for attack range

                if (distance < attackRange)
                {
                    // Attack is refused while shielding, so after 10 frames inside attackRange the
                    // shield is lowered right after being raised each frame. Clamping at 10 keeps
                    // it lowered until the target leaves the range.
                    if (useShield == true)
                    {
                        openShieldCounter++;
                        if (openShieldCounter >= 10)
                        {
                            man.FinishedShield();
                            openShieldCounter = 10;
                        }
                    }

                    man.Attack();
                }
                else if (distance < dashRange)
                {
                    if (willDash == true)
                    {
                        man.Dash();
                    }

                    // Between attackRange and dashRange, which default to 1 and 3, the character
                    // dashes and the shield counter starts over.
                    openShieldCounter = 0;
                }
                else
                {
                    if (useShield == true)
                    {
                        openShieldCounter = 0;
                    }
                }
            }
        }
        
    }

    void MoveToTarget()
    {

    }

    void Wander()
    {
        if(command == "move")
        {
            man.Walk(0, 1);
        }
        else
        {
            man.Stand();
        }

        wanderCounter--;

        if (wanderCounter <= 0)
        {
            // Later decisions come every 10 * wanderRange frames, whatever wanderRandomness is.
            wanderCounter = 10 * wanderRange;

            // The integer Random.Range excludes its upper bound, so this is a 50/50 choice between
            // idle and move.
            int rand = Random.Range(0, 2);
            if (rand == 0)
            {
                command = "idle";
            }
            else
            {
                command = "move";

            }

            // Each decision also turns by a random amount of up to wanderRandomness times Man's
            // rotationSpeed degrees, which is 50 with the defaults.
            man.TurnBody(Random.Range(0, wanderRandomness));
        }
    }

    void CheckTarget()
    {
        // The search sphere is centred on this object; its own colliders are left out, so a
        // character on the targets layer does not find itself.
        Collider[] targetHits = System.Array.FindAll(Physics.OverlapSphere(transform.position, detectionRange, targets), hit => hit.GetComponentInParent<PremanAI>() != this);

        if(targetHits.Length > 0)
        {
            // A new target is chosen only when none is held, and because the test is >=, a later
            // hit at an equal distance wins the tie.
            if(target == null)
            {
                float tempdis = Vector3.Distance(targetHits[0].transform.position, transform.position);
                target = targetHits[0].gameObject;

                for (int i = 1; i < targetHits.Length; i++)
                {
                    if (tempdis >= Vector3.Distance(targetHits[i].transform.position, transform.position))
                    {
                        tempdis = Vector3.Distance(targetHits[i].transform.position, transform.position);
                        target = targetHits[i].gameObject;
                    }
                }
                // The 5 s ResetTarget forces a fresh nearest-target search even while the current
                // target stays in range.
                Invoke("ResetTarget", 5);
            }
            
        }
        else
        {
            target = null;
        }
    }

    void PauseGame()
    {
        paused = true;
    }

    void PlayGame()
    {
        paused = false;
    }

    void ResetTarget()
    {
        target = null;
    }
}
