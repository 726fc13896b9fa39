/*
 * Carries a boolean outcome plus an optional message through IResponseInfo<bool>.
 */
using Consumer.Abstractions.Operations;

namespace Consumer.Services;

public class ValidResponse : IResponseInfo<bool>
{
    public bool Value { get; set; }
    public string? Message { get; set; }
}
