namespace DalleNo.ViewModel
{
    /// <summary>
    /// Sent with the key "Portrait" when the screen turns to portrait.
    /// </summary>
    public class PortraitMessage
    {
    }
}
