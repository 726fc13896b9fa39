/*
 * Describes one stored item image as a plain model, with storage location parts and ready image
 * URLs; it does not derive from Response.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ItemImageAdminModel
{
    public Guid Id { get; set; }
    public string HostAddress { get; set; }
    public string ContainerName { get; set; }
    public string ThumbnailFilePath { get; set; }
    public string FilePath { get; set; }
    public string FileName { get; set; }
    public string SmallImageUrl { get; set; }
    public string LargeImageUrl { get; set; }
}
