/*
 * Defines the method shape for handlers taking a sender plus DataEventArgs.
 */
namespace JaltaRia 
{
    public delegate void DataEventHandler(object sender, DataEventArgs e);
}
