/*
 * Stand-in for the mail storage library's licence class. No licence is to be had here, so
 * SetLicense always refuses.
 */
using System;
using System.IO;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The licence was refused.");
        }
    }
}
