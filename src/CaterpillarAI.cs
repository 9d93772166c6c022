/*
 * Drives a single character on a floor: tapping the floor makes it walk over a NavMesh and sit,
 * and it tracks things with its head, blinks, jumps when touched, eats nearby food and carries
 * balloons. Scripted exits (dropping into a hole, knocking, crossing a bridge, floating away on
 * balloons) all end by fading out and loading the next unlocked level. Most behaviour runs as
 * coroutines. Each kind of coroutine owns an integer counter that a new run bumps, so older loops
 * see a mismatch and stop without StopCoroutine. The static currentActivity string, shared by
 * every instance, decides what may start, and walkToDestinationReached tells waiting coroutines
 * that a walk has ended.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime; 
using UnityScript.Lang;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[Serializable]
public class CaterpillarAI : MonoBehaviour
{
    public float walkSpeed = 2.0f;
    public float runSpeed = 4.0f;
    public float minRunDistance = 8.0f;
    public float endWalkZone = 3.0f;
    public string CurrentActivity;
    public string nextActivityName = string.Empty;
    /// <summary>
    /// Shared by all instances. Values set in this class are "DND", "ExitingLevel", "Sitting",
    /// "NavigatingOnFloor" and "Nothing"; "DND" blocks taps, jumps and new looks, "ExitingLevel"
    /// blocks taps and jumps, and only "NavigatingOnFloor" or "DND" keep a walk loop alive.
    /// </summary>
    public static string currentActivity = string.Empty;
    public static bool isOnScreen = true;
    public Transform[] snapTransforms;
    public string[] snapAnimationNames;
    public GameObject sleepParticlesPrefab;
    public AudioClip[] munchingSounds;
    public AudioClip sitSound;
    public Transform objectOfInterest;
    GameObject cursor;
    Animation cursorAnimation;
    NavMeshAgent navMeshAgent;
    Transform headTransform;
    bool navigatingToBed;
    bool isInBed;
    public Renderer closedEyeMeshRenderer;
    public Renderer catRenderer;
    GameObject leafBoat;
    public GameObject balloonPrefab;
    public Transform balloonAnchor;
    List<GameObject>  listOfBalloons;
    /// <summary>
    /// Run counters. A coroutine increments its counter and keeps a local copy, and it goes on only
    /// while the two match, so starting a newer run of the same kind cancels the older one at its
    /// next check.
    /// </summary>
    int tappedOnFloorID;
    int sitID;
    int walkToPointID;
    /// <summary>
    /// Set to false when a walk starts and to true only when the current walk arrives. Coroutines
    /// here poll it after calling walkToPoint.
    /// </summary>
    public bool walkToDestinationReached;
    int walkID;
    int gotoHoleID;
    int gotoAndKnockID;
    int lookID;
    /// <summary>
    /// SmoothDamp state for the head, shared by every smoothLookAt call, so overlapping look
    /// coroutines also share one velocity.
    /// </summary>
    Vector3  smoothLookVelocity = Vector3.zero;
    int lookAtObjectOfInterestID;
    int walkOverBridgeID;
    int eatID;
    
    public virtual void  Awake ()
    {
        navMeshAgent = ((NavMeshAgent)GetComponent(typeof(NavMeshAgent)));
    }
    
    public virtual void  Start ()
    {
        // The cursor may be missing, and cursorAnimation then stays null.
        cursor = GameObject.Find("Cursor");
        if (cursor != null)
            cursorAnimation = ((Animation)cursor.GetComponent(typeof(Animation)));

        // When no child named "HeadHead" exists, lookAt and smoothLookAt return without doing
        // anything.
        headTransform = ObjectFinding.FindTransformInChildren(gameObject, "HeadHead");
        // The blink loop runs for as long as the component lives.
        StartCoroutine (occasionalBlink());
    }
    
    public virtual void  tappedOnFloor ( Vector3  tapWorldPosition  )
    {
        StartCoroutine (tappedOnFloor(tapWorldPosition, true));
    }
    
    /// <summary>
    /// The tap counter is bumped before the early exits, so even an ignored tap cancels a tap run
    /// that is still waiting and makes goToHole give up.
    /// </summary>
    public virtual IEnumerator  tappedOnFloor ( Vector3  tapWorldPosition ,   bool  displayCursor  )
    {
        tappedOnFloorID++;
        if (currentActivity == "DND")
            yield break;
        if (currentActivity == "ExitingLevel")
            yield break;
        if (displayCursor)
        {
            Vector3  cursorPosition = tapWorldPosition;
            cursorPosition.y = 0;
            // The cursor animation is restarted only when the cursor moves, so a repeated tap on
            // the same spot does not restart it.
            if (cursorPosition != cursor.transform.position)
            {
                cursor.transform.position = cursorPosition;
                cursorAnimation["CursorAnim"].time = 0;
                cursorAnimation.Play();
            }
        }
        // With the agent disabled by an exit sequence, the cursor still shows but the character
        // does not move.
        if (!navMeshAgent.enabled)
            yield break;
        walkToPoint(tapWorldPosition);
        int  internalID = tappedOnFloorID;
        // Waits until the walk arrives or a newer tap replaces this run; a walk cancelled by
        // something else leaves the flag false, so this loop keeps waiting.
        while (!walkToDestinationReached && internalID == tappedOnFloorID)
        {
            yield return null;
        }
        if (internalID != tappedOnFloorID)
            yield break;
        // On arrival the character sits facing the main camera.
        if (walkToDestinationReached)
            sit();
    }
    
    public virtual void  sit ()
    {
        StartCoroutine (sit(Camera.main.transform.position));
    }
    
    /// <summary>
    /// Plays the sit pose and turns the body, over 0.2 s, toward lookAtPos less the 30 degree
    /// margin, then starts idle looking around.
    /// </summary>
    public virtual IEnumerator  sit ( Vector3  lookAtPos  )
    {
        sitID++;
        int  internalID = sitID;
        animation.CrossFade("Sit", 0.2f);
        currentActivity = "Sitting";
        // LookAt is applied only to read the target yaw; the next lines put the old yaw back and
        // zero the pitch and roll.
        float  startValue = this.transform.localEulerAngles.y;
        transform.LookAt(lookAtPos);
        var targetValue = this.transform.localEulerAngles.y;
        transform.localEulerAngles = new Vector3(0 , startValue, 0);
        float  changeInValue = Mathf.DeltaAngle(startValue, targetValue);
        // The turn stops 30 degrees short of facing the target, or does not turn when it is nearer.
        // For example, from 0 with the target at 90 the change becomes 60, and from 0 to -90 it
        // becomes -60.
        changeInValue -= Mathf.Sign(changeInValue) * Mathf.Min(30f, Mathf.Abs(changeInValue));
        // Time starts at one frame's delta, so the first frame already turns a little.
        var time = Time.deltaTime; 
        var duration = 0.2f;
        // A newer sit ends this turn early, but lookAround is still started afterwards.
        while (time < duration && internalID == sitID)
        {
            var angles = transform.localEulerAngles;
            // Linear turn; with a change of 60 from 0, at time 0.1 of 0.2 the yaw is 30.
            angles.y = changeInValue * time / duration + startValue;
            transform.localEulerAngles = angles;
            time += Time.deltaTime;
            yield return null;
        }
        StartCoroutine (lookAround());
    }
    
    public virtual void  walkToPoint ( Vector3  target  )
    {
        StartCoroutine (walkToPoint(target, "Walk"));
    }
    
    public virtual void  runToPoint ( Vector3  target  )
    {
        StartCoroutine (walkToPoint(target, "Run"));
    }
    
    /// <summary>
    /// Walks or runs to target with the NavMeshAgent while the head tracks the target, and marks
    /// arrival for whoever is waiting. Only the "Walk" clip's speed is set, even when "Run" is
    /// played.
    /// </summary>
    public virtual IEnumerator  walkToPoint ( Vector3  target ,   string  walkOrRun  )
    {
        walkID++;
        int  internalID = walkID;
        currentActivity = "NavigatingOnFloor";
        navMeshAgent.SetDestination(target);
        print("Path Status: " + navMeshAgent.path.status + ", Corners: " + (navMeshAgent.path.corners.Length));
        animation["Walk"].speed = 2;
        animation.CrossFade(walkOrRun);
        // The flag is cleared before the first yield, so a waiting coroutine never sees an arrival
        // left over from the previous walk.
        walkToDestinationReached = false;
        yield return null;
        // Ends on arrival within stoppingDistance, when a newer walk bumps walkID, or when the
        // activity turns into something else, such as "Sitting".
        while (!(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance) && walkID == internalID && (currentActivity == "NavigatingOnFloor" || currentActivity == "DND"))
        {
            smoothLookAt(target);
            yield return null;
        }
        // Only the current walk, with the activity unchanged, reports arrival and stops the agent;
        // a cancelled walk leaves the flag false.
        if (walkID == internalID)
            if (currentActivity == "NavigatingOnFloor" || currentActivity == "DND")
            {
                walkToDestinationReached = true;
                navMeshAgent.Stop();
            }
    }
    
    /// <summary>
    /// Exit through a hole. It waits out "DND", walks to holePos and releases the balloons. Then it
    /// turns the body to face the hole, swings forward over the edge while pitching down 90
    /// degrees, sinks 3 units and loads the next level. Camera input is turned off at the start by
    /// message.
    /// </summary>
    public virtual IEnumerator  goToHole ( Vector3  holePos ,   float  holeRadius  )
    {
        // Bumping the tap counter cancels a waiting tap run, and a later tap or hole call makes
        // this run stop.
        tappedOnFloorID++;
        var activityFromWhenWeStarted = tappedOnFloorID;
        Camera.main.SendMessage("enableInput", false);
        while (currentActivity == "DND")
            yield return null;
        if (tappedOnFloorID != activityFromWhenWeStarted)
            yield break;
        walkToPoint(holePos);
        while (!walkToDestinationReached)
            yield return null;
        print("Hole dest reached");
        
        if (tappedOnFloorID != activityFromWhenWeStarted)
        {
            navMeshAgent.Stop();
            yield break;
        }
        releaseBalloons();
        
        // From here the agent is off and the activity is "ExitingLevel", so taps and jumps are
        // ignored until the level changes.
        navMeshAgent.enabled = false;
        currentActivity = "ExitingLevel";
        activityFromWhenWeStarted = tappedOnFloorID;
        var time = Time.deltaTime;
        Quaternion  startRotation = transform.rotation;
        transform.LookAt(holePos);
        Quaternion  targetRotation = transform.rotation;
        // Turn speed is 180 degrees per second: a 90 degree turn takes 0.5 s, and no turn gives 0,
        // which skips the loop.
        var duration = Quaternion.Angle(startRotation, targetRotation) / 180f;
        // The head looks at a point 2.5 units below the hole.
        StartCoroutine (lookAtObjectOfInterest(holePos - Vector3.up * 2.5f));
        while (time < duration)
        {
            transform.rotation = Quaternion.Lerp(startRotation, targetRotation, time / duration);
            animation.CrossFade("Walk", 0.2f);
            time += Time.deltaTime;
            yield return null;
        }
        transform.rotation = targetRotation;
        
        
        time =  Time.deltaTime;
        // The pivot lies holeRadius below the character, so at t = 0 the Slerp gives startVector
        // and the position does not jump. The end offset points toward the hole with length
        // distance minus holeRadius; with radius 1 and distance 3 it swings from 1 up to 2 across.
        Vector3  startVector = Vector3.up * holeRadius;
        Vector3  targetVector = ((transform.position - holePos).magnitude - holeRadius) * (holePos - transform.position).normalized;
        Vector3  pivotPos = this.transform.position - startVector;
        // Shadows are switched off by message before the drop.
        gameObject.SendMessage("switchShadows", false);
        while (time < 1.0f)
        {
            transform.position = Vector3.Slerp(startVector, targetVector, time) + pivotPos;
            animation.CrossFade("Walk", 0.2f);
            var angles = transform.eulerAngles;
            // Pitch goes from 0 to 90 degrees over the second the swing takes.
            angles.x = 90f * time;
            transform.eulerAngles = angles; 
            
    
            time += Time.deltaTime;
            yield return null;
        }
        
        
        time = Time.deltaTime;
        // The swing loop stops just before t reaches 1, so the sink starts from the exact end of
        // the arc.
        Vector3  startPos = Vector3.Slerp(startVector, targetVector, 1) + pivotPos;
        
        while (time < 1.0f)
        {
            
            // Sinks 3 units over one second.
            transform.position = Vector3.down * 3 * time + startPos;
            
    
            time += Time.deltaTime;
            yield return null;
        }
        loadNextLevel();
    }
    
    /// <summary>
    /// Walks to a point 3 units back from targetPos against knockDirection, then to targetPos, so
    /// the approach runs along that direction; for target (5,0,0) and direction (1,0,0) the first
    /// stop is (2,0,0). It then knocks, steps away, sits and loads the next level. Both inputs are
    /// flattened to the floor first.
    /// </summary>
    public virtual IEnumerator  gotoAndKnock ( Vector3  targetPos ,   Vector3  knockDirection  )
    {
        knockDirection.y = 0;
        targetPos.y = 0;
        gotoAndKnockID++;
        int  internalID = gotoAndKnockID;
        Camera.main.SendMessage("enableInput", false);
        while (currentActivity == "DND")
            yield return null;
        if (gotoAndKnockID != internalID)
            yield break;
        Vector3  firstDestination = targetPos - knockDirection.normalized * 3;
        walkToPoint(firstDestination);
        while (!walkToDestinationReached)
            yield return null;
        walkToPoint(targetPos);
        while (!walkToDestinationReached)
            yield return null;
        
        
        
        print("Hole dest reached");
        // LookAt followed by zero pitch keeps only the yaw.
        transform.LookAt(targetPos);
        Vector3  angles = transform.eulerAngles;
        angles.x = 0;
        transform.eulerAngles = angles;
        // The clip is held at its first frame, faded in for 0.3 s, then played, and only then is
        // the GameController told to knock.
        animation["HitTheBall"].speed = 0;
        animation["HitTheBall"].time = 0;
        yield return new WaitForSeconds(0.2f);
        animation.CrossFade("HitTheBall", 0.3f);
        yield return new WaitForSeconds(0.3f);
        animation["HitTheBall"].speed = 1;
        GameObject.FindGameObjectWithTag("GameController").SendMessage("knockNow");
        yield return new WaitForSeconds(0.3f);
        // Steps 4 units toward -z and 1 toward +x, then sits facing a point 5 units to the right
        // of the target.
        walkToPoint(targetPos + Vector3.back * 4 + Vector3.right * 1);
        while (!walkToDestinationReached)
            yield return null;
        StartCoroutine (sit(targetPos + Vector3.right * 5));
        yield return new WaitForSeconds(1);
        StartCoroutine (lookAtObjectOfInterest(Camera.main.transform));
        yield return new WaitForSeconds(1);
        loadNextLevel();
    }
    
    /// <summary>
    /// Idle gazing. It looks at the camera for 2.5 to 4.5 s, then at random points near the camera
    /// (x ±10, y -10 to +5, same z) for 0.5 to 4.5 s each, until a newer lookAround starts or an
    /// objectOfInterest is set.
    /// </summary>
    public virtual IEnumerator  lookAround ()
    {
        if (objectOfInterest != null)
            yield break;
        if (currentActivity == "DND")
            yield break;
        lookID++;
        int  internalID = lookID;
        var time = 0f;
        var duration = 1f;
        duration = UnityEngine.Random.Range(2.5f, 4.5f);
        while (time < duration && lookID == internalID)
        {
            smoothLookAt(Camera.main.transform.position);
            time += Time.deltaTime;
            yield return null;
        }
        // objectOfInterest is checked only between glances, so the current glance runs to its end.
        while (lookID == internalID && objectOfInterest == null)
        {
            duration = UnityEngine.Random.Range(0.5f, 4.5f);
            time = 0;
            Vector3  newPosition = new Vector3();
            newPosition.x = Camera.main.transform.position.x + UnityEngine.Random.Range(-10f, 10f);
            newPosition.y = Camera.main.transform.position.y + UnityEngine.Random.Range(-10f, 5f);
            newPosition.z = Camera.main.transform.position.z;
            while (time < duration && lookID == internalID)
            {
                smoothLookAt(newPosition);
                time += Time.deltaTime;
                yield return null;
            }
            yield return null;
        }
    }
    
    public virtual void  lookAt ( Transform targetTransform  )
    {
        lookAt(targetTransform.position);
    }
    
    public virtual void  smoothLookAt ( Transform targetTransform  )
    {
        smoothLookAt(targetTransform.position);
    }
    
    /// <summary>
    /// Snaps the head toward targetPos. LookAt is applied only to read the wanted local angles,
    /// which are then restored. Both angle sets are converted with
    /// Geometry.EulerAnglesToHumanAngles, and the converted pitch is clamped to -35..30, the yaw to
    /// -50..50 and the roll to 0.
    /// </summary>
    public virtual void  lookAt ( Vector3  targetPos  )
    {
        if (headTransform == null)
            return;
        var initialLocalEulerAngles = headTransform.localEulerAngles;
        var newLocalEulerAngles = new Vector3();
        headTransform.LookAt(targetPos);
        newLocalEulerAngles = headTransform.localEulerAngles;
        
        
        headTransform.localEulerAngles = initialLocalEulerAngles;
        
        initialLocalEulerAngles = Geometry.EulerAnglesToHumanAngles(initialLocalEulerAngles);
        newLocalEulerAngles = Geometry.EulerAnglesToHumanAngles(newLocalEulerAngles);
        newLocalEulerAngles.x = Mathf.Clamp(newLocalEulerAngles.x, -35, 30);
        newLocalEulerAngles.y = Mathf.Clamp(newLocalEulerAngles.y, -50, 50);
        newLocalEulerAngles.z = 0;
        headTransform.localEulerAngles = newLocalEulerAngles;

        
    }
    
    /// <summary>
    /// Same computation as lookAt, but each call moves the head only part of the way, by SmoothDamp
    /// with 0.15 s smoothing time, so it has to be called every frame from a loop.
    /// </summary>
    public virtual void  smoothLookAt ( Vector3  targetPos  )
    {
        if (headTransform == null)
            return;
        var initialLocalEulerAngles = headTransform.localEulerAngles;
        var newLocalEulerAngles = new Vector3();
        headTransform.LookAt(targetPos);
        newLocalEulerAngles = headTransform.localEulerAngles;
        
        
        headTransform.localEulerAngles = initialLocalEulerAngles;
        
        initialLocalEulerAngles = Geometry.EulerAnglesToHumanAngles(initialLocalEulerAngles);
        newLocalEulerAngles = Geometry.EulerAnglesToHumanAngles(newLocalEulerAngles);
        newLocalEulerAngles.x = Mathf.Clamp(newLocalEulerAngles.x, -35, 30);
        newLocalEulerAngles.y = Mathf.Clamp(newLocalEulerAngles.y, -50, 50);
        newLocalEulerAngles.z = 0;
        // While walking, the head is kept level and turns only sideways.
        if (currentActivity == "NavigatingOnFloor")
            newLocalEulerAngles.x = 0;
        headTransform.localEulerAngles = Vector3.SmoothDamp(initialLocalEulerAngles, newLocalEulerAngles, ref smoothLookVelocity, 0.15f);
    }
    
    /// <summary>
    /// Setting objectOfInterest also stops lookAround loops and blocks new ones. Tracking lasts
    /// until the field is cleared or a newer lookAtObjectOfInterest call starts.
    /// </summary>
    public virtual IEnumerator  lookAtObjectOfInterest ( Transform targetTransform  )
    {
        if (currentActivity == "DND")
            yield break;
        lookAtObjectOfInterestID++;
        int  internalID = lookAtObjectOfInterestID;
        objectOfInterest = targetTransform;
        while (objectOfInterest != null && lookAtObjectOfInterestID == internalID)
        {
            smoothLookAt(objectOfInterest);
            yield return null;
        }
    }
    
    /// <summary>
    /// Does not set objectOfInterest, so it ends only when another lookAtObjectOfInterest call
    /// bumps the counter.
    /// </summary>
    public virtual IEnumerator  lookAtObjectOfInterest ( Vector3  target  )
    {
        if (currentActivity == "DND")
            yield break;
        lookAtObjectOfInterestID++;
        int  internalID = lookAtObjectOfInterestID;
        while (lookAtObjectOfInterestID == internalID)
        {
            smoothLookAt(target);
            yield return null;
        }
    }
    
    /// <summary>
    /// The tracking loop for the old object ends at its next check, since its condition needs a
    /// non-null field.
    /// </summary>
    public virtual void  makeObjOfInterestNull ()
    {
        objectOfInterest = null;
        StartCoroutine (lookAround());
    }
    
    /// <summary>
    /// Bumping walkID ends any walk loop without reporting arrival. The character then stays in
    /// "DND" for the length of the JumpToSit clip. sit() sets "Sitting" before its first yield, and
    /// the next line overwrites it with "Nothing".
    /// </summary>
    public virtual IEnumerator  jump ()
    {
        if (currentActivity == "DND")
            yield break;
        if (currentActivity == "ExitingLevel")
            yield break;
        walkID++;
        navMeshAgent.Stop();
        currentActivity = "DND";
        animation.CrossFade("JumpToSit");
        StartCoroutine (lookAtObjectOfInterest(Camera.main.transform));
        yield return new WaitForSeconds(animation["JumpToSit"].length);
        sit();
        currentActivity = "Nothing";
    }
    
    /// <summary>
    /// Shows the closed-eye mesh for 0.05 s every 4 to 8 s, unless the activity is "Sleeping" or
    /// "LayingInBed". The counter starts at 10, so the first blink becomes 11, which forces a
    /// double blink 0.1 s later and resets the counter to 0. After more than three blinks each one
    /// has a one in three chance of a double, and one is forced once the count passes 10.
    /// </summary>
    public virtual IEnumerator  occasionalBlink ()
    {
        var waitTime = 4.5f;
        var doubleBlinkCounter = 10;
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            if (currentActivity != "Sleeping" && currentActivity != "LayingInBed")
                closedEyeMeshRenderer.enabled = true;
            yield return new WaitForSeconds(0.05f);
            if (currentActivity != "Sleeping" && currentActivity != "LayingInBed")
                closedEyeMeshRenderer.enabled = false;
            doubleBlinkCounter++;
            waitTime = UnityEngine.Random.Range(4.0f, 8.0f);
            if (doubleBlinkCounter > 3)
                if (UnityEngine.Random.Range(0, 3) == 0 || doubleBlinkCounter > 10)
                {
                    doubleBlinkCounter = 0;
                    waitTime = 0.1f;
                }
        }
    }
    
    public virtual void  OnFingerDown ()
    {
        // Touching the character makes it jump.
        StartCoroutine (jump());
    }
    
    /// <summary>
    /// Creates n balloons at the anchor's origin, each growing to scale. When n is zero or less
    /// nothing is added and the list may stay null.
    /// </summary>
    public virtual void  addBalloons ( int  n ,   float  scale  )
    {
        for (var a = 0; a < n; a++)
        {
            GameObject  newBalloonGO = Object.Instantiate(balloonPrefab);
            newBalloonGO.transform.parent = balloonAnchor;
            newBalloonGO.transform.localPosition = Vector3.zero;
            Balloon  newBalloonScript = ((Balloon)newBalloonGO.GetComponent(typeof(Balloon)));
            newBalloonScript.targetSize = scale;
            if (listOfBalloons == null)
                listOfBalloons = new List<GameObject>();
            listOfBalloons.Add(newBalloonGO);
        }
    }
    
    public virtual void  walkIn ()
    {
        StartCoroutine (walkIn(0.3f));
    }
    
    /// <summary>
    /// Places the character off screen and walks it in along the world line z = 0. The left screen
    /// edge (bottom-left and top-left rays) and the right edge are projected onto the floor, and
    /// each is crossed with that line; the crossings are named pointX and pointY. It starts 9 units
    /// left of pointX and stops howMuch of the visible width in: with pointX at x -6, pointY at x 6
    /// and howMuch 0.3, it goes from -15 to -2.4.
    /// </summary>
    public virtual IEnumerator  walkIn ( float  howMuch  )
    {
        
        Vector3  pointA = getCrossingPointOfRayAndFloor(Camera.main.ScreenPointToRay(Vector3.zero));
        Vector3  pointB = getCrossingPointOfRayAndFloor(Camera.main.ScreenPointToRay(new Vector3(0, Screen.height, 0)));
        // Floor (x, z) is packed into (x, y) for the 2D crossing test.
        pointA = new Vector3(pointA.x, pointA.z, 0);
        pointB = new Vector3(pointB.x, pointB.z, 0);
        Vector3  pointX = IntersectTest.GetCrossingPoint(pointA, pointB - pointA, Vector3.zero, Vector3.right);
        pointA = getCrossingPointOfRayAndFloor(Camera.main.ScreenPointToRay(new Vector3(Screen.width, 0, 0)));
        pointB = getCrossingPointOfRayAndFloor(Camera.main.ScreenPointToRay(new Vector3(Screen.width, Screen.height, 0)));
        pointA = new Vector3(pointA.x, pointA.z, 0);
        pointB = new Vector3(pointB.x, pointB.z, 0);
        Vector3  pointY = IntersectTest.GetCrossingPoint(pointA, pointB - pointA, Vector3.zero, Vector3.right);
        Vector3  startPoint = pointX - Vector3.right * 9;
        Vector3  targetPoint = pointX + Vector3.right * (pointY - pointX).magnitude * howMuch;
        this.transform.position = startPoint;
        walkToPoint(targetPoint);
        while (!walkToDestinationReached)
        {
            // "DND" is set again every frame of the entrance, so taps and jumps are ignored until
            // it sits.
            currentActivity = "DND";
            yield return null;
        }
        sit();
    }
    
    /// <summary>
    /// Tells every listed balloon to release; the list itself is kept. The element loop uses the
    /// UnityScript runtime helpers, which coerce each entry to GameObject.
    /// </summary>
    public virtual void  releaseBalloons ()
    {
        GameObject  balloon;
            
            IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listOfBalloons);
            while (enumerator.MoveNext())
            {
                object elem = enumerator.Current;
                if (!(elem is GameObject))
                    elem = RuntimeServices.Coerce(elem, typeof(GameObject));
                balloon = (GameObject)elem;
                balloon.SendMessage("releaseBalloon");
                UnityRuntimeServices.Update(enumerator, balloon);
            }
    }
    
    public virtual Vector3  getCrossingPointOfRayAndFloor ( Ray  ray  )
    {
        // Parameter along the ray where y reaches 0; origin (0,10,-10) and direction (0,-1,1) give
        // 10 and the point (0,0,0). A ray parallel to the floor has a zero divisor and gives
        // non-finite coordinates.
        float  coefficient = -ray.origin.y / ray.direction.y;
        return new Vector3(
                        ray.origin.x + coefficient*ray.direction.x,
                        ray.origin.y + coefficient*ray.direction.y,
                        ray.origin.z + coefficient*ray.direction.z
                        );
    }
    
    /// <summary>
    /// Floats away on the balloons. It stops walking, sits, then after one frame turns the agent
    /// off and holds "DND". After 2 s it rises with a speed tweened from 0 toward 3 over 3 s, then
    /// keeps that speed for good. It loads the next level once, when it passes 67% of the screen
    /// height.
    /// </summary>
    public virtual IEnumerator  flyUp ()
    {
        walkID++;
        sit();
        yield return null;
        navMeshAgent.enabled = false;
        currentActivity = "DND";
        yield return new WaitForSeconds(2);
        var time = 0f;
        float  velocity = 0;
        float  targetVelocity = 3f;
        float  duration = 3f;
        // An empty object placed where the anchor sits under its parent marks the anchor's moving
        // position. The real anchor is detached with zero rotation, and each frame it is moved to
        // that mark, so the balloons follow without tilting with the body.
        GameObject  balloonAnchorDuplicate = new GameObject();
        balloonAnchorDuplicate.transform.SetParent(balloonAnchor.parent);
        balloonAnchorDuplicate.transform.localPosition = Vector3.zero;
        balloonAnchor.SetParent(null);
        balloonAnchor.eulerAngles = Vector3.zero;
        foreach (GameObject balloon in listOfBalloons)
        {
            balloon.SendMessage("getAllChildrenBack");
        }
        // HangOnBalloon is faded in from the middle of the clip.
        animation["HangOnBalloon"].normalizedTime = 0.5f;
        animation.CrossFade("HangOnBalloon", 0.5f);
        makeObjOfInterestNull();
        while (time < duration)
        {
            velocity = Tween.Linear(time, 0, targetVelocity, duration);
            Vector3 position = transform.position;
            position.y = transform.position.y + velocity * Time.deltaTime;
            transform.position = position;
            balloonAnchor.position = balloonAnchorDuplicate.transform.position;
        
            time += Time.deltaTime;
            yield return null;
        }
        
        bool levelLoadInited = false;
        while (true)
        {
            Vector3 position = transform.position;
            position.y = transform.position.y + velocity * Time.deltaTime;
            transform.position = position;
            balloonAnchor.position = balloonAnchorDuplicate.transform.position;
            if (!levelLoadInited)
                if (Camera.main.WorldToScreenPoint(this.transform.position).y > Screen.height * 0.67f) {
                    loadNextLevel();
                    levelLoadInited = true;
                }
            yield return null;
        }
    }
    
    /// <summary>
    /// Crosses to the food without the agent. It waits out "DND", cancels walks and sit turns, then
    /// goes straight to the "WaypointPlattformLeft" waypoint and from there to one end of the food
    /// cloth. It eats, and 3 s later it loads the next level.
    /// </summary>
    public virtual IEnumerator  walkOverBridge ()
    {
        var time = 0f;
        walkOverBridgeID++;
        var currentID = walkOverBridgeID;
        Camera.main.SendMessage("enableInput", false);
        while (currentActivity == "DND")
            yield return null;
        if (walkOverBridgeID != currentID)
            yield break;
        walkID++;
        sitID++;
        GameObject  foodGO = GameObject.FindGameObjectWithTag("Food");
        StartCoroutine (lookAtObjectOfInterest(foodGO.transform));
        Vector3  foodDirVector = foodGO.transform.forward;
        Vector3  catToFoodDirVector = foodGO.transform.position - this.transform.position;
        float  foodToCatAngle = Vector3.Angle(catToFoodDirVector, foodDirVector);
        Vector3  firstWayPoint = GameObject.Find("WaypointPlattformLeft").transform.position;
        // An angle of 90 or more means the character is on the food's forward side, so it heads
        // for local z +2.15; otherwise it heads for -2.305.
        Vector3  lastWaypoint = (foodToCatAngle >= 90) ? foodGO.transform.TransformPoint(0, 0, 2.15f) : foodGO.transform.TransformPoint(0, 0, -2.305f);
        navMeshAgent.Stop();
        navMeshAgent.enabled = false;
        animation["Walk"].speed = 3.0f;
        animation.CrossFade("Walk", 0.2f);
        transform.LookAt(firstWayPoint);
        this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        Vector3  startPos = this.transform.position;
        Vector3  changeInPos = firstWayPoint - startPos;
        time = 0;
        // About 3 units per second; a 6 unit leg takes 1.98 s.
        var duration = changeInPos.magnitude * 0.33f;
        while (time < duration)
        {
            transform.position = Tween.Linear(time, startPos, changeInPos, duration);
            time += Time.deltaTime;
            yield return null;
        }
        // Snaps to the waypoint because the loop stops just short of the end.
        this.transform.position = firstWayPoint;
        transform.LookAt(lastWaypoint);
        this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        changeInPos = lastWaypoint - firstWayPoint;
        time = 0;
        duration = changeInPos.magnitude * 0.33f;
        while (time < duration)
        {
            transform.position = Tween.Linear(time, firstWayPoint, changeInPos, duration);
            time += Time.deltaTime;
            yield return null;
        }
        objectOfInterest = null;
        StartCoroutine (eat(foodGO));
        yield return new WaitForSeconds(3);
        loadNextLevel();
    }
    
    /// <summary>
    /// Eats along the food cloth. It goes to the cloth end nearer the character and turns toward
    /// the far end. It then slides along the cloth for 3 s while it munches, makes a hole, wiggles
    /// the food and at last fades the food out. A null food does nothing. A newer eat run ends this
    /// one at its next check.
    /// </summary>
    public virtual IEnumerator  eat ( GameObject nearestFood  )
    {
        var time = 0f;
        var eatID = ++this.eatID;
        if (nearestFood !=null)
        {
            // Cloth ends lie at local z -2.305 and -2.305 + 4.455 = 2.15; an angle under 90 means
            // the character is on the -z side, so eating starts there.
            const float clothMinusCenter = 2.305f;
            const float clothLength = 4.455f;
            Vector3 clothStartPos = new Vector3();
            Vector3 clothEndPos = new Vector3();
            Vector3 foodDirVector = nearestFood.transform.forward;
            Vector3 catToFoodDirVector = nearestFood.transform.position - this.transform.position;
            float foodToCatAngle = Vector3.Angle(catToFoodDirVector, foodDirVector);
            if (foodToCatAngle < 90)
            {
                clothStartPos = nearestFood.transform.TransformPoint(0, 0, -clothMinusCenter);
                clothEndPos = nearestFood.transform.TransformPoint(0, 0, -clothMinusCenter + clothLength);
            }
            else
            {
                clothStartPos = nearestFood.transform.TransformPoint(0, 0, -clothMinusCenter + clothLength);
                clothEndPos = nearestFood.transform.TransformPoint(0, 0, -clothMinusCenter);
            } 
        
            var clothChange = clothEndPos - clothStartPos;
        
            Vector3 camToCloth = nearestFood.transform.position - Camera.main.transform.position;
            camToCloth.y = 0;
            float camToClothAngle = Vector3.Angle(camToCloth, clothChange);
            // True when the eating direction points away from the camera; the hole then appears
            // after 0.3 s instead of 1.5 s.
            bool pullFromBelow = camToClothAngle < 90;
            // With the agent off, as after walkOverBridge, the walk to the cloth is skipped.
            if (navMeshAgent.enabled)
            {
                // Tight stopping distance so the walk ends right at the cloth start; 1.1 is set
                // back afterwards.
                navMeshAgent.stoppingDistance = 0.1f;
                walkToPoint(clothStartPos);
                while (!walkToDestinationReached && this.eatID == eatID)
                    yield return null;
            } 
            if (this.eatID != eatID)
                yield break;
        
            navMeshAgent.stoppingDistance = 1.1f; 
            float initialRotY = this.transform.eulerAngles.y;
            transform.LookAt(clothEndPos);
            float characterEulerYAngleForEating = this.transform.eulerAngles.y;
        
            var deltaRotY = Mathf.DeltaAngle(initialRotY, characterEulerYAngleForEating);
        
            time = Time.deltaTime;
            // Turn time is 0.005 s per degree; 90 degrees takes 0.45 s.
            float duration = Mathf.Abs(deltaRotY) * 0.005f;
            // With the default speeds the walk clip plays at 3.
            this.animation["Walk"].speed = (this.runSpeed + this.walkSpeed) * 0.5f;
            eatID = this.eatID;
        
            while (time < duration && this.eatID == eatID)
            {
                var angles = transform.eulerAngles;
                angles.y = Tween.Linear(time, initialRotY, deltaRotY, duration);
                transform.eulerAngles = angles;
                time += Time.deltaTime;
                yield return null;
            }
            if (this.eatID != eatID)
                yield break; 
            
            Vector3 eatingAngles = transform.eulerAngles;
            eatingAngles.y = characterEulerYAngleForEating;
            transform.eulerAngles = eatingAngles; 
            animation.CrossFade("Eat");
            gameObject.SendMessage("swallowPeriodically");
            gameObject.SendMessage("squeeze", nearestFood.transform.position);
            gameObject.SendMessage("curlEarsBack");
            time = Time.deltaTime;
            duration = 3.0f;
            
            Vector3 startToEndVector = clothEndPos - clothStartPos;
            eatID = this.eatID;
            // The obstacle is looked for on the food, then on its "NavMeshObstacle" child, and
            // turned off so the path along the cloth is not blocked.
            NavMeshObstacle clothObstacle = (NavMeshObstacle)nearestFood.GetComponent(typeof(NavMeshObstacle));
            if (clothObstacle == null)
                clothObstacle = (NavMeshObstacle)nearestFood.transform.Find("NavMeshObstacle").gameObject.GetComponent(typeof(NavMeshObstacle));
            clothObstacle.enabled = false;
            nearestFood.SendMessage("startWiggle");
            GetComponent<AudioSource>().PlayOneShot(munchingSounds[UnityEngine.Random.Range(0, munchingSounds.Length)]);
            // The head is reset to neutral for the eating pose.
            headTransform.localEulerAngles = Vector3.zero;
            var waitTime = pullFromBelow ? 0.3f : 1.5f;
            bool createdHoleOnObj = false;
            bool willStopEatingParticlesNow = false;
            bool earsResetTriggered = false;
            // Timeline of the 3 s slide: the hole appears after waitTime, the ears reset after 1.9
            // s, and the wiggle, swallowing and squeeze stop after 2.5 s.
            while (time < duration && this.eatID == eatID)
            {
                this.transform.position = Tween.Linear(time, clothStartPos, startToEndVector, duration);
                if (!createdHoleOnObj && !(time <= waitTime))
                {
                    nearestFood.SendMessage("createHole");
                    createdHoleOnObj = true;
                }
                if (!earsResetTriggered && !(time <= 1.9f))
                {
                    gameObject.SendMessage("resetEars");
                    earsResetTriggered = true;
                }
                if (!willStopEatingParticlesNow && !(time <= duration - 0.5f))
                {
                    nearestFood.SendMessage("stopWiggle");
                    gameObject.SendMessage("stopSwallowingPeriodically");
                    gameObject.SendMessage("stopSqueeze");
                    willStopEatingParticlesNow = true;
                }
                time += Time.deltaTime;
                yield return null;
            }
            
            gameObject.SendMessage("resetEars");
            // The food is untagged and faded, and the character sits, only when the same eating run
            // is still current. The food then cannot be found again by its Food tag.
            if (this.eatID == eatID)
            {
                nearestFood.tag = "Untagged";
                
                nearestFood.SendMessage("fadeOut");
                currentActivity = "Nothing";
            }
            nearestFood.SendMessage("stopWiggle");
            gameObject.SendMessage("stopSwallowingPeriodically");
            if (this.eatID == eatID)
                sit();
            // The agent is turned back on whether or not this run is still current.
            this.navMeshAgent.enabled = true;
            
        }
    }
    
    public virtual void  checkForNextActivity ()
    {
        // A landed fruit sends this. Unless busy or leaving, the nearest Food is eaten, and a
        // newer call takes over from an eat still running.
        if (currentActivity == "DND")
            return;
        if (currentActivity == "ExitingLevel")
            return;
        GameObject  nearestFood = null;
        float  nearestDistance = Mathf.Infinity;
        // Picks the Food nearest by squared distance; with none found, null is passed and eat does
        // nothing.
        foreach (GameObject food in GameObject.FindGameObjectsWithTag("Food"))
            if ((food.transform.position - transform.position).sqrMagnitude < nearestDistance)
            {
                nearestDistance = (food.transform.position - transform.position).sqrMagnitude;
                nearestFood = food;
            }
        StartCoroutine (eat(nearestFood));
    }
    
    public virtual void  loadNextLevel ()
    {
        StartCoroutine (fadeOutAndLoadNextLevel());
    }
    
    /// <summary>
    /// Fades the UI camera to white for 1.5 s with a sound carried between scenes. It then loads
    /// the first unlocked build index after the current one, or else wraps from index 1 up to and
    /// including the current one. Index 0 is never picked on wrap. With 5 levels, level 3 loaded
    /// and only 1 to 3 unlocked, index 4 fails and 1 is loaded; when no level is unlocked, nothing
    /// loads.
    /// </summary>
    public virtual IEnumerator  fadeOutAndLoadNextLevel ()
    {
        GameObject.FindGameObjectWithTag("UICamera").SendMessage("fadeOutWhite", 1.5f);
        AudioManager.Instance.PlayOneShotRandomCarriedBetweenScenes(AudioManager.Instance.whiteFadeAudioClips, 1f);
        yield return new WaitForSeconds(1.5f);
        var i = 0;
        i = Application.loadedLevel + 1; 
        for (; i < Application.levelCount; i++)
            if (IAPManager.Instance.levelUnlockStatuses[i])
                {
                    Application.LoadLevel(i);
                    yield break;
                }
        for (i = 1; i < Application.loadedLevel + 1 ; i++)
            if (IAPManager.Instance.levelUnlockStatuses[i])
            {
                Application.LoadLevel(i);
                yield break;
            }
        
        
    }
    
    
}
