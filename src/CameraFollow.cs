/*
 * Chase camera that checks twice a second for an object tagged Player. Once it has one, each late
 * frame it sits a set distance behind and above the target, eases only its yaw toward the target's
 * yaw, and looks at it.
 */
using UnityEngine;
 
public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 3.0f;
    public float rotationDamping = 3.0f;
 
    private void Start()
    {
        InvokeRepeating("FindTarget", 0.0f, 0.5f);
    }
 
    private void LateUpdate()
    {
        if (!target)
        {
            return;
        }
         
        float wantedRotationAngle = target.eulerAngles.y;
        float wantedHeight = target.position.y + height;
         
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
        // Height follows the target straight away with no easing; only the angle below is damped.
        currentHeight = wantedHeight;
 
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
 
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
 
        // Position is rebuilt from the target every frame, so the eased yaw is the only value
        // carried from frame to frame.
        transform.position = target.position;
        transform.position -= currentRotation * Vector3.forward * distance;
 
        Vector3 temp = transform.position;
        temp.y = currentHeight;
        transform.position = temp;
 
        transform.LookAt(target);
    }
 
    private void FindTarget()
    {
        // While no object is tagged Player, the next poll looks again.
        if (!target && GameObject.FindGameObjectWithTag("Player"))
        {
            target = GameObject.FindGameObjectWithTag("Player").transform;
        }
    }
}
