/*
 * Lets a finger turn the wheel and makes it coast after release. A finger down records the offset
 * between the touch angle and the wheel's rotation, so dragging turns the wheel without snapping
 * it to the finger. Velocity is sampled every fixed step while the finger is down. On release, one
 * coroutine spins the wheel by that velocity while another reduces its magnitude by the friction
 * value each fixed step. Each coroutine captures an ID counter and stops when the counter changes,
 * which is how new touches and stopAllCoroutines cancel them.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Wheel : MonoBehaviour
{

    public float friction;

    MeshCollider meshCollider;
    float spinVelocity;
    float rotOffset;
    float distFromCamera;

    int flickSpinID;
    int calculateRotDeltaID;
    int decelerateID;

    public Wheel ()
    {
        // The friction value is subtracted once per fixed step. With the default of 4, a release
        // at 200 degrees per second stops after 50 fixed steps.
        friction = 4f;
    }

    public void Start ()
    {
        meshCollider = (MeshCollider)(GetComponent (typeof(MeshCollider)));
    }

    public void OnFingerDown (ArgumentTouch argumentTouch)
    {
        // Bumping every counter stops any spin, sampling or deceleration left over from the
        // previous touch.
        flickSpinID++;
        calculateRotDeltaID++;
        decelerateID++;

        distFromCamera = (transform.position - Camera.main.transform.position).magnitude;
        Vector3 touchWorld = Camera.main.ScreenToWorldPoint (new Vector3 (argumentTouch.touch.position.x, argumentTouch.touch.position.y, distFromCamera));
        Vector3 relativeTouchWorld = touchWorld - transform.position;
        float angle = Mathf.Atan2 (relativeTouchWorld.y, relativeTouchWorld.x) * Mathf.Rad2Deg;
        // Storing the offset keeps the grabbed point under the finger, so the wheel does not jump
        // to the touch angle.
        rotOffset = Mathf.DeltaAngle (transform.localEulerAngles.z, angle);

        spinVelocity = 0;
        StartCoroutine (calculateRotDelta ());
    }

    public void OnFingerDrag (ArgumentTouch argumentTouch)
    {
        Vector3 touchWorld = Camera.main.ScreenToWorldPoint (new Vector3 (argumentTouch.touch.position.x, argumentTouch.touch.position.y, distFromCamera));
        Vector3 relativeTouchWorld = touchWorld - transform.position;
        float angle = Mathf.Atan2 (relativeTouchWorld.y, relativeTouchWorld.x) * Mathf.Rad2Deg - rotOffset;
        transform.localEulerAngles = transform.localEulerAngles.WithZSetTo (angle);
    }

    public void OnFingerUp (ArgumentTouch argumentTouch)
    {
        StartCoroutine (flickSpin ());
    }

    public IEnumerator flickSpin ()
    {
        flickSpinID++;
        int internalID = flickSpinID;
        // Bumping this counter stops the sampler, which freezes spinVelocity at its last measured
        // value for decelerate to read.
        calculateRotDeltaID++;

        StartCoroutine (decelerate ());

        while (spinVelocity != 0 && internalID == flickSpinID) {
            // Velocity is measured as the previous angle minus the current one, so it is
            // subtracted here to keep the same direction. Going from 10° to 8° in a fixed step of
            // 0.02 s gives +100 deg/s, and the spin keeps lowering z.
            transform.localEulerAngles = transform.localEulerAngles.WithZSetTo (transform.localEulerAngles.z - spinVelocity * Time.deltaTime);
            yield return null;
        }
    }

    public IEnumerator calculateRotDelta ()
    {
        calculateRotDeltaID++;
        int internalID = calculateRotDeltaID;
        float prevAngle = transform.localEulerAngles.z;

        while (calculateRotDeltaID == internalID) {
            // DeltaAngle wraps across 0/360, so a step from 359° to 1° counts as 2°, not 358°.
            spinVelocity = Mathf.DeltaAngle (transform.localEulerAngles.z, prevAngle) * (1f / Time.fixedDeltaTime);
            prevAngle = transform.localEulerAngles.z;
            yield return new WaitForFixedUpdate ();
        }
    }

    public IEnumerator decelerate ()
    {
        decelerateID++;
        int internalID = decelerateID;

        float absSpinVelocity = Mathf.Abs (spinVelocity);

        // The sign is kept while the magnitude shrinks. Once the magnitude reaches zero or below,
        // or the wheel is cancelled, the velocity is zeroed, which ends the flickSpin loop.
        while (decelerateID == internalID && absSpinVelocity > 0) {
            spinVelocity = Mathf.Sign (spinVelocity) * absSpinVelocity;
            yield return new WaitForFixedUpdate ();
            absSpinVelocity -= friction;
        }

        spinVelocity = 0;
    }

    public void stopAllCoroutines ()
    {
        decelerateID++;
        calculateRotDeltaID++;
        flickSpinID++;
    }
}
