/*
 * Exposes to COM, via IDispatch, one method returning the percentage difference between two image
 * files.
 */
using System.Runtime.InteropServices;

namespace CALVONO.Common.ImageComparison
{
    [Guid("57b01751-f9f0-40b2-b252-947546c52456")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ImageTool
    {
        float GetPercentageDifference(string image1Path, string image2Path, byte threshold);
    }
}
