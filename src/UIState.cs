/*
 * Screens and popups that the UI can show, from main menu to purchases.
 */
using UnityEngine;

public enum UIState
{
    Main,
    Quit,
    Level,
    EndlessLevel,
    MoreGame,
    Shop,
    DailyBonus,
    Tutorial,
    LimitedPurchase,
    Credits,
    Options,
    Rate,
    StartGame,
    QuitGame,
    Prepare,
    LevelUp,
    InnerPurchase,
    ShowFullScreen,
    LimitedPurchaseSuccess,
}
