namespace ApiClient.Abstractions.CloudDrives
{
    /// <summary>
    /// A cloud-drive upload target: the service's name and the kind of file it receives.
    /// </summary>
    public class UploadServiceViewModel
    {
        public string ServiceName { get; set; }
        public string FileType { get; set; }
    }
}
