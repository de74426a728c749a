/*
 * Animates a bar that fills toward a target fraction by moving the object and sliding its
 * material's texture offset. The setter methods change the target, and each Update eases the shown
 * value toward it by a fixed fraction. Position and offset are applied again only when the shown
 * value has changed. An optional particle emitter runs while the bar moves and goes quiet when it
 * settles, and an optional colour cycle ping-pongs the material colour. Nothing happens until
 * initialDelay has counted down.
 */
using UnityEngine;

public class ProfileBarController : MonoBehaviour 
{
	public float initialFillRate = 1f;
	public float multiplierScale = 10f;
	/// <summary>
	/// Fraction of the remaining gap closed each Update, so the easing speed depends on frame rate;
	/// 0.05 closes 5% per frame.
	/// </summary>
	public float smoothnessOfFillingRate = 0.05f;
	public BarFillingDirection fillingDirection;
	private float currentFillRate;
	private float nextFillRate;
	private float previousFillRate;
	private Vector3 initialLocalPosition;

	/// <summary>
	/// The base position is captured on the first applied fill, and every later position is built
	/// from it, so other changes to localPosition are overwritten.
	/// </summary>
	private bool isInitialValueSet;
	
	private float offsetAccordingToFillRate;
	public Vector3 offsetVectorPosition; //editable from unity editor

	private bool isParticleEmitter;
	public ParticleEmitter particleEmitterBarFilling;
	/// <summary>
	/// Inspector energies, restored while filling; zeroing them silences the emitter.
	/// </summary>
	private float initialMinEnergy;
	private float initialMaxEnergy;
	private bool isParticleEmitterEnerygMax;
	public bool isUserProfileBar;
	public bool isOpponentProfileBar;
	public bool isEchoLoginColorChanger;
	public float initialDelay;
	private bool changeColor;
	public Vector4 colorToChange;
	private Vector4 initialColor;
	private Vector4 tempColor;
	public float timeForColorChangeLoop;

    public enum BarFillingDirection
    {
        leftToRight,
        rightToLeft
    };

	void Awake()
	{
		isInitialValueSet = false;
		isParticleEmitter = particleEmitterBarFilling != null;
		if(isParticleEmitter)
		{
			initialMinEnergy = particleEmitterBarFilling.minEnergy;
			initialMaxEnergy = particleEmitterBarFilling.maxEnergy;
		}

		if(isEchoLoginColorChanger)
		{
			initialColor = GetComponent<Renderer>().material.GetVector("_Color");	
		}
		Initialize();
	}

	void OnEnable()
	{
		// Each bar writes its own material instance, so bars sharing a material keep their own fill.
		GetComponent<Renderer>().material.mainTextureOffset = Vector2.one;
		// Makes the next Update apply the fill again over this offset.
		previousFillRate = -1;
	}
	
	void OnDisable()
	{
		GetComponent<Renderer>().material.mainTextureOffset = Vector2.zero;
	}

	private void Initialize()
	{
		nextFillRate = initialFillRate;
		currentFillRate = 0f;
		previousFillRate = -1;
		isParticleEmitter = particleEmitterBarFilling != null;
		if(isParticleEmitter)
		{
			isParticleEmitterEnerygMax = false;
			particleEmitterBarFilling.minEnergy = 0f;
			particleEmitterBarFilling.maxEnergy = 0f;			
		}
	}

    void Update()
    {
		if(initialDelay <= 0f)
		{
			
			// Lerp approaches the target, and once a step no longer moves the value the bar takes
			// the target, so this branch and the emitter stop.
			if(nextFillRate != currentFillRate)
			{
				float lerpedFillRate = Mathf.Lerp(currentFillRate, nextFillRate, smoothnessOfFillingRate);
				currentFillRate = lerpedFillRate == currentFillRate ? nextFillRate : lerpedFillRate;
				
				if(isParticleEmitter && !isParticleEmitterEnerygMax)
				{
					particleEmitterBarFilling.minEnergy = initialMinEnergy;
					particleEmitterBarFilling.maxEnergy = initialMaxEnergy;
					isParticleEmitterEnerygMax = true;
				}
			}
			else if(isParticleEmitter && isParticleEmitterEnerygMax)
			{
				particleEmitterBarFilling.minEnergy = 0f;
				particleEmitterBarFilling.maxEnergy = 0f;
				isParticleEmitterEnerygMax = false;
			}
			
			
			// Because previousFillRate starts at -1, this runs on the first Update after the
			// delay.
			if(previousFillRate != currentFillRate && !isInitialValueSet)
			{			
				initialLocalPosition = transform.localPosition;
				isInitialValueSet = true;
			}	
			
			if(previousFillRate != currentFillRate)
			{		
				if(fillingDirection == BarFillingDirection.leftToRight)
				{
					// Left to right maps fill 0..1 to an offset of -1..0. At fill 0.25 the texture
					// offset is -0.75, and the object moves right by 0.75 × scale.x ×
					// multiplierScale.
					offsetAccordingToFillRate = Mathf.Clamp01(currentFillRate) - 1;
					transform.localPosition = initialLocalPosition + offsetVectorPosition +
										new Vector3(-1 * offsetAccordingToFillRate * transform.localScale.x * multiplierScale, 0f, 0f);
					GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetAccordingToFillRate, 0f);				
				}
				else if(fillingDirection == BarFillingDirection.rightToLeft)
				{
					// Right to left uses the fill itself. At 0.25 the object moves by +0.25 ×
					// scale.x × multiplierScale, and the texture offset is 0.75.
					offsetAccordingToFillRate = Mathf.Clamp01(currentFillRate);
					transform.localPosition = initialLocalPosition + offsetVectorPosition +
										new Vector3(offsetAccordingToFillRate * transform.localScale.x * multiplierScale, 0f, 0f);
					GetComponent<Renderer>().material.mainTextureOffset = new Vector2(1 - offsetAccordingToFillRate, 0f);
				}
				else
				{
					Debug.LogError("Error Bar Filling ");
				}
				previousFillRate = currentFillRate;
			}
			
			if(isEchoLoginColorChanger && changeColor)
			{
				// PingPong divided by the loop time runs 0 to 1 and back, so a full colour round
				// trip takes twice timeForColorChangeLoop.
				float lerp = Mathf.PingPong(Time.time, timeForColorChangeLoop) / timeForColorChangeLoop;
				tempColor = Vector4.Lerp(initialColor, colorToChange, lerp);
				GetComponent<Renderer>().material.SetVector("_Color",tempColor);
			}
		}
		else
		{
			// The bar stays frozen during the delay, and targets set meanwhile take effect once it
			// ends.
			initialDelay -= Time.deltaTime;
		}
    }

    private void PointEarn(int userCurrentPoint, int userMaxPointLimit)
    {
		// Target as the fraction of points earned; it is clamped to 0..1 only when drawn.
		nextFillRate = (float)userCurrentPoint / (float)userMaxPointLimit;
    }

    public void addFillRate(float fillRate)
    {
		// Adds to the target, not the shown value, so several calls in one frame add up before
		// easing.
		nextFillRate += fillRate;
    }

    public float getFillRate()
    {
        return currentFillRate;
    }
	
    public void setFillRate(float fillRate, float smoothness=0f)
    {
		// A zero or negative smoothness keeps the current rate. A positive one also stays in
		// effect for later calls.
		if(smoothness > 0)
			smoothnessOfFillingRate = smoothness;
		nextFillRate = fillRate;
    }
	
    public void setFillRateImmediate(float fillRate)
    {
		// With both values equal, easing is skipped and the next Update draws the value at once.
		nextFillRate = fillRate;
		currentFillRate = fillRate;
    }
	
    public void startChangeColor()
    {
		if(isEchoLoginColorChanger)
		{
			changeColor = true;
		}			
    }
	
    public void stopChangeColor()
    {
		if(isEchoLoginColorChanger)
		{
			changeColor = false;
			// Restores the colour on the per-object material instance that the cycling writes to.
			GetComponent<Renderer>().material.SetVector("_Color",initialColor);
		}			
    }
};
