namespace DalleNo.ViewModel
{
    /// <summary>
    /// Sent with the key "Landscape" when the screen turns to landscape.
    /// </summary>
    public class LandscapeMessage
    {
    }
}
