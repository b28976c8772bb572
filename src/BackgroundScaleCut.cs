/*
 * Sizes the attached exSprite to the screen at start. The iPhone branch scales it by the screen
 * height divided by 800.
 */
using UnityEngine;

public class BackgroundScaleCut : MonoBehaviour {
	
	private exSprite	background;

	// Use this for initialization
	void Start () {
			background = transform.GetComponent("exSprite") as exSprite;
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// Example: on a screen 1600 pixels tall the rate is 2, so a 480×640 portrait
				// sprite becomes 960×1600.
				float rate = Screen.height/800.0f;
				if(background.height>background.width)
				{print(rate);
					background.height = Screen.height;
					background.width*=rate;
				}
				else
				{

					background.height*=rate;
				background.width =Screen.height;
				}
			
				return ;
			}
					background.width = Screen.width;
					background.height = Screen.height;

						if(background.height<background.width)
						{
							background.width =Screen.height;
							background.height= Screen.width;
						}
	}
	
}
