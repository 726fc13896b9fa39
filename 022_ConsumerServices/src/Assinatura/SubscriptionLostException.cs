/*
 * Application exception marking a lost subscription; it carries a message and, optionally, the
 * exception that caused it.
 */
using System;

namespace Consumer.Services.Assinatura
{
  [Serializable]
  public class SubscriptionLostException : ApplicationException
  {
    public SubscriptionLostException(string message) : base(message)
    {
    }

    public SubscriptionLostException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
