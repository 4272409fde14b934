namespace DalleNo.ViewModel
{
    /// <summary>
    /// Base of the hand-written view models: initialize runs when the object is constructed.
    /// </summary>
    public abstract class BaseViewModel
    {
        protected BaseViewModel()
        {
            initialize();
        }

        protected virtual void initialize()
        {
        }
    }
}
