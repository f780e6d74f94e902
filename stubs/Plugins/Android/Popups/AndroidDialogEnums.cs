// Stand-in for the Android native plugin's AndroidDialogResult (how a native dialog or rate popup
// was answered) and AndroidDialogTheme (its look; the stand-in prints every theme alike).
public enum AndroidDialogResult
{
    POSITIVE,
    NEGATIVE,
    RATED,
    REMIND,
    DECLINED
}

public enum AndroidDialogTheme
{
    DEFAULT_THEME,
    Dark
}
