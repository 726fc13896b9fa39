/*
 * Holds error messages and a status code; the single-message constructor wraps its message in a
 * one-item list.
 */
namespace ComandaApp.Contracts.Responses;

public class ApiErrorResponse
{
    public List<string> Errors { get; set; } = new List<string>();
    public int StatusCode { get; set;}
    public ApiErrorResponse(string errorMessage,int statusCode)
    {
        Errors=[errorMessage];
        StatusCode= statusCode;
    }
    public ApiErrorResponse(List<string> errorMessage,int statusCode)
    {
        // The caller's list is stored as is, so passing null leaves Errors null.
        Errors= errorMessage;
        StatusCode= statusCode;
    }
    public ApiErrorResponse(){}
}
