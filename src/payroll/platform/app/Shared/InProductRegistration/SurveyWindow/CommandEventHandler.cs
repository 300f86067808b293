/*
 * Declares the signature for handlers of events that pass CommandEventArgs.
 */
namespace InProductRegistration
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs args);
};
