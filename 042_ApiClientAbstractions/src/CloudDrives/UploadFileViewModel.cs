namespace ApiClient.Abstractions.CloudDrives
{
    /// <summary>
    /// A file to send to a cloud drive: its local path and the name it gets there.
    /// </summary>
    public class UploadFileViewModel
    {
        public string FilePath { get; set; }
        public string Name { get; set; }
    }
}
