using System;

namespace GDIUtils.Events
{
    /// <summary>
    /// Ends a GDDA conversion: Filename is the track handled last, ExceptionMessage is empty on
    /// success and says why the conversion stopped otherwise.
    /// </summary>
    public class Raw2WavEndConvertionEventArgs : EventArgs
    {
        public string Filename { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
