/*
 * Runs the in-match tutorial as a touch-driven state machine on phase. After a 4 second intro it
 * shows a finger pointer, a black-out overlay and a label. It then walks the player through
 * jumping right, attacking the opponent, jumping left, attacking again, using the super power and
 * opening the menu. Update handles the first touch of a frame and moves phase to ToAttack or
 * OnAttack; ChangePhase, called by Invoke after a delay, then sets up the next prompt.
 * SuperButtonPressed moves on from the super-power step, and MenuPressed ends the tutorial from
 * any phase.
 */
using UnityEngine;
using System.Collections;

public class UITutorialHelper : Singleton<UITutorialHelper>
{
    /// <summary>
    /// The values are not in play order: the tutorial starts at ClickToJumpForward, and ToAttack,
    /// numbered last, sits between each jump and ClickToAttack.
    /// </summary>
    public enum TutorialPart
    {
        ClickToJumpBack = 0,
        ClickToJumpForward = 1,
        ClickToAttack = 2,
        OnAttack = 3,
        UserSuperPower = 4,
        ClickToMenu = 5,
        Done = 6,
        ToAttack = 7,
    }
	
    public GameObject BlackOutPref = null;
    public UIWidget WidgetToPrintOver = null;
    /// <summary>
    /// A point on a 1024x768 reference layout scaled to the current screen when the component is
    /// created; on a 2048x1536 screen it is (1024, 1338).
    /// </summary>
    private Vector2 MenuTarget = new Vector2(512f * Screen.width / 1024f, 669f * Screen.height / 768f);
    private Vector2 TargetPosition = Vector2.zero;
    private Transform FingerSprite = null;
    private Transform BlackOut = null;
    public UILabel TutorialLabelPref;
    public UI2DSprite PowerButtonSprite;
    private UILabel TutorialLabel;
    private bool LargeFingerMode = false;
    public Transform ParentForPointer;

	private string TutorialGifResName = "TutorialTouchPref";
	private bool firstAttack = true;

	private bool inverted;
	
	// Use this for initialization
	void Start () 
    {
	    // Without an active tutorial the component disables itself, so Update never runs and the
	    // super bar event is never subscribed.
	    if(!TutorialManager.TutorialInAction)
        {
            enabled = false;
            return;
        }

        StartCoroutine (this.StartTutorial ());
        // Unsubscribed in OnDestroy, so the static event keeps no handler of a destroyed helper.
        GameEventManager.SuperBarFinishUser += SuperButtonPressed;
	}
    
    void OnDestroy()
    {
        GameEventManager.SuperBarFinishUser -= SuperButtonPressed;
    }

    void SuperButtonPressed()
    {
        if(phase == TutorialPart.UserSuperPower)
        {
            // Moves the pointer aside and, 4.5 seconds later, ChangePhase turns UserSuperPower
            // into ClickToMenu; super bar events in other phases are ignored.
            FingerSprite.localPosition = new Vector3(-250, 500, 0);
            Invoke("ChangePhase", 4.5f);
            TutorialLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Ends the tutorial from any phase, so every object it destroys is null-checked in case the
    /// intro coroutine has not spawned it yet; the intro is stopped.
    /// </summary>
    public void MenuPressed()
    {
        InputEggController.ControllerIsPaused = false;

        phase = TutorialPart.Done;
        // Stops the intro, so it spawns nothing once the tutorial has ended.
        StopAllCoroutines();

        if(FingerSprite != null)
            Destroy(FingerSprite.gameObject);
        enabled = false;

        if(TutorialLabel != null)
            TutorialLabel.text = string.Empty;
        
        if(BlackOut != null)
            Destroy (BlackOut.gameObject);

        TutorialManager.TutorialDone ();
    }
	
    /// <summary>
    /// Starts at ClickToJumpForward, so the first prompt asks for a jump to the right.
    /// </summary>
    TutorialPart phase = TutorialPart.ClickToJumpForward;
    IEnumerator StartTutorial()
    {
        // Pauses the player's controller; of these methods only MenuPressed sets it back.
        InputEggController.ControllerIsPaused = true;

        yield return new WaitForSeconds (4);

        FingerSprite = Resources.Load<Transform>(TutorialGifResName).Spawn();
        FingerSprite.parent = ParentForPointer;
        // The pointer is drawn over WidgetToPrintOver through its RenderQueueModifier.
        FingerSprite.GetComponent<RenderQueueModifier>().m_target = WidgetToPrintOver;

        BlackOut = Instantiate(BlackOutPref).transform;
        BlackOut.parent = Camera.main.transform;
        
        TutorialLabel = TutorialLabelPref.Spawn();
        TutorialLabel.transform.parent = ParentForPointer;
        TutorialLabel.transform.localScale = Vector3.one;
        
        // Set just before use, so the pointer scales to 140 rather than 70.
        LargeFingerMode = true;
        FingerSprite.localScale = Vector3.one * (LargeFingerMode ? 140 : 70);
        
        FingerSprite.localPosition = new Vector3(250, -50, 0);
        TutorialLabel.transform.localPosition = new Vector3(250, 100, 0);
        // The black-out x offset moves between -16, 0 and 16 as the tutorial goes through the
        // right jump, attack and left jump steps.
        BlackOut.localPosition = new Vector3(-16, 0, 15);
        TutorialLabel.text = Localization.Get("Tap to jump right");
    }

    private void Update()
    {
		// Touches are ignored until the intro has spawned the pointer, and only the Began phase of
		// the first touch counts, so a held finger triggers a step once.
		if (Input.touchCount > 0 && FingerSprite != null) 
		{
            Touch t = Input.GetTouch(0);
            
			if (t.phase == TouchPhase.Began) 
			{
				switch (phase) 
				{
					case TutorialPart.ClickToJumpBack:
                    // Only a touch on the left half counts; it moves phase to ToAttack and also
                    // makes the egg jump.
                    if(t.position.x < Screen.width/2)
                    {
                        print("Touching left " + t.position);
                        FingerSprite.localPosition = new Vector3(-250, 500, 0);
                        
                            
                            phase = TutorialPart.ToAttack;
                            Invoke("ChangePhase", 1);
                            TutorialLabel.text = string.Empty;
                            
						
                        // Maps touch x to the range -1 to 1 across the screen; x=200 on a
                        // 1000-wide screen gives -0.6.
                        var jumpDir = (t.position.x * 2 / Screen.width) - 1;
                        Singleton<GameManager>.Instance.EggControllerUser.makeJumpForDiveKick(jumpDir);
                    }
					break;
					
					case TutorialPart.ClickToJumpForward:
						if(t.position.x > Screen.width/2)
						{
                            print("Touching right");
                            FingerSprite.localPosition = new Vector3(-250, 500, 0);
                            
                            phase = TutorialPart.ToAttack;
                            Invoke("ChangePhase", 1);
                            
                            TutorialLabel.text = string.Empty;
                            
                            var jumpDir = (t.position.x * 2 / Screen.width) - 1;
                            Singleton<GameManager>.Instance.EggControllerUser.makeJumpForDiveKick(jumpDir);
						}
					break;
					
					case TutorialPart.ClickToAttack :
                    // TargetPosition is the clamped opponent screen point set by the block below
                    // in earlier frames, so a tap within 200 pixels of it counts as the attack.
                    float dist = (t.position - TargetPosition).magnitude;
                    print("Touch dist is " + dist);
                    if (dist < 200f)
                        {
                            // Turns back on the physics that ChangePhase froze for the ToAttack
                            // step, then jumps with direction 0.
                            Singleton<GameManager>.Instance.EggObjectUser.GetComponent<Rigidbody>().isKinematic = false;
                            Singleton<GameManager>.Instance.EggControllerUser.makeJumpForDiveKick(0);
                        phase = TutorialPart.OnAttack;
                        FingerSprite.localPosition = new Vector3(-250, 500, 0);
                        Invoke("ChangePhase", 2);

                        TutorialLabel.text = string.Empty;
						}
					break;
				}
			}
		}

		// While the attack tap is awaited, the pointer follows the opponent every frame: the
		// screen point is kept 40 pixels from the left and bottom and 20 from the right and top,
		// then converted through the UI camera with z set to 0.
		if (phase == TutorialPart.ClickToAttack) 
		{
			Vector3 screenPos = Camera.main.WorldToScreenPoint(Singleton<GameManager>.Instance.EggObjectOpponent.transform.position);
            
            screenPos.x = Mathf.Clamp(screenPos.x, 40, Screen.width - 20);
            screenPos.y = Mathf.Clamp(screenPos.y, 40, Screen.height - 20);
            
            TargetPosition.x = screenPos.x;
            TargetPosition.y = screenPos.y;
            
            Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            pos.z = 0;
			FingerSprite.transform.position = pos;

            // The label sits halfway between the parent origin and the pointer.
            TutorialLabel.transform.localPosition =
                FingerSprite.transform.localPosition / 2;

		}
	}
	
	void ChangePhase()
	{
		switch(phase)
		{
			case TutorialPart.ToAttack:
                // Freezes the player egg's rigidbody so physics does not move it while the attack
                // tap is awaited.
                Singleton<GameManager>.Instance.EggObjectUser.GetComponent<Rigidbody>().isKinematic = true;
                phase = TutorialPart.ClickToAttack;
                TutorialLabel.text = Localization.Get("Tap to attack!");
                BlackOut.localPosition = new Vector3(0, 0, 15);
                // The pointer is mirrored when the opponent is left of the player's egg.
                InvertFinger(Singleton<GameManager>.Instance.EggObjectOpponent.transform.position.x < 
                    Singleton<GameManager>.Instance.EggControllerUser.transform.position.x);
		    break;
          
			case TutorialPart.OnAttack:
				// firstAttack tells the two OnAttack visits apart: the first leads to the left
				// jump, the second to the super-power step.
				if(firstAttack)
				{
					firstAttack = false;
					phase = TutorialPart.ClickToJumpBack;
					FingerSprite.localPosition = new Vector3(-200, -50, 0);
                    TutorialLabel.transform.localPosition = new Vector3(-250, 100, 0);
                    BlackOut.localPosition = new Vector3(16, 0, 15);
                    TutorialLabel.text = Localization.Get("Tap to jump left");
				}else
				{
                    phase = TutorialPart.UserSuperPower;
                    FingerSprite.position = PowerButtonSprite.transform.position;
					InvertFinger(true);
                    // Fills the user's super bar through GameEventManager with the value 1 for
                    // this step.
                    GameEventManager.TriggerSuperBarFillUser(1);
                    TutorialLabel.transform.localPosition = new Vector3(250, 120, 0);

                    TutorialLabel.text = Localization.Get("Use superpower!");
				}
			break;

			// Reached only through SuperButtonPressed's delayed Invoke; ClickToMenu then waits for
			// MenuPressed, because Update has no case for it.
			case TutorialPart.UserSuperPower:
                phase = TutorialPart.ClickToMenu;
                InvertFinger(false);
				FingerSprite.localPosition = new Vector3(0, 266, 0);
                TutorialLabel.transform.localPosition = new Vector3(0, 100, 0);
                TutorialLabel.text = Localization.Get("Tap for menu");
			break;
			
			
		}
	}

	void InvertFinger( bool invert )
	{
        // inverted holds the current flip, so repeated calls with the same value do not flip the
        // pointer back; an x scale of 140 becomes -140 only once.
        if (invert == inverted)
            return;

        Vector3 scale = FingerSprite.localScale;
        scale.x *= -1;
        FingerSprite.localScale = scale;

		inverted = invert;
	}
}
