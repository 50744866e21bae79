using UnityEngine;
using Lean.Touch;
using UnityEngine.UI;

/// <summary>
/// player maganger for level
/// </summary>
public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Assigned on every Awake, so whichever PlayerManager awoke last is the one other scripts
    /// reach.
    /// </summary>
    public static PlayerManager Instance;
    /// <summary>
    /// fx when preasing
    /// </summary>
    public ParticleSystem PressFX;
    public ParticleSystem LandFX;
    public ParticleSystem Ripples;
	public GameObject EnergyInstrumentObj;//energy instrument
	public Vector3 EnergyInstrumentPos;
    
    private Camera MainCamera;
    //energy instrument
    private GameObject EnergyInstrument;
    private Slider EnergyProgress;
    
    /// <summary>
    /// Press force grows by forceSpeed per second held and is capped at maxForce: 60/s reaches 200
    /// after about 3.33 s. A release must pass minForce, about 0.17 s of holding, to jump.
    /// </summary>
    private static float minScale = 1.2f;
    private static float maxForce = 200.0f;
    private static float minForce = 10.0f;
    private static float forceSpeed = 60.0f;
    private float pressStartTime = 0.0f;
    private Vector3 pressStartPosition;
    private Vector3 pressScale;
    private Vector3 pressPosition;
    private bool rolled = false;
	private bool showRipples = false;
	private static Vector3 energyScale = new Vector3(0.03f, 0.03f, 0.03f);

    public PlayerState State = PlayerState.Idle;
    /// <summary>
    /// instance initialze
    /// </summary>
    void Awake() {
        Instance = this;
    }
    /// <summary>
    /// initialize the instance
    /// </summary>
    void Start()
    {
		// Nothing rejects touches until the first collision turns it into Idle, so the player
		// cannot jump before landing on the bridge.
		State = PlayerState.Nothing;
		
        PressFX.gameObject.SetActive(false);
        pressScale = new Vector3(1.5f, 1.5f, 1.5f);
        pressPosition = new Vector3();

        //disable multitouch on PC
        Input.multiTouchEnabled = false;

        rolled = false;
		showRipples = true;
        if (EnergyInstrumentObj != null) {
           EnergyInstrument = Instantiate(EnergyInstrumentObj);
           EnergyInstrument.transform.localScale = Vector3.zero;
           EnergyProgress = EnergyInstrument.GetComponentInChildren<Slider>();
        }
        MainCamera = Camera.main;
    }

    /// <summary>
    /// Subscribe here and unsubscribe in OnDisable, so the static LeanTouch events never call into
    /// a disabled or destroyed player.
    /// </summary>
    void OnEnable()
    {
        LeanTouch.OnFingerDown += OnFingerDown;
        LeanTouch.OnFingerUp += OnFingerUp;
    }

    void OnDisable()
    {
        LeanTouch.OnFingerDown -= OnFingerDown;
        LeanTouch.OnFingerUp -= OnFingerUp;
    }
    
    /// <summary>
    /// update the game state
    /// </summary>
	void Update ()
	{
	    if (GameManager.Instance.State != GameState.Running) {
            return;
        }

        //update press
        if (State == PlayerState.Press) {
            // Squash shrinks height by 0.1 per second, from 1.5 down to the 1.2 floor after 3 s.
            // Width grows by 0.4 of the height lost: at 1.2, x = z = 1.62.
            pressScale.y = 1.5f - ((Time.timeSinceLevelLoad - pressStartTime) * 0.1f);
            if (pressScale.y < minScale) {
                pressScale.y = minScale;
            }
            pressScale.x = pressScale.z = 1.5f + ((1.5f - pressScale.y) * 0.4f);
            transform.localScale = pressScale;
            pressPosition.x = pressStartPosition.x;
            pressPosition.z = pressStartPosition.z;
            // Lowers the body by half the height lost, 0.15 at full squash, so its base stays at
            // the press point instead of floating.
            pressPosition.y = pressStartPosition.y - ((1.5f - pressScale.y) * 0.5f);
            transform.position = pressPosition;

            if (EnergyProgress != null) {
                // Bar goes from 0 to 1 on the same formula as the release force, full at about
                // 3.33 s, slightly after the squash stops at 3 s.
                float force = (Time.timeSinceLevelLoad - pressStartTime) * forceSpeed;
                if (force > maxForce) {
                    force = maxForce;
                }
                EnergyProgress.value = force / maxForce;
            }
        }

        // Splash and sound play once per fall. showRipples is re-armed only by a finger release.
        if (transform.position.y < -2.5f && showRipples) {
            
             AudioManager.PlayAudioFallWater();
             Vector3 pos = transform.position;
             pos.y = -2.5f;
             Instantiate(Ripples, pos, Quaternion.identity);
			 showRipples = false;
        }

        //player fall into deep water
		if (transform.position.y < -5.0f)
		{
		    GameManager.Instance.GameOver();
			return;
		}
        //player flied more than max height
        else if(transform.position.y > 20)
        {
            AudioManager.PlayAudioTouchSpikeweed();
            GameManager.Instance.GameOver();
			return;
        }

        //player rolled over
		if (Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.x)) > 30 || Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.z)) > 30)
		{
		    LandFX.gameObject.SetActive(false);
		}

        //roll for the player that not reach top
        if (!rolled &&
            State == PlayerState.Jump &&
		    (transform.position.y - pressStartPosition.y) > 0.3f)
        {
            GetComponentInChildren<Animator>().SetTrigger("Roll");
            rolled = true;
        }
	}

    /// <summary>
    /// player collided with others
    /// </summary>
    /// <param name="collision"></param>
    void OnCollisionEnter(Collision collision) {
        
        //ignore othrs if the state is not running
        if (GameManager.Instance.State != GameState.Running) { 
            return;
        }

        //player reached destination
        if (GameManager.Instance.IsDestination(collision.gameObject)) {
			GameManager.Instance.GameWin();
			return;
		}

        //collection object should not change the player state
        if (GameManager.Instance.IsCollectionObject(collision.gameObject)) {
            return;
        }

        //player touched an wrong step
        if (GameManager.Instance.IsWrongStep(collision.gameObject)) { 
			AudioManager.PlayAudioTouchSpikeweed();
            GameManager.Instance.GameOver();
			return;
        } 

        //player jumped to a valid step      
        if (State == PlayerState.Jump)
        {
            //update step
            GameManager.Instance.ChangeSteps(collision.gameObject);
            
            //move camera
            Vector3 newPosition = MainCamera.transform.position;
            // Camera target trails the player by 10 on x and keeps its current y and z.
            newPosition.x = transform.position.x - 10;
            MainCamera.GetComponent<CameraMove>().TargetPosition = newPosition;
            
            //update player
            State = PlayerState.Idle;
            rolled = false;
            
            //play land audio
            AudioManager.PlayAudioLand();

            //fx
            Vector3 newPos = new Vector3(0.0f, -0.51f, 0.13f);
            newPos = newPos + transform.position;
            LandFX.transform.position = newPos;
            LandFX.Play();
        }
        //player hit bridge at the beginning of level
        else if(State == PlayerState.Nothing)
        {
            State = PlayerState.Idle;
        }

        // Reached by any collision that passes the early returns, including ones outside Jump.
        GetComponent<TrailRenderer>().enabled = false;
    }
    
    /// <summary>
    /// preass the player to add force
    /// </summary>
    /// <param name="finger"></param>
    void OnFingerDown(LeanFinger finger)
    {
        //ignore events if the game state is not running
        if (GameManager.Instance.State != GameState.Running)
        {
            return;
        }
        
        //ingore touch on UI
        if (LeanTouch.PointOverGui(finger.ScreenPosition)) 
        {
            return;     
        }

        //jump not finished
        if (State != PlayerState.Idle) {
            return;
        }

        //player must be static
        if(Mathf.Abs(GetComponent<Rigidbody>().velocity.x) > 0.0001f ||
           Mathf.Abs(GetComponent<Rigidbody>().velocity.y) > 0.0001f)
        {
            return;
        }
        
        // Sleep keeps physics from moving the body while Update repositions it by hand during the
        // press.
        GetComponent<Rigidbody>().Sleep();
        State = PlayerState.Press;
        AudioManager.PlayAudioPressure();
        
        PressFX.gameObject.SetActive(true);
        
        pressStartTime = Time.timeSinceLevelLoad;
        pressStartPosition = transform.position;

        if (EnergyInstrument != null) {
            EnergyInstrument.transform.position = EnergyInstrumentPos + transform.position;
            EnergyInstrument.transform.localScale = energyScale;
        }
    }
    
    /// <summary>
    /// release preass
    /// </summary>
    /// <param name="finger"></param>
    void OnFingerUp(LeanFinger finger)
    {
        //ignore events if the game state is not running
        if (GameManager.Instance.State != GameState.Running)
        {
            return;
        }

        // Runs before the state check, so the pressure sound stops on every release while running.
        AudioManager.StopAudioPressure();

        //jump is not started
		if (State != PlayerState.Press) {
            return;
        }            

        // Position and scale are restored before any force, so the squash offset is not carried
        // into the jump.
        transform.position = pressStartPosition;
        transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        
        PressFX.gameObject.SetActive(false);
        
        showRipples = true;

        if (EnergyInstrument != null) {
            EnergyInstrument.transform.localScale = Vector3.zero;
        }
        
        //do not allow jump when final force is too small
        if ((Time.timeSinceLevelLoad - pressStartTime) * forceSpeed > minForce)
        {
            State = PlayerState.Jump;
            GetComponent<Rigidbody>().WakeUp();
            float force = (Time.timeSinceLevelLoad - pressStartTime) * forceSpeed;
            if (force > maxForce)
            {
                force = maxForce;
            }
            // Vertical force is 1.5 times horizontal, e.g. (200, 300, 0) at the cap. The jump
            // always goes along +x.
            GetComponent<Rigidbody>().AddForce(new Vector3(force, force * 1.5f, 0.0f));
            GetComponent<TrailRenderer>().enabled = true;
        }
        else
        {
            State = PlayerState.Idle;
        }
    }
}
