/*
 * Sets this screen's ID and name, then runs the base screen start-up.
 */
using UnityEngine;

public class ArchivedCollectionsScreen : GenericScreen
{

    public override void Start()
    {
        ScreenID = "ArchivedCollectionsScreen";
        setScreenName(ScreenNames.ARCHIVED_COLLECTIONS_SCREEN);

        base.Start();
    }
}
