/*
 * Lists authentication schemes and the contract an authentication object meets: report its scheme
 * and its validity.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public enum AuthenticationType
    {
        None,
        Basic,
        Bearer,
        Header
    }


    public interface IAuthentication
    {
        AuthenticationType Type { get; }
        bool IsValid();
    }

}
