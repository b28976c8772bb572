/// <summary>
/// Values are fixed explicitly, so they can be stored and compared as numbers; renumbering breaks
/// any saved or configured tag.
/// </summary>
public enum ButtonTag
{
    /// <summary>
    /// The only negative value, kept apart from the ordinary tags counted up from zero.
    /// </summary>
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
    /// <summary>
    /// Written in hex: 0x10 to 0x13 are 16 to 19, so the sequence runs straight on to 20.
    /// </summary>
    Tutorial_Skip = 0x10,
    RushSale = 0x11,
    Popup_Ok = 0x12,
    RewardBox_Reward = 0x13,
    LevelUpBottomPanel_Button = 20
}
