namespace MeldaNia.ApiServices.Api
{
    /// <summary>
    /// Where the MeldaNia platform API is and who calls it.
    /// </summary>
    public class MeldaniaApiOptions
    {
        public string BaseAddress { get; set; }
        public string AccessToken { get; set; }
    }
}
