/*
 * Response that holds print text, the width to print it at and a success flag, with the content
 * empty by default.
 */
namespace ComandaApp.Domain.Models.Responses
{
    public class OrderPrintTextResponseDto
    {
        public bool Success { get; set; }
        public int PrintWidth { get; set; }
        public string PrintContent { get; set; } = string.Empty;
    }
}
