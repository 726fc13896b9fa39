/*
 * Windows release selector numbered from None at 0.
 */
using System.Management;

public enum OSVersion
{
    None = 0,
    Windows7 = 1,
    Windows8 = 2,
    Windows10 = 3
}
