/*
 * Runs a step-by-step tutorial from the shared tutorial model. For each step it shows the step's
 * message, limits which buttons work, and waits for the step's finish condition: a button tap, a
 * screen tap, a timer, reward boxes emptied, a design created, or a screen focus. Every finish
 * path ends in FinishCurrentStep. That method advances the model and starts the next step after
 * its delay, or calls FinishSteps to tear down when none remains. One-shot tips are separate and
 * run even after the tutorial ends. _currentStep is the shared state that most handlers read.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	[SerializeField]
	private TutorialView _tutorialView;
	[SerializeField]
	private Button _skipButton;
	
	private Tutorial.Step _currentStep;
	private Tutorial.Model _tutorialModel;
	/// <summary>
	/// Epoch time at which a Timer step began; zero means no timer is running, and Update checks
	/// for that before comparing times.
	/// </summary>
	private double _startTime;
	
	private void Awake()
	{
		_skipButton.onClick += OnSkip;
		
		_tutorialModel = AppModel.Instance.Tutorial;
	}
	
	private void Start()
	{
		// These four tip triggers are subscribed whether or not the tutorial is finished, because
		// tips are independent of the step sequence.
		LevelUpUI.Instance.onLevelUp += OnLevelUp;
		StudioScreen.onComissionRequest += OnSpecialRequest;
		AppModel.Instance.ClientsManager.OnMeetSecondClient += OnSwipingTutorial;
		App.UI.ScreensManager.ScreenFocused += OnFirstScratch;
		
		if(_tutorialModel.IsFinished)
		{
			_tutorialView.Hide();
		}
		else
		{
			// The step-related screen handlers are attached only while steps remain; FinishSteps
			// detaches them.
			App.UI.ScreensManager.ScreenFocused += OnScreenFocused;
			App.UI.ScreensManager.onScreenUnfocused += OnScreenUnfocused;
			
			StartStep(_tutorialModel.CurrentStep);
		}
	}

	private void Update()
	{
		// With a start of 1000 and a TimerDelay of 5, the step finishes on the first frame where
		// epochTime passes 1005. _startTime is cleared first so later frames don't start a second
		// FinishCurrentStep.
		if(_startTime > 0 && _currentStep.FinishCondition == Tutorial.FinishConditionType.Timer && TimeHelper.epochTime > _startTime + _currentStep.TimerDelay)
		{
			_startTime = 0;
			StartCoroutine(FinishCurrentStep());
		}
	}

	private void OnDestroy()
	{
		LevelUpUI.Instance.onLevelUp -= OnLevelUp;
		StudioScreen.onComissionRequest -= OnSpecialRequest;
		AppModel.Instance.ClientsManager.OnMeetSecondClient -= OnSwipingTutorial;
		App.UI.ScreensManager.ScreenFocused -= OnFirstScratch;
		App.UI.ScreensManager.ScreenFocused -= OnScreenFocused;
		App.UI.ScreensManager.onScreenUnfocused -= OnScreenUnfocused;
	}
	
	/// <summary>
	/// The skip button stays usable in every step. ButtonTap steps add their active tags and, if it
	/// is not already there, the finish tag. ScreenFocus and DesignCreated steps add only their
	/// active tags. Every other condition leaves only the skip button enabled.
	/// </summary>
	private System.Collections.Generic.List<ButtonTag> GetActiveButtonsTagsList()
	{
		var activeButtonTags = new System.Collections.Generic.List<ButtonTag>();
		activeButtonTags.Add(ButtonTag.Tutorial_Skip);
		
		if(_currentStep.FinishCondition == Tutorial.FinishConditionType.ButtonTap)
		{
			activeButtonTags.AddRange(_currentStep.ActiveButtonsTags);
			if(!activeButtonTags.Contains(_currentStep.FinishButtonTag))
			{
				activeButtonTags.Add(_currentStep.FinishButtonTag);
			}
		}
		else if(_currentStep.FinishCondition == Tutorial.FinishConditionType.ScreenFocus || 
			_currentStep.FinishCondition == Tutorial.FinishConditionType.DesignCreated)
		{
			activeButtonTags.AddRange(_currentStep.ActiveButtonsTags);
		}

		return activeButtonTags;
	}

	private void StartStep(Tutorial.Step tutorialStep)
	{
		_currentStep = tutorialStep;

		// A step with no message still runs its finish condition; only the view is hidden.
		if(string.IsNullOrEmpty(_currentStep.Message))
		{
			_tutorialView.Hide();
		}
		else
		{
			_tutorialView.Show(_currentStep.Message, _currentStep.FinishCondition == Tutorial.FinishConditionType.ScreenTap, _currentStep.SwipeDirection);
		}
		
		if(_currentStep.HighlightButtonTag != ButtonTag.Untagged)
		{
			_tutorialView.SetButtonToHighlight(Button.GetButtonByTag(_currentStep.HighlightButtonTag));
		}

		// The whitelist is applied before the switch, so a ButtonTap step's finish button is
		// already enabled when its click handler is attached.
		Button.DisableAllButtonsExcept(GetActiveButtonsTagsList());
		switch(_currentStep.FinishCondition)
		{
			case Tutorial.FinishConditionType.None:
				Debug.LogError("FinishCondition can't be None!");
				break;

			case Tutorial.FinishConditionType.ButtonTap:
				foreach(var finishButton in Button.GetButtonsByTag(_currentStep.FinishButtonTag))
				{
					finishButton.onClick += OnFinishButtonClick;
				}
				break;

			case Tutorial.FinishConditionType.ScreenTap:
				// Started by name so that OnSkip can stop it with StopCoroutine using the same
				// string.
				StartCoroutine("WaitForTap");
				break;
			
			case Tutorial.FinishConditionType.Timer:
				_startTime = TimeHelper.epochTime;
				break;

			case Tutorial.FinishConditionType.RewardsCollected:
				RewardBox.onRewardBoxCountChanged += OnRewardBoxCountChanged;
				break;

			case Tutorial.FinishConditionType.DesignCreated:
				AppModel.Instance.PortfolioManager.OnDesignCreated += OnDesignCreated;
				break;
            
			case Tutorial.FinishConditionType.ScreenFocus:
				break;
            
			default:
				Debug.LogError("Unimplemented");
				break;
		}
	}
	
	/// <summary>
	/// Between steps, the disabled buttons are reset and all buttons are restricted without a step
	/// whitelist while the next step's StartDelay runs. They are reset again just before StartStep
	/// applies the new step's list.
	/// </summary>
	private System.Collections.IEnumerator FinishCurrentStep()
	{
		_tutorialView.UnhighlghtButton();

		Tutorial.Step nextStep = null;
		if(_tutorialModel.AdvanceStep())
		{
			nextStep = _tutorialModel.CurrentStep;
		}
		else
		{
			FinishSteps();
		}
		
		Button.ResetDisabledGloballyButtons();
		Button.DisableAllButtonsExcept();
		
		if(nextStep != null && nextStep.StartDelay > 0)
		{
			yield return new WaitForSeconds(nextStep.StartDelay);
		}
		
		Button.ResetDisabledGloballyButtons();
		if(nextStep != null)
		{
			StartStep(nextStep);
		}
	}

	/// <summary>
	/// Shows a tip's messages one at a time. Index 0 locks the buttons, each mouse release hides
	/// the current message, and a new coroutine shows the next index. For three messages, indexes
	/// 0, 1 and 2 are shown, and the buttons are reset after index 2.
	/// </summary>
	private System.Collections.IEnumerator StartTip(Tutorial.Tip tutorialTip, int stringNumber = 0)
	{
		if(stringNumber == 0)
		{
			Button.DisableAllButtonsExcept();
		}

		_tutorialView.Show(tutorialTip.Messages[stringNumber], true, Tutorial.SwipeDirectionType.None);
		// The do-while yields a frame before its first check, so a release already reported this
		// frame, such as the one that closed the previous message, is not counted again.
		do
		{
			yield return null;
		}
		while(!Input.GetMouseButtonUp(0));
		_tutorialView.Hide();
		if(stringNumber + 1 < tutorialTip.Messages.Count)
		{
			StartCoroutine(StartTip(tutorialTip, stringNumber + 1));
		}
		else
		{
			Button.ResetDisabledGloballyButtons();
		}
	}
	
	private void OnFinishButtonClick(Button button)
	{
		// Detaching from every finish-tagged button first keeps extra clicks from advancing the
		// tutorial twice.
		UnsubscribeFinishButtons();
		
		StartCoroutine(FinishCurrentStep());
	}

	private void OnScreenFocused(GenericScreenBase screen)
	{
		// This handler stays attached for the whole tutorial, so it filters by the current
		// condition and then by the screen id.
		if(_currentStep.FinishCondition != Tutorial.FinishConditionType.ScreenFocus)
		{
			return;
		}
		
		if(screen.ScreenID != _currentStep.FinishScreenId)
		{
			return;
		}
			
		StartCoroutine(FinishCurrentStep());
	}
	
	private void OnScreenUnfocused(GenericScreen screen)
	{
		if(_currentStep.FinishCondition != Tutorial.FinishConditionType.ScreenFocus)
		{
			return;
		}

		_tutorialView.UnhighlghtButton();
	}
	
	private System.Collections.IEnumerator WaitForTap()
	{
		// The skip button's bounds are re-read on each press. On release, the step finishes only
		// if the ray through the release position misses those bounds, so taps on the skip button
		// are left to OnSkip.
		var skipBounds = _skipButton.collider.bounds;
		while(true)
		{
			yield return null;
			
			if(Input.GetMouseButtonDown(0))
			{
				skipBounds = _skipButton.collider.bounds;
			}

			if(Input.GetMouseButtonUp(0))
			{
				if(!skipBounds.IntersectRay(MainCamera.Instance.camera.ScreenPointToRay(Input.mousePosition)))
				{
					StartCoroutine(FinishCurrentStep());
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// StopAllCoroutines also ends a pending WaitForTap or tip. ScreenFocused and onScreenUnfocused
	/// are removed here or on destroy, so they stay subscribed for the whole tutorial.
	/// </summary>
	private void FinishSteps()
	{
		StopAllCoroutines();
		
		App.IsBackEnabled = true;
		RewardBox.onRewardBoxCountChanged -= OnRewardBoxCountChanged;
		AppModel.Instance.PortfolioManager.OnDesignCreated -= OnDesignCreated;
		App.UI.ScreensManager.ScreenFocused -= OnScreenFocused;
		App.UI.ScreensManager.onScreenUnfocused -= OnScreenUnfocused;
		
		_tutorialView.Hide();
		_tutorialView.UnhighlghtButton();
	}
	
	/// <summary>
	/// WaitForTap is stopped while the popup is open. Without that, the tap that dismisses the
	/// popup could finish the step. Cancelling starts it again only for a ScreenTap step.
	/// </summary>
	private void OnSkip(Button button)
	{
		StopCoroutine("WaitForTap");
		Popup.Show("Skip Tutorial", "Are you sure? You won't be able to return to the tutorial.", "No", "Yes", 
		delegate()
		{
			// Re-applies the current step's button whitelist after the popup.
			Button.ResetDisabledGloballyButtons();
			Button.DisableAllButtonsExcept(GetActiveButtonsTagsList());
			if(_currentStep.FinishCondition == Tutorial.FinishConditionType.ScreenTap)
			{
				StartCoroutine("WaitForTap");
			}
		},
		delegate()
		{
			// Marks the model as skipped and detaches the finish buttons while _currentStep is
			// still the active step, then tears down.
			_tutorialModel.Skip();
			UnsubscribeFinishButtons();
			Button.ResetDisabledGloballyButtons();
			FinishSteps();
		});
	}
	
	private void OnDesignCreated(DesignedClothesItem design, ClientRequest clientRequest)
	{
		// The handler removes itself so that only one created design finishes the step.
		AppModel.Instance.PortfolioManager.OnDesignCreated -= OnDesignCreated;
		StartCoroutine(FinishCurrentStep());
	}
	
	private void OnRewardBoxCountChanged(int count)
	{
		// Removed before checking, so only the first count change is handled; the step finishes
		// only when that count is zero or less.
		RewardBox.onRewardBoxCountChanged -= OnRewardBoxCountChanged;
		if(count > 0)
		{
			Debug.LogError("Critical tutorial error, guys! =(");
		}
		else
		{
			StartCoroutine(FinishCurrentStep());
		}
	}

	private void OnLevelUp()
	{
		// Each tip trigger removes its handler on the first event, whether or not ActivateTip
		// returns a tip, so each trigger is handled at most once per controller.
		LevelUpUI.Instance.onLevelUp -= OnLevelUp;
		
		Tutorial.Tip tipToStart;
		if(_tutorialModel.ActivateTip(Tutorial.TipKeyType.LevelUp, out tipToStart))
		{
			StartCoroutine(StartTip(tipToStart));
		}
	}

	private void OnSpecialRequest()
	{
		StudioScreen.onComissionRequest -= OnSpecialRequest;
		
		Tutorial.Tip tipToStart;
		if(_tutorialModel.ActivateTip(Tutorial.TipKeyType.SpecialRequest, out tipToStart))
		{
			StartCoroutine(StartTip(tipToStart));
		}
	}

	private void OnSwipingTutorial()
	{
		AppModel.Instance.ClientsManager.OnMeetSecondClient -= OnSwipingTutorial;
		
		Tutorial.Tip tipToStart;
		if(_tutorialModel.ActivateTip(Tutorial.TipKeyType.SwipingTutorial, out tipToStart))
		{
			StartCoroutine(StartTip(tipToStart));
		}
	}

	private void OnFirstScratch(GenericScreenBase screen)
	{
		// This stays attached through other screen focuses until the named screen appears.
		if(screen.ScreenID != "NextGrandPrizeScreen")
		{
			return;
		}
		App.UI.ScreensManager.ScreenFocused -= OnFirstScratch;

		Tutorial.Tip tipToStart;
		if(_tutorialModel.ActivateTip(Tutorial.TipKeyType.FirstScratch, out tipToStart))
		{
			StartCoroutine(StartTip(tipToStart));
		}
	}

	private void UnsubscribeFinishButtons()
	{
		// Relies on _currentStep still being the step whose buttons were subscribed.
		foreach(var finishButton in Button.GetButtonsByTag(_currentStep.FinishButtonTag))
		{
			finishButton.onClick -= OnFinishButtonClick;
		}
	}
}
