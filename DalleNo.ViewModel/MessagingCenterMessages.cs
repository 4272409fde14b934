namespace DalleNo.ViewModel
{
    /// <summary>
    /// Module that the Android map renderer imports; nothing of it is called.
    /// </summary>
    public static class MessagingCenterMessages
    {
    }
}
