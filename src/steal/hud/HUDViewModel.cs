namespace steal.hud
{
    /// <summary>
    /// HUD state shared through injection; the views read nothing from it yet.
    /// </summary>
    public class HUDViewModel
    {
    }
}
