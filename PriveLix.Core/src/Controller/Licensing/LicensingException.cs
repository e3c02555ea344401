/*
 * Exception for licensing errors; it carries only a message.
 */
using System;

namespace Controller.Licensing
{   
    public class LicensingException: Exception
    {
        public LicensingException(string message) : base(message)
        {
        }
    }
}
