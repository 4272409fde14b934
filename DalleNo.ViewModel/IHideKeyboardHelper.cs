namespace DalleNo.ViewModel
{
    public interface IHideKeyboardHelper
    {
        void HideKeyboard();
    }
}
