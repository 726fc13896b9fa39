/*
 * Mutable holder pairing a product name with its System.Version.
 */
using System;

namespace Consumer.Common
{
    public class ProductInfo
    {
        public string Name { get; set; }
        public Version Version { get; set; }
    }
}
