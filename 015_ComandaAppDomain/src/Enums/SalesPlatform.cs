/*
 * Sales channels numbered explicitly; zero is Any and five others follow.
 */
namespace ComandaApp.Domain.Enums;

public enum SalesPlatform
{
    Any = 0,
    DesktopPdv = 1,
    MobileCommand = 2,
    DigitalMenu = 3,
    Online = 4,
    Totem =5,
}
