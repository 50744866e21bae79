/*
 * Each step moves up to a target set through NewPosition and then keeps a fake shadow on the water
 * below it. Start must run first: it looks up the two shadow objects and, for UpDown, Swing and
 * SpikeweedNor steps, the light and the moving cube. Update eases the step upward each frame while
 * it is below the target. Once it has reached the target, UpDown steps start their swing animation
 * once, and MakeShadow keeps placing the shadows every frame.
 */
using UnityEngine;

/// <summary>
/// level manager for step
/// </summary>
public class StepManager : MonoBehaviour {
    
	public int StepType = 0;
    private static Vector3 waterPlanePoint = new Vector3(0,-2.995f,0);
    private Animator animator;
    private bool isSwing = false;

	/// <summary>
	/// Final height for the rise. Update keeps easing the step until its y reaches this value.
	/// </summary>
	private Vector3 targetPosition;
	/// <summary>
	/// Easing goal that sits past targetPosition. SmoothDamp only slows toward its goal, so aiming
	/// beyond the target lets the step actually reach it.
	/// </summary>
	private Vector3 targetPlus;
	private float smoothTime = 1.2f;
	private Vector3 velocity = Vector3.zero;

    //shadow
    GameObject _light;
    GameObject shadowH;
    GameObject shadowV;
    GameObject cubeH;

    /// <summary>
    /// set up the step
    /// </summary>
    void Start () {
        animator =  GetComponentInChildren<Animator>();
        shadowH = transform.Find("StepShadowH").gameObject;
        shadowV = transform.Find("StepShadowV").gameObject;
        shadowH.SetActive(false);
        shadowV.SetActive(false);

        //find animation and light
        if (StepType == (int)StepType1.UpDown)
        {
            // cubeH is only looked up for UpDown and Swing, and MakeShadow reads it only for those
            // two types.
            _light = transform.Find("UpDownStep/Cupe/Light").gameObject;
            cubeH = transform.Find("UpDownStep/Cupe").gameObject;
        }
        else if (StepType == (int)StepType1.Swing)
        {
            _light = transform.Find("SwingStep/Light").gameObject;
            cubeH = transform.Find("SwingStep/Cupe").gameObject;
        }
        else if (StepType == (int)StepType1.SpikeweedNor)
        {
            _light = transform.Find("SpikeweedStep/Cupe/Light").gameObject;
            animator = transform.Find("SpikeweedStep/Cupe").GetComponentInChildren<Animator>();
        }
	}
	
    /// <summary>
    /// state update
    /// </summary>
	void Update () {  
		// When the target is reached, the else branch runs and MakeShadow still runs every frame.
		if(targetPosition.y > transform.position.y)
		{
			transform.position = Vector3.SmoothDamp(transform.position, targetPlus, ref velocity, smoothTime);
            MakeShadow();
		}
        else
        {
            MakeShadow();
            //start swing
            if (StepType == (int)StepType1.UpDown && !isSwing)
            {
                animator.SetTrigger("Swing");
                isSwing = true;
            }
        }
    }
    /// <summary>
    /// state to idel
    /// </summary>
    public void Idel()
    {
        // Only runs when Start found an Animator. It stops the animation and sets the light's
        // emission to black.
        if (animator != null) {
            animator.enabled = false;
            SetLightOff();
        }
    }

    /// <summary>
    /// turn off the light
    /// </summary>
    public void SetLightOff() {
        if (_light == null)
        {
            return; 
        }
        Material m = _light.GetComponent<MeshRenderer>().material;
        m.SetColor("_EmissionColor", Color.black);
    }

    /// <summary>
    /// set new position
    /// </summary>
    public Vector3 NewPosition
    {
        set {
            targetPosition = value;
			targetPlus = value;
			// Overshoot is 20% of the vertical gap. Example: the step is at y -5 and value.y is 0,
			// so targetPlus.y is 0 + 5 × 0.2 = 1.
			targetPlus.y += (value.y - transform.position.y) * 0.2f;
        }
        get
        {
            return targetPosition;
        }
    }

    /// <summary>
    /// get diamond position
    /// </summary>
    /// <returns></returns>
    public Vector3 GetDiamondPosition()
    {
        Vector3 diamondPosition = transform.position;
        
        // Diamonds go 2 units left of the step at a fixed height, 3 on UpDown steps and 1.5
        // otherwise. Other step types keep the step's own position.
        if (StepType == (int)StepType1.Normal ||
            StepType == (int)StepType1.Swing ||
            StepType == (int)StepType1.NormalRed)
        {
            diamondPosition.y = 1.5f;
            diamondPosition.x -= 2;
        }
        else if (StepType == (int)StepType1.UpDown)
        {
            diamondPosition.y = 3;
            diamondPosition.x -= 2;
        }
        else if (StepType == (int)StepType1.SpikeweedNor)
        {
            diamondPosition.y = 1.5f;
            diamondPosition.x -= 2;
        }
        
        return diamondPosition;
    }

    private void MakeShadow()        
    {
        //under water, no shadow
        if (transform.position.y < -2.5f) {
            // Returns before the shadows are enabled, so a step that starts under water shows no
            // shadow until it rises above y -2.5.
            return;
        }
        //make shadow
        shadowH.SetActive(true);
        shadowV.SetActive(true);
        // Converts the water plane into step space so both shadows sit on the water surface.
        Vector3 wPos = transform.InverseTransformPoint(waterPlanePoint);

        Vector3 pos = shadowH.transform.localPosition;
        pos.y = wPos.y;
        if (StepType == (int)StepType1.Normal || StepType == (int)StepType1.NormalRed || StepType == (int)StepType1.SpikeweedNor)
        {
            // The offset grows with height above y -3. Example: the step is at y 0, so z is 4.56
            // and x is -4.56.
            pos.z = (transform.position.y + 3) * 1.52f;
            pos.x = - pos.z;
            shadowH.transform.localPosition = pos;
        }
        else if (StepType == (int)StepType1.UpDown)
        {
            pos.z = (transform.position.y + 3 + cubeH.transform.localPosition.y * 0.8f) * 1.52f;
            pos.x = -pos.z;
            shadowH.transform.localPosition = pos;
        }
        else if (StepType == (int)StepType1.Swing)
        {
            pos.z = (transform.position.y + 3) * 1.52f;
            pos.x = -pos.z + cubeH.transform.localPosition.x * 5;
            shadowH.transform.localPosition = pos;
        }

        Vector3 posS = shadowV.transform.localPosition;
        posS.y = wPos.y;
        shadowV.transform.localPosition = posS;

        Vector3 scale = shadowV.transform.localScale;
        // The vertical shadow stretches with the offset. Example: for z 4.56, the x scale is about
        // 6.45.
        scale.x = pos.z * 1.414f;
        shadowV.transform.localScale = scale;
    }
}
