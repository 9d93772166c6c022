/*
 * Each thrown-in shape spawns a balloon under balloonAnchor, starts a wiggle and bumps a counter.
 * After one second, if enough shapes have landed and no newer throw has come in, every balloon is
 * told to take its children back. The shadow is then destroyed, the child NavMeshObstacle is
 * disabled, and the bucket rises until it is well above the screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Bucket : MonoBehaviour
{
public GameObject balloonPrefab;

public Transform balloonAnchor;

public List<GameObject> listOfBalloons;

public float balloonScale = 1.5f;

public GameObject staticShadow;

/// <summary>
/// Counts every throw and is never reset, so throws after lift-off still push it higher.
/// </summary>
private int shapeCounter;

public int noOfFittingShapes = 3;

public Texture2D balloonTexture;

private int shapeThrownInID;

public virtual void Start()
{
}

public virtual IEnumerator shapeThrownIn()
{
shapeThrownInID = shapeThrownInID + 1;
// Snapshot of this throw's number: after the one-second wait, only the coroutine of the most
// recent throw passes the check below.
int internalID = shapeThrownInID;
GameObject newBalloon = (GameObject)Instantiate(balloonPrefab);
newBalloon.transform.parent = balloonAnchor;
newBalloon.transform.localPosition = Vector3.zero;
Balloon newBalloonScript = (Balloon)newBalloon.GetComponent(typeof(Balloon));
newBalloonScript.targetSize = balloonScale;
newBalloonScript.forceTexture = balloonTexture;
if (listOfBalloons == null) listOfBalloons = new List<GameObject>();
listOfBalloons.Add(newBalloon);
    StartCoroutine(wiggleBucket());
shapeCounter = shapeCounter + 1;
yield return new WaitForSeconds(1);
// Example: with noOfFittingShapes 3, if a fourth shape lands within a second of the third, the
// third's coroutine skips lift-off and the fourth's performs it.
if (shapeCounter >= noOfFittingShapes && shapeThrownInID == internalID)
{
foreach (GameObject balloon in listOfBalloons)
{
balloon.SendMessage("getAllChildrenBack");
}

float t = 0;
float velocity = 0;
float targetVelocity = 6;
float duration = 3;
Destroy(staticShadow);
NavMeshObstacle navMeshObstacle = (NavMeshObstacle)gameObject.GetComponentInChildren(typeof(NavMeshObstacle));
// Disabling the obstacle stops it from still blocking navigation at the old spot.
if (navMeshObstacle != null) navMeshObstacle.enabled = false;
while (t < duration)
{
velocity = Tween.Linear(t, 0, targetVelocity, duration);
transform.position = new Vector3(transform.position.x, transform.position.y + velocity * Time.deltaTime, transform.position.z);
t += Time.deltaTime;
yield return null;
}

// Keeps the last eased velocity and climbs until the projected height exceeds twice the screen
// height.
while (Camera.main.WorldToScreenPoint(transform.position).y < Screen.height * 2)
{
transform.position = new Vector3(transform.position.x, transform.position.y + velocity * Time.deltaTime, transform.position.z);
yield return null;
}

}
}

public virtual IEnumerator wiggleBucket()
{
float wiggleAmount = 1.25f;
float time;
float duration;
float startAngle;
float changeInAngle;
if (AudioManager.Instance != null) AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.shapeNotesPaths, 1);
// The first phase starts at one frame's time, not zero.
time = Time.deltaTime;
startAngle = 0;
changeInAngle = wiggleAmount;
// Each of the three phases lasts 1.25 × 0.04 = 0.05 seconds.
duration = wiggleAmount * 0.04f;
while (time < duration)
{
transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Tween.QuadOut(time, startAngle, changeInAngle, duration));
time += Time.deltaTime;
yield return null;
}

time = 0;
startAngle = wiggleAmount;
// Swings from +1.25 by −1.875, ending at −0.625 degrees; the third phase then returns it to 0.
changeInAngle = -wiggleAmount - wiggleAmount * 0.5f;
duration = wiggleAmount * 0.04f;
while (time < duration)
{
transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Tween.QuadInOut(time, startAngle, changeInAngle, duration));
time += Time.deltaTime;
yield return null;
}

time = 0;
startAngle = -wiggleAmount * 0.5f;
changeInAngle = wiggleAmount * 0.5f;
duration = wiggleAmount * 0.04f;
while (time < duration)
{
transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Tween.QuadIn(time, startAngle, changeInAngle, duration));
time += Time.deltaTime;
yield return null;
}

// Snaps to exactly zero, since frame steps can overshoot the last tween value.
transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
}
}
