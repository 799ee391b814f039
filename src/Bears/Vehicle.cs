/*
 * Drives one player's bear. Each frame Update reads stick input from a Joy-Con or from per-player
 * Unity input axes. It then runs exactly one movement state (normal driving, struggling at the
 * edge, falling, dizzy, or knocked out of a struggle), refills stamina and raycasts downward for
 * danger zones. Awake must run first, since it caches the Rigidbody, start height, struggle point
 * and the species stat object. CheckStruggling and SetFalling are the public ways into the
 * struggle and fall states, while collisions set the dizzy and hitWhileStruggling flags and push a
 * player by an amount scaled by the species' bounciness.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    public Rigidbody rb;
    /// <summary>
    /// Per-frame driving force; the standard and Joy-Con handlers also scale the steering Lerp rate
    /// by it, and the speed power-up doubles it.
    /// </summary>
    public float forceAmt;
    /// <summary>
    /// Multiplies turnPercent into both the sideways force and the degrees of yaw applied per
    /// frame.
    /// </summary>
    public float turnRadius;
    /// <summary>
    /// Per-frame step of the keyboard A/D steering ramp: at 0.05, twenty frames go from straight to
    /// full lock.
    /// </summary>
    public float turnPercentChange = 0.05f;
    /// <summary>
    /// Base push given to a bounced player before the species modifier; the bounciness power-up
    /// multiplies it by 1.5.
    /// </summary>
    public float bounceScalar;
    /// <summary>
    /// A dash needs at least 50 and costs 50; refill adds 0.15 per frame while not delayed and
    /// while stamina is at most 100, so it can settle just above 100, e.g. 99.95 becomes 100.1.
    /// </summary>
    public float stamina = 100f;
    public BearList bearType;
    public Bears.Bear bear;
    private float turnPercent;
    private bool struggling;
    /// <summary>
    /// Scene position the bear turns to face while struggling.
    /// </summary>
    private Vector3 strugglePoint;
    /// <summary>
    /// Spawn height, used by CheckStruggling to tell whether the bear is still level with the
    /// arena, and restored when it escapes a struggle.
    /// </summary>
    private float startHeight;
    /// <summary>
    /// Climbs toward the 3000 escape threshold from gyro readings or by 300 per button press, so
    /// ten presses free a controller player.
    /// </summary>
    private float struggleTotal;
    public bool delayedRecharge = false;
    /// <summary>
    /// Decremented every frame regardless of delayedRecharge, so it goes negative while idle; a
    /// dash sets it to 2 or 5 seconds.
    /// </summary>
    public float delayedRechargeTimer;
    public bool fellOffLevel = false;
    public bool dizzy = false;
    /// <summary>
    /// The first dizzy spell lasts 3 seconds; later ones last 5 because Update resets it to 5.
    /// </summary>
    public float dizzyTimer = 3f;
    public bool hitWhileStruggling = false;

    [System.Serializable]
    public enum BearList
    {
        BlackBear,
        BrownBear,
        PolarBear,
        PandaBear,
        KodiakBear,
        GrizzlyBear,
        KoalaBear
    }

    private List<Joycon> joycons;
    public float[] stick;
    /// <summary>
    /// Indexes the Joy-Con list and is appended to input axis and button names, e.g. "Vertical0"
    /// for index 0.
    /// </summary>
    public int jc_ind = 0;
    private Joycon jc;
    public int controlType = 0; //0 for joycon, 1 controller w/ settings, 2 modern settings controller

    // Awake is called when the bear is created, so the spawner's HUD setup finds it ready
    private void Awake()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        startHeight = transform.position.y;
        // GameObject.Find returns null when no object has this name, so the scene must contain
        // StrugglePoint.
        strugglePoint = GameObject.Find("StrugglePoint").transform.position;

         joycons = JoyconManager.Instance.j;

        // The chosen stat object is read in OnCollisionEnter for the bounce force.
        switch(bearType)
        {
            case BearList.BlackBear:
                bear = new Bears.BlackBear();
                break;
            case BearList.BrownBear:
                bear = new Bears.BrownBear();
                break;
            case BearList.PolarBear:
                bear = new Bears.PolarBear();
                break;
            case BearList.PandaBear:
                bear = new Bears.PandaBear();
                break;
            case BearList.KodiakBear:
                bear = new Bears.KodiakBear();
                break;
            case BearList.GrizzlyBear:
                bear = new Bears.GrizzlyBear();
                break;
            case BearList.KoalaBear:
                bear = new Bears.KoalaBear();
                break;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (controlType == 0)
        {
            // Re-reads the Joy-Con each frame so a changed jc_ind takes effect immediately.
            jc = joycons[jc_ind];
            stick = jc.GetStick();
        }
        else
        {
            // Builds the two-element layout the movement code reads: vertical at index 0,
            // horizontal at index 1.
            stick = new float[] { Input.GetAxisRaw("Vertical" + jc_ind), Input.GetAxisRaw("Horizontal" + jc_ind) };
        }

        // The chain picks exactly one state per frame; struggling is tested before fellOffLevel,
        // so a bear flagged as both struggles.
        if (!struggling && !fellOffLevel && !dizzy && !hitWhileStruggling)
        {
            ApplyStandardMotion();
        }
        else if (struggling && struggleTotal < 3000)
        {
            Quaternion lookAtRotation = Quaternion.LookRotation(strugglePoint - transform.position);
            // With t at about 0.125 per frame at 60 frames per second, each frame closes roughly
            // an eighth of the remaining angle to the struggle point.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookAtRotation, Time.deltaTime * 7.5f);
            if (controlType == 0)
            {
                // Adds the absolute gyro components each frame, so harder shaking reaches 3000
                // sooner.
                struggleTotal += Mathf.Abs(jc.GetGyro().x) + Mathf.Abs(jc.GetGyro().y) + Mathf.Abs(jc.GetGyro().z);
            }
            else
            {
                if (PressedAnyButton())
                    struggleTotal += 300;
            }
        }
        else if (struggling && struggleTotal >= 3000) //get out of struggling state
        {
            // Escaping the struggle re-enables the physics that CheckStruggling switched off and
            // clears any fall that started meanwhile.
            struggleTotal = 0f;
            struggling = false;
            rb.isKinematic = false;
            fellOffLevel = false;
            if(controlType == 0)
            {
                jc.SetRumble(0f, 0f, 0f, 0);
            }
            // Pitch and roll are flattened before stepping forward so the 10-unit move stays
            // horizontal; then height is restored, velocities cleared, X and Z rotation re-locked,
            // and a 5000 forward push launches the bear back onto the level.
            transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
            transform.position = transform.position + transform.forward * 10;
            transform.position = new Vector3(transform.position.x, startHeight, transform.position.z);
            rb.angularVelocity = Vector3.zero;
            rb.velocity = Vector3.zero;
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            rb.AddForce(transform.forward * 5000);
        }
        else if (fellOffLevel)
        {
            // Extra downward pull on top of gravity while falling.
            rb.AddForce(Vector3.down * 75);
        }
        else if (dizzy)
        {
            dizzyTimer -= Time.deltaTime;
            if (dizzyTimer < 0f)
            {
                dizzy = false;
                dizzyTimer = 5f;
            }
        }
        else if (hitWhileStruggling)
        {
            // A 400 backward impulse, then SetFalling sets fellOffLevel, which the chain tests
            // earlier, so later frames take the falling branch.
            rb.AddRelativeForce(new Vector3(0, 0, -400), ForceMode.Impulse);
            SetFalling();
        }
   
        //stamina management
        if (!delayedRecharge && stamina <= 100f)
        {
            stamina += 0.15f;
        }
        else if(delayedRecharge && delayedRechargeTimer <= 0)
        {
            // Refill resumes the frame after this flag clears; e.g. a dash at stamina 60 leaves
            // 10, which holds for 2 seconds before climbing again.
            delayedRecharge = false;
        }
        delayedRechargeTimer -= Time.deltaTime;

        //check if vehicle should fall off
        RaycastHit hit;
        // The ray has unlimited length, so a DangerZone anywhere below triggers SetFalling, and it
        // repeats every frame while over one, adding a new random torque each time.
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            if(hit.collider.tag == "DangerZone")
            {
                SetFalling();
            }
        }
    }

    /// <summary>
    /// W and S push along local Z and yaw by turnPercent times turnRadius, with S yawing the
    /// opposite way; A and D ramp turnPercent within -1 to 1.
    /// </summary>
    private void ApplyKeyboardMotion()
    {
         if (Input.GetKey(KeyCode.W))
        {
            rb.AddRelativeForce(new Vector3(0, 0, forceAmt));
            rb.AddRelativeForce(new Vector3(turnPercent * turnRadius,0,0));
            gameObject.transform.Rotate(Vector3.up, turnPercent * turnRadius, Space.Self);
        }

        if (Input.GetKey(KeyCode.A))
        {
            turnPercent -= turnPercentChange;
            if(turnPercent < -1f)
            {
                turnPercent = -1f;
            }
        }

        if (Input.GetKey(KeyCode.S))
        {
            rb.AddRelativeForce(new Vector3(0, 0, -forceAmt));
            rb.AddRelativeForce(new Vector3(turnPercent * turnRadius, 0, 0));
            gameObject.transform.Rotate(Vector3.up, -turnPercent * turnRadius, Space.Self);
        }

        if (Input.GetKey(KeyCode.D))
        {
            turnPercent += turnPercentChange;
            if (turnPercent > 1f)
            {
                turnPercent = 1f;
            }
        }

        // With no steering input turnPercent halves each frame, e.g. 1, 0.5, 0.25, so the steering
        // recentres within a few frames.
        if((controlType == 0 && !Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D)) || ((controlType == 1 || controlType == 2) && (stick[1] == 0f && !jc.GetButtonDown(Joycon.Button.SHOULDER_2))))
        {
            turnPercent *= 0.5f;
        }
    }

    private void ApplyStandardMotion()
    {
        // Flips the sign of both stick axes for a left Joy-Con.
        int opposite = 1;
        if(controlType == 0 && jc.isLeft)
        {
            opposite = -1;
        }

        // Drives forward when -stick[0] * opposite is positive.
        rb.AddRelativeForce(new Vector3(0, 0, forceAmt * -stick[0] * opposite));
        // Mathf.Lerp from 0 returns target times t, with t clamped to 0..1; e.g. forceAmt 20, a 60
        // fps frame and |stick[1]| of 1 give t about 0.33, so turnPercent is about ±0.33. It is
        // recomputed from scratch each frame, not ramped.
        turnPercent = Mathf.Lerp(0, -stick[1] * opposite, Time.deltaTime * (forceAmt * Mathf.Abs(stick[1])));
        // A dash needs a fresh button press, forward motion and at least 50 stamina; it pauses
        // refill for 2 seconds.
        if (PressedAnyButton() && forceAmt * -stick[0] * opposite > 0 && stamina >= 50f)
        {
            rb.AddRelativeForce(0, 0, 200, ForceMode.Impulse);
            stamina -= 50f;

            delayedRecharge = true;
            delayedRechargeTimer = 2f;
        }
        rb.AddRelativeForce(new Vector3(turnPercent * turnRadius, 0, 0));
        gameObject.transform.Rotate(Vector3.up, turnPercent * turnRadius, Space.Self);
    }

    /// <summary>
    /// SHOULDER_2 drives forward, with stick[0] steering and a stick click to dash, and SHOULDER_1
    /// reverses; with neither held no force is added and turnPercent keeps its last value.
    /// </summary>
    private void ApplyPortraitJoyconMotion()
    {
              //state for R joycon
        if (jc.GetButton(Joycon.Button.SHOULDER_2))
        {
            rb.AddRelativeForce(new Vector3(0, 0, forceAmt));
            turnPercent = Mathf.Lerp(0, stick[0], Time.deltaTime * forceAmt);
            rb.AddRelativeForce(new Vector3(turnPercent * turnRadius, 0, 0));
            gameObject.transform.Rotate(Vector3.up, turnPercent * turnRadius, Space.Self);
            if (jc.GetButtonDown(Joycon.Button.STICK) && stamina >= 50f)
            {
                rb.AddRelativeForce(0, 0, 200, ForceMode.Impulse);
                stamina -= 50f;

                delayedRecharge = true;
                // Unlike the other dashes, this one pauses refill for 5 seconds.
                delayedRechargeTimer = 5f;
            }
        }
        else if (jc.GetButton(Joycon.Button.SHOULDER_1))    //back state for R joycon
        {
            rb.AddRelativeForce(new Vector3(0, 0, -forceAmt));
            turnPercent = Mathf.Lerp(0, stick[0], Time.deltaTime * forceAmt);
            // In reverse the sideways force is negated while the yaw keeps the same sign.
            rb.AddRelativeForce(new Vector3(-turnPercent * turnRadius, 0, 0));
            gameObject.transform.Rotate(Vector3.up, turnPercent * turnRadius, Space.Self);
        }
    }

    private void ApplyLandscapeJoyconMotion()
    {
              // A left and a right Joy-Con use mirrored signs on both stick axes; a stick click
              // dashes under the same rules as ApplyStandardMotion.
              if (jc.isLeft)
        {
            rb.AddRelativeForce(new Vector3(0, 0, forceAmt * stick[0]));
            turnPercent = Mathf.Lerp(0, -stick[1], Time.deltaTime * (forceAmt * Mathf.Abs(stick[1])));
            if (jc.GetButtonDown(Joycon.Button.STICK) && forceAmt * stick[0] > 0 && stamina >= 50f)
            {
                rb.AddRelativeForce(0, 0, 200, ForceMode.Impulse);
                stamina -= 50f;

                delayedRecharge = true;
                delayedRechargeTimer = 2f;
            }
        }
        else
        {
            rb.AddRelativeForce(new Vector3(0, 0, forceAmt * -stick[0]));
            turnPercent = Mathf.Lerp(0, stick[1], Time.deltaTime * (forceAmt * Mathf.Abs(stick[1])));
            if (jc.GetButtonDown(Joycon.Button.STICK) && forceAmt * -stick[0] > 0 && stamina >= 50f)
            {
                rb.AddRelativeForce(0, 0, 200, ForceMode.Impulse);
                stamina -= 50f;

                delayedRecharge = true;
                delayedRechargeTimer = 2f;
            }
        }

        rb.AddRelativeForce(new Vector3(turnPercent * turnRadius, 0, 0));
        gameObject.transform.Rotate(Vector3.up, turnPercent * turnRadius, Space.Self);
    }
    
    /// <summary>
    /// GetButtonDown is true only on the frame a button goes down, so a held button counts once;
    /// Joy-Con players use the d-pad, others the A, B, X and Y buttons suffixed with jc_ind.
    /// </summary>
    private bool PressedAnyButton()
    {
        bool pressed = false;
        if (controlType == 0)
        {
            pressed = jc.GetButtonDown(Joycon.Button.DPAD_DOWN) || jc.GetButtonDown(Joycon.Button.DPAD_LEFT) || jc.GetButtonDown(Joycon.Button.DPAD_RIGHT) || jc.GetButtonDown(Joycon.Button.DPAD_UP);
        }
        else
        {
            pressed = Input.GetButtonDown("A" + jc_ind) || Input.GetButtonDown("B" + jc_ind) || Input.GetButtonDown("X" + jc_ind) || Input.GetButtonDown("Y" + jc_ind);
        }

        return pressed;
    }

    public void StartSpeedPowerUp(float duration)
    {
        StartCoroutine(SpeedPowerUp(duration));
    }

    /// <summary>
    /// Overlapping boosts multiply and unwind in any order, e.g. two give 4x and return to 1x after
    /// both end.
    /// </summary>
    private IEnumerator SpeedPowerUp(float duration)
    {
        Debug.Log("Speed boost on");
        forceAmt *= 2f;
        yield return new WaitForSeconds(duration);
        forceAmt /= 2f;
        Debug.Log("Speed boost off");
    }

    public void StartBouncinessPowerUp(float duration)
    {
        StartCoroutine(BouncinessPowerUp(duration));
    }

    /// <summary>
    /// Same pattern as SpeedPowerUp with a 1.5 factor.
    /// </summary>
    private IEnumerator BouncinessPowerUp(float duration)
    {
        Debug.Log("Bounciness boost on");
        bounceScalar *= 1.5f;
        yield return new WaitForSeconds(duration);
        bounceScalar /= 1.5f;
        Debug.Log("Bounciness boost off");
    }

    /// <summary>
    /// Does nothing if already struggling. Within 4 units of spawn height and under speed 50, the
    /// bear is made kinematic to hold it still and starts struggling; otherwise it falls, e.g. 3
    /// units low at speed 60.
    /// </summary>
    public void CheckStruggling()
    {
        if (struggling)
            return;

        if (Mathf.Abs(transform.position.y - startHeight) < 4f)
        {
            if (rb.velocity.magnitude < 50)
            {
                struggling = true;
                rb.isKinematic = true;
                if (controlType == 0)
                {
                    jc.SetRumble(80f, 160f, 1f);
                }

                return;
            }
        }

        SetFalling();
    }

    /// <summary>
    /// Removes all constraints so a random torque (X 10 to 100, Y -30 to 30, Z -100 to 100) can
    /// tumble the bear; it does not clear struggling.
    /// </summary>
    public void SetFalling()
    {
        fellOffLevel = true;
        rb.constraints = RigidbodyConstraints.None;
        rb.AddRelativeTorque(Random.Range(10f, 100f), Random.Range(-30f, 30f), Random.Range(-100f, 100f));
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Platform contacts are ignored, so touching the floor neither dizzies nor bounces.
        if (collision.gameObject.tag == "Platform")
            return;

        if(collision.gameObject.tag == "Obstacle")
        {
            if(rb.velocity.magnitude > 85)
                dizzy = true;
        }

        if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<Vehicle>().struggling)
        {
            // Hitting a struggling player pushes its total past 3000 and clears struggling, so its
            // next Update takes the hitWhileStruggling branch unless it is falling or dizzy.
            collision.gameObject.GetComponent<Vehicle>().struggleTotal = 3001f;
            collision.gameObject.GetComponent<Vehicle>().struggling = false;
            collision.gameObject.GetComponent<Vehicle>().hitWhileStruggling = true;
        }

        GameObject target;

        Vector3 toBounceObj = (collision.gameObject.transform.position - gameObject.transform.position).normalized;

        // upDot measures how squarely this bear faces along the contact line, stickDot how
        // squarely the other bear does.
        float upDot = Mathf.Abs(Vector3.Dot(gameObject.transform.forward, toBounceObj));
        float stickDot = Mathf.Abs(Vector3.Dot(collision.gameObject.transform.forward, toBounceObj));

        //if up facing dots are similar
        if (upDot >= 0.95f && stickDot >= 0.95f)
        {
            // When both are nearly aligned, a negative dot means the other faces away from this
            // bear, so the other is pushed; otherwise they meet head-on and this bear targets
            // itself.
            if (Vector3.Dot(collision.gameObject.transform.forward, gameObject.transform.position - collision.gameObject.transform.position) < 0f)
            {
                target = collision.gameObject;
            }
            else
            {
                target = gameObject;
            }
        }
        else if (upDot < stickDot)
            return;
        else
            target = collision.gameObject;

        // If the other bear is better lined up, the handler has already returned. The push needs
        // this bear moving forward and a Player target, and equals toBounceObj times bounceScalar
        // times bouncinessModifier, e.g. 1000 for a panda gives 2000; the target's Particle System
        // child then plays.
        if (Vector3.Dot(gameObject.transform.forward, gameObject.GetComponent<Rigidbody>().velocity.normalized) > 0 && target.tag == "Player")
        {
            target.GetComponent<Rigidbody>().AddForce(toBounceObj * bounceScalar * bear.BouncinessModifier);
            target.transform.Find("Particle System").GetComponent<ParticleSystem>().Play();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);   // forward
    }

    /// <summary>
    /// Entering a DangerZone trigger costs a life through BearInfo, separately from the downward
    /// raycast, which only starts a fall.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "DangerZone")
        {
            gameObject.GetComponent<BearInfo>().LoseLife();
        }
    }
}

namespace Bears
{
    /// <summary>
    /// Fields stay 0 unless a subclass constructor sets them; Vehicle reads only
    /// BouncinessModifier.
    /// </summary>
    public class Bear
    {
        protected float scaleModifier;
        protected float bouncinessModifier;
        protected float speedModifier;

        public float ScaleModifier
        {
            get { return scaleModifier; }
        }

        public float BouncinessModifier
        {
            get { return bouncinessModifier; }
        }

        public float SpeedModifier
        {
            get { return speedModifier; }
        }
    }

    /// <summary>
    /// Baseline species with every modifier at 1.
    /// </summary>
    public class BlackBear : Bear
    {
        public BlackBear() : base()
        {
            scaleModifier = 1f;
            bouncinessModifier = 1f;
            speedModifier = 1f;
        }
    }

    public class BrownBear : Bear
    {
        public BrownBear() : base()
        {
            scaleModifier = 1.25f;
            bouncinessModifier = 1.25f;
            speedModifier = 0.8f;
        }
    }

    public class PolarBear : Bear
    {
        public PolarBear() : base()
        {
            scaleModifier = 1.5f;
            bouncinessModifier = 1.5f;
            speedModifier = 0.7f;
        }
    }

    public class PandaBear : Bear
    {
        public PandaBear() : base()
        {
            scaleModifier = 1.25f;
            bouncinessModifier = 2f;
            speedModifier = 0.8f;
        }
    }

    public class KodiakBear : Bear
    {
        public KodiakBear() : base()
        {
            scaleModifier = 1.7f;
            bouncinessModifier = 1.7f;
            speedModifier = 0.6f;
        }
    }

    /// <summary>
    /// Same three values as BrownBear.
    /// </summary>
    public class GrizzlyBear : Bear
    {
        public GrizzlyBear() : base()
        {
            scaleModifier = 1.25f;
            bouncinessModifier = 1.25f;
            speedModifier = 0.8f;
        }
    }

    /// <summary>
    /// The only species smaller than baseline and faster than 1.
    /// </summary>
    public class KoalaBear : Bear
    {
        public KoalaBear() : base()
        {
            scaleModifier = 0.5f;
            bouncinessModifier = 0.6f;
            speedModifier = 1.5f;
        }
    }
}
