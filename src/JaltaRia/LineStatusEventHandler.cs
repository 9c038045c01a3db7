/*
 * Defines the method shape for handlers taking a sender plus LineStatusEventArgs.
 */
namespace JaltaRia 
{
    public delegate void LineStatusEventHandler(object sender, LineStatusEventArgs e);
}
