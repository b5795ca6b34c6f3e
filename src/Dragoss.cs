/*
 * Body controller for a creature. It offers walking, flying, turning, head and neck aiming, a
 * flight switch and a ranged shot, for another script to call each frame. It also works out
 * isOnGround again every frame by checking for ground-mask colliders near the groundCheck point.
 */
using UnityEngine;

public class Dragoss : MonoBehaviour
{
    public GameObject head;
    public GameObject neck;
    public Animator anim;
    public float headRotationSpeed = 1f;
    public float neckRotationSpeed = 0.5f;
    public float rotationSpeed = 1f;
    public float speed = 1.5f;
    public GameObject dragossBall;
    public Transform shootPoint;
    public Rigidbody rbody;
    public Transform groundCheck;
    public LayerMask groundMask;

    public bool isOnGround;
    bool isFlying;

    void Start()
    {
        
    }

    void Update()
    {
        // Any collider on groundMask within 2 units of groundCheck counts as ground.
        Collider[] hitColliders = Physics.OverlapSphere(groundCheck.position, 2, groundMask);
        if (hitColliders.Length > 0)
        {
            isOnGround = true;
        }
        else
        {
            isOnGround = false;
        }
    }

    /// <summary>
    /// Flight turns gravity off and sets the animator's flying flag; Land reverses both.
    /// </summary>
    public void StartFly()
    {
        anim.SetBool("flying", true);
        rbody.useGravity = false;
        isFlying = true;
    }

    public void Land()
    {
        anim.SetBool("flying", false);
        rbody.useGravity = true;
        isFlying = false;
    }

    public void ShootDragossBall(float distance)
    {
        anim.SetTrigger("shoot");
        
        GameObject clone = Instantiate(dragossBall, shootPoint.position, transform.rotation);
        // The push follows the line from head to shoot point, scaled by distance/4, plus an upward
        // part of distance/5. Lifetime also grows with range: distance 30 gives an upward push of
        // 6 and a lifetime of 2 seconds.
        clone.GetComponent<Rigidbody>().AddForce((shootPoint.position - head.transform.position) * distance/4 + Vector3.up * distance/5, ForceMode.Impulse);
        clone.GetComponent<DragossBall>().lifetime = distance / 30 + 1;
    }

    public void RotateHead(Transform target)
    {
        Vector3 dir = target.position - head.transform.position;
        float step = headRotationSpeed * Time.deltaTime;
        // RotateTowards limits the turn to headRotationSpeed radians per second, so the head turns
        // toward the target over several frames.
        Vector3 newRotation = Vector3.RotateTowards(head.transform.forward, dir, step, 0.0f);
        head.transform.rotation = Quaternion.LookRotation(newRotation);
    }

    public void RotateNeck(Transform target)
    {
        print(neck.transform);
        Vector3 dir = target.position - neck.transform.position;
        float step = neckRotationSpeed * Time.deltaTime;
        Vector3 newRotation = Vector3.RotateTowards(neck.transform.forward, dir, step, 0.0f);
        neck.transform.rotation = Quaternion.LookRotation(newRotation);
    }

    public void TurnBody(float rotation)
    {    
        transform.Rotate(0, rotation*rotationSpeed, 0);
    }

    public void TurnBodyTowards(Transform target)
    {
        Vector3 dir = target.position - transform.position;
        float step = rotationSpeed * Time.deltaTime;
        Vector3 newRotation = Vector3.RotateTowards(transform.forward, dir, step, 0.0f);
        // The vertical part is dropped so the body only turns about the y axis.
        transform.rotation = Quaternion.LookRotation(new Vector3(newRotation.x, 0, newRotation.z));
    }

    public void Walk(float xdir, float zdir)
    {
        anim.SetBool("walk", true);
        // Translate moves in local space, so zdir moves the body along the way it faces.
        transform.Translate(speed * xdir * Time.deltaTime, 0, speed * zdir * Time.deltaTime);
    }

    public void Fly(float xdir, float ydir, float zdir)
    {
        anim.SetBool("walk", true);
        // Velocity is set to zero each call, so leftover physics motion does not add to the
        // scripted movement.
        rbody.velocity = Vector3.zero;
        transform.Translate(speed * xdir * Time.deltaTime, speed * ydir * Time.deltaTime, speed * zdir * Time.deltaTime);
    }

    public void Stand()
    {
        anim.SetBool("walk", false);
    }
}
