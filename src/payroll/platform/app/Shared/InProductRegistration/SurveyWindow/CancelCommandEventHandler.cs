/*
 * Declares the signature for handlers of events that pass CancelCommandEventArgs.
 */
namespace InProductRegistration
{
    public delegate void CancelCommandEventHandler(object sender, CancelCommandEventArgs args);
};
