/*
 * Declares a delegate type that reports mail errors as a sender plus a message string.
 */
using System.Net.Mail;
using Velrazo.Core.Services;
using System.Net.Mime;
using Velrazo.Core.Configuration;

namespace Velrazo.Core.Networking.Mail
{
    public delegate void MailError(object sender, string message);
}
