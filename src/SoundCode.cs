/// <summary>
/// Maps sound events onto 13 shared ids, 0 to 12; aliases with one value are equal, so PrizeWon ==
/// StartupApplication, a switch cannot list both as cases, and ToString on 5 may return any of its
/// four names.
/// </summary>
public enum SoundCode
{
    StartupApplication = 0,
    PrizeWon = 0,
    AllTastesDiscovered = 0,
    PageSwipe = 1,
    ListCategorySelect = 1,
    ScratchContinueClick = 1,
    OpenRolodex = 1,
    ElevatorDoorOpen = 2,
    ElevatorDoorClose = 3,
    StockRack = 4,
    PurchaseRack = 4,
    PurchaseFloor = 4,
    PopupIsShown = 5,
    PopupButtonClick = 5,
    BackButtonClick = 5,
    OnScreenButtonClick = 5,
    ClickOnRackWhenSale = 6,
    StartSales = 7,
    GoalCompleted = 7,
    CollectAwards = 8,
    RequestResoluition = 9,
    LevelUpAwardScreen = 9,
    Scratch1 = 10,
    Scratch2 = 11,
    Scratch3 = 12
}
