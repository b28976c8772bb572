/*
 * Goal finished by the tutorial's completion event, which calls Complete directly, and cancelled
 * through GoalsManager if the tutorial is skipped. It can only be created while the tutorial is
 * unfinished.
 */
using UnityEngine;

public class TutorialGoal : Goal {

	public override string Description {
		
		get { return "Complete the tutorial!"; }
	}
	
	public override void Subscribe()
	{
		AppModel.Instance.Tutorial.OnTutorialCompleted += Complete;
		AppModel.Instance.Tutorial.OnTutorialSkiped += OnTutorialSkipedEventHandler;
	}
	
	public override void Unsubscribe()
	{
		AppModel.Instance.Tutorial.OnTutorialCompleted -= Complete;
		AppModel.Instance.Tutorial.OnTutorialSkiped -= OnTutorialSkipedEventHandler;

	}

	public void OnTutorialSkipedEventHandler()
	{
		AppModel.Instance.GoalsManager.CancelGoal(this);
	}

	public override bool PreconditionsMetForCreation()
	{
		if (!base.PreconditionsMetForCreation())
		{
			return false;
		}
		if(AppModel.Instance.Tutorial.IsFinished)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Detaches both handlers when the object is finalized, in case Unsubscribe was not called.
	/// </summary>
	~TutorialGoal()
	{
		AppModel.Instance.Tutorial.OnTutorialCompleted -= Complete;
		AppModel.Instance.Tutorial.OnTutorialSkiped -= OnTutorialSkipedEventHandler;
	}
}
