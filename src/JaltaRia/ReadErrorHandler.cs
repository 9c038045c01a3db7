/*
 * Defines a callback that receives only an Exception, with no sender parameter.
 */
using System;

namespace JaltaRia 
{
    public delegate void ReadErrorHandler(Exception ex);
}
