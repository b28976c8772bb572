/*
 * Plain data for the tutorial. A Step describes one prompt: how it finishes, which buttons are
 * highlighted or active, any allowed swipe, and its delays. It may carry a CheckPoint that names a
 * screen and a number of steps to skip. The Step constructor sets neutral defaults, and TimerDelay
 * keeps the default zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tutorial
{
	public class CheckPoint
	{
		public CheckPoint()
		{
		}
		
		public string ScreenId { get; set; }
		public int SkipStepsNumber { get; set; }
	}

	public class Step
	{
		public Step()
		{
			FinishCondition = FinishConditionType.None;
			Message = string.Empty;
			FinishScreenId = string.Empty;
			FinishButtonTag = ButtonTag.Untagged;
			HighlightButtonTag = ButtonTag.Untagged;
			ActiveButtonsTags = Enumerable.Empty<ButtonTag>();
			SwipeDirection = SwipeDirectionType.None;
			StartDelay = 0.0f;
			CheckPoint = null;
		}
		
		public FinishConditionType FinishCondition { get; set; }
		public string Message { get; set; }
		public string FinishScreenId { get; set; }
		public ButtonTag FinishButtonTag { get; set; }
		public ButtonTag HighlightButtonTag { get; set; }
		public IEnumerable<ButtonTag> ActiveButtonsTags { get; set; }
		public SwipeDirectionType SwipeDirection { get; set; }
		public float StartDelay { get; set; }
		public float TimerDelay { get; set; }

		public CheckPoint CheckPoint { get; set; }

		/// <summary>
		/// True for any swipe direction except None.
		/// </summary>
		public bool IsSwipeAllowed 
		{ 
			get 
			{ 
				return !(SwipeDirection == SwipeDirectionType.None); 
			} 
		}
	}
}
