/*
 * Defines the method shape for handlers taking a sender plus ConnectionEventArgs.
 */
namespace JaltaRia 
{
    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);
}
