/*
 * Single-character yes and no flags as constants: 'S' and 'N'.
 */
namespace ComandaApp.Domain.Enums;

public static class YesNoOptions
{
    public const char Yes = 'S';
    public const char No = 'N';
}
