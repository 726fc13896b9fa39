/*
 * Holds fixed values: a five-minute retry delay and two resource name strings.
 */
using System;

namespace Consumer.Services.Auth
{
  public static class ResourceErrors
  {
    public static TimeSpan DelayForNextTrial => TimeSpan.FromMinutes(5);

    public static string Connect => "connect";
    public static string MeldaNia => "meldania";
  }
}
