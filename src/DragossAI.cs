/*
 * Per-frame driver for a Dragoss. It takes the first collider on the target layers within
 * detection range that is not this object, aims head and body at it, and fires on a cooldown
 * counted in frames. It also moves forward while climbing or diving toward the target. Without a
 * target it lands if it is on the ground, and otherwise keeps flying. While paused, Update does
 * nothing.
 */
using UnityEngine;

public class DragossAI : MonoBehaviour
{
    public Dragoss dragoss;
    public float detectionRange = 30f;
    public float attackRange = 3f;
    public LayerMask targets;
    public bool canTakeOff = true;
    GameObject target;
    bool paused;
    /// <summary>
    /// The cooldown counts frames, not seconds: Update takes off one each frame, so 100 is about
    /// 1.7 seconds at 60 fps.
    /// </summary>
    float shootCooldown = 100;
    float shootCountdown;
    bool flyingMode = false;

    void Start()
    {
        Fly();
        shootCountdown = shootCooldown;
    }

    void Fly()
    {
        dragoss.StartFly();
        flyingMode = true;
    }

    void Land()
    {
        dragoss.Land();
        flyingMode = false;
    }

    void Shoot(float distance)
    {
        dragoss.ShootDragossBall(distance);
        shootCountdown = shootCooldown;
    }

    void Update()
    {
        if (!paused)
        {
            DetectTarget();
            if (target != null)
            {
                dragoss.RotateHead(target.transform);
                dragoss.TurnBodyTowards(target.transform);

                if (shootCountdown > 0)
                {
                    shootCountdown--;
                }
                else
                {
                    Shoot(Vector3.Distance(target.transform.position, transform.position));
                }

                if (flyingMode)
                {
                    // The creature dives when the target is more than 5 units below it, and climbs
                    // otherwise. Either way it moves forward at three times the body speed.
                    if (target.transform.position.y < transform.position.y-5)
                    {
                        dragoss.Fly(0, -1, 3);
                    }
                    else
                    {
                        dragoss.Fly(0, 1, 3);
                    }
                }
                else
                {
                    // Landing only happens when there is no target, so a grounded creature with a
                    // target walks forward instead.
                    dragoss.Walk(0, 1);
                }
                
            }
            else
            {
                if (dragoss.isOnGround)
                {
                    Land();
                    dragoss.Stand();
                }
                else
                {
                    Fly();
                }
            }
        }
    }

    void DetectTarget()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, detectionRange, targets);
        // With colliders found but all belonging to this object, there is no target.
        if (hitColliders.Length > 0)
        {
            target = null;
            // The scan stops at the first collider that belongs to another object, so the target
            // is whichever of them the overlap query lists first.
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].gameObject != gameObject)
                {
                    target = hitColliders[i].gameObject;
                    break;
                }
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
}
