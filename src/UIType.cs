/// <summary>
/// UI element categories, numbered by position from MainButton as 0 to RemoveAccountButton as 22,
/// so reordering members changes their int values.
/// </summary>
public enum UIType
{
    MainButton,
    MainText,
    SettingsText,
    PopupTitleText,
    PopupDescriptionText,
    MenuText,
    RightMenuIcon,
    DailyEnergy,
    PremiumEnergy,
    Icons,
    BankFP,
    LeftMenuIcon,
    FreeApButton,
    FreeApText,
    LoginButton,
    LoginText,
    LoginHeadingIcon,
    LoginHeadingText,
    BankFPPromoBanner,
    ChapterCompleteButton,
    MyAccountText,
    MyAccountMergeAccountButtons,
    RemoveAccountButton
}
