/*
 * Looks up a product's image in a configured folder and returns its path, its file name and its
 * contents as a base64 data URI. Execute checks the id, reads the folder and extension settings
 * through GetImageConfiguration and builds the file path, then reads the file only if it exists. A
 * missing file does not throw: the response carries the path and a not-found message instead. Bad
 * settings and IO failures are turned into ConsumerException configuration errors.
 */
using ComandaApp.Application.UseCases.Catalog.Products.Images;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Exception;
using Microsoft.Extensions.Configuration;

namespace ComandaApp.Application.UseCases.Catalog.Products;

public class GetProductImageUseCase : IGetProductImageUseCase
{
    private readonly IConfiguration _configuration;

    public GetProductImageUseCase(
        IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Ids of zero or below throw, and so does a call with no argument, since the default is 0. For
    /// example, id 12 with extension ".png" looks for "12.png" in the configured folder.
    /// </summary>
    public async Task<ProductImageResponse> Execute(int productId = default)
    {
        if (productId <= 0)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.INVALID_PRODUCT_ID);
        }

        var (directoryPath, extension) = GetImageConfiguration();
        var pathComplete = Path.Combine(directoryPath, $"{productId}{extension}");

        // When the file is missing, Name holds the not-found message instead of a file name, and
        // ImageData is left unset.
        if (!File.Exists(pathComplete))
        {
            return new ProductImageResponse
            {
                Path = pathComplete,
                Name = ResourceErrorMessages.IMAGE_NOT_FOUND
            };
        }

        var response = new ProductImageResponse
        {
            Path = pathComplete,
            Name = $"{productId}{extension}"
        };

        response.ImageData = await ConvertImageToBase64(extension, pathComplete);
        return response;
    }

    /// <summary>
    /// The checks run in order: directory setting present, directory exists on disk, extension
    /// present. The first one that fails throws, so a missing folder is reported before a missing
    /// extension.
    /// </summary>
    private (string directoryPath, string extension) GetImageConfiguration()
    {
        string? directoryPath = _configuration.GetValue<string>("Settings:Image:Directory");
        string? extension = _configuration.GetValue<string>("Settings:Image:Extension");

        if (string.IsNullOrEmpty(directoryPath))
        {
            throw ConsumerException.Configuration(ResourceErrorMessages.IMAGE_DIRECTORY_NOT_CONFIGURED);
        }

        if (!Directory.Exists(directoryPath))
        {
            throw ConsumerException.Configuration(ResourceErrorMessages.IMAGE_DIRECTORY_NOT_FOUND);
        }

        if (string.IsNullOrEmpty(extension))
        {
            throw ConsumerException.Configuration(ResourceErrorMessages.IMAGE_PATH_ERROR);
        }

        return (directoryPath, extension);
    }

    /// <summary>
    /// The leading dot is trimmed from the extension to form the MIME subtype, so ".jpg" gives
    /// "data:image/jpg;base64,…". Only IOException is turned into a ConsumerException, and any
    /// other exception passes through unchanged.
    /// </summary>
    private static async Task<string> ConvertImageToBase64(string extension, string pathComplete)
    {
        try
        {
            byte[] imageBytes = await File.ReadAllBytesAsync(pathComplete);
            string formattedExtension = extension.TrimStart('.');
            return "data:image/" + formattedExtension + ";base64," + Convert.ToBase64String(imageBytes);
        }
        catch (IOException)
        {
            throw ConsumerException.Configuration(ResourceErrorMessages.IMAGE_ERROR_CONVERT_OR_READING_FILE);
        }
    }
}
