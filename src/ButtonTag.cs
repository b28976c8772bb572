/// <summary>
/// Tags for buttons by screen and role, with explicit values from -1 to 20; Untagged is 0, so an
/// unassigned ButtonTag field reads as Untagged, and AlwaysEnabled is the only negative value.
/// </summary>
public enum ButtonTag
{
    AlwaysEnabled = -1,
    Untagged = 0,
    StudioScreen_Manequin = 1,
    Rolodex = 2,
    Rolodex_FirstClient = 3,
    Rolodex_FirstRequest = 4,
    RequestView_Accept = 5,
    ListScreen_Item = 6,
    ConfirmClothesModelScreen_Select = 7,
    DesignScreen_Next = 8,
    DesignScreen_Apply = 9,
    DesignScreen_Done = 10,
    MaterialList_Item = 11,
    TextInputPopup_Save = 12,
    RequestResolution_ToStudio = 13,
    Boutique_Mannequin = 14,
    ProductionLevelItem = 15,
    Tutorial_Skip = 16,
    RushSale = 17,
    Popup_Ok = 18,
    RewardBox_Reward = 19,
    LevelUpBottomPanel_Button = 20
}
