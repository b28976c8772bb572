/*
 * Sets the screen's ID and name, shows goods but hides experience, then runs base start-up.
 */
using UnityEngine;

public class BonusChallangeScreen : GenericScreen {
    
    public override void Start()
    {
        ScreenID = "BonusChallangeScreen";
        setScreenName(ScreenNames.BONUS_CHALLANGE_SCREEN);

        SetShowGoods(true);
        SetShowExp(false);
        base.Start();
    }
}
