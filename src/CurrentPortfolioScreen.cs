/*
 * Portfolio screen that only sets its identifier and name before the base start.
 */
using UnityEngine;
using Fashion;

public class CurrentPortfolioScreen : GenericScreen {
	
	public CurrentPortfolioScreen() {
	}
	
	public override void Start() {
		ScreenID = "CurrentPortfolioScreen";
		setScreenName(ScreenNames.CURRENT_PORTFOLIO_SCREEN);
		
		base.Start();
	}
}
