namespace FootballDrama
{
    // the layout a dialogue node asks for (the project's "Layout" variable)
    public enum TriggerType
    {
        NONE,
        DISPLAY_TEXT,
        MORALE_ARROW,
        CONSEQUENCE,
        GRAPH
    }
}
